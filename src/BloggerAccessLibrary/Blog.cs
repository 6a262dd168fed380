using Google.GData.Client;

namespace ZenveVik.BloggerAccessLibrary
{
  /// <summary>
  /// Represents a blog for blogger.
  /// </summary>
  public class Blog
  {
    private readonly AtomEntry _AtomEntry;

    /// <summary>
    /// The entry is stored unchecked, so a null entry, title or self link fails only when Title or
    /// PageUrl is read.
    /// </summary>
    internal Blog(AtomEntry entry)
    {
      _AtomEntry = entry;
    }

    /// <summary>
    /// Gets the underlying Atom entry this instance is wrapping.
    /// </summary>
    public AtomEntry AtomEntry
    {
      get { return _AtomEntry; }
    }

    /// <summary>
    /// Gets the title of the blog.
    /// </summary>
    public string Title
    {
      get { return _AtomEntry.Title.Text; }
    }

    /// <summary>
    /// Gets the Url of the blog.
    /// </summary>
    public string PageUrl
    {
      get { return _AtomEntry.SelfUri.Content; }
    }
  }
}
