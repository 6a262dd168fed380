using Google.GData.Client;

namespace ZenveVik.BloggerAccessLibrary
{
  /// <summary>
  /// Represents an article in a blog for blogger.
  /// </summary>
  public class Article
  {
    private readonly AtomEntry _AtomEntry;

    /// <summary>
    /// Internal, so only this library creates instances; the entry is stored as given, without a
    /// null check.
    /// </summary>
    internal Article(AtomEntry entry)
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
  }
}
