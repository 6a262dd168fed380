using System;
using System.Linq;
using Google.GData.Client;

namespace ZenveVik.BloggerAccessLibrary
{
  /// <summary>
  /// Provides access to the blogs of a blogger account.
  /// </summary>
  public class AccessRoot
  {
    private static string ServiceName = "blogger";
    private static string AppName = "blogger-example";
    private readonly Google.GData.Client.Service _Service;
    private static string BlogRootUri = "https://www.blogger.com/feeds/default/blogs";
    /// <summary>
    /// Link relation that marks an entry as a blog with a post feed; GetBlogs keeps only entries
    /// carrying it.
    /// </summary>
    private static string BlogPostUri = "http://schemas.google.com/g/2005#post";

    /// <summary>
    /// Opens an access session.
    /// </summary>
    /// <param name="user_name">The user name to connect the blogger account.</param>
    /// <param name="password">The password to connect the blogger account.</param>
    public AccessRoot(string user_name, string password)
    {
      _Service = new Service(ServiceName, AppName) { Credentials = new GDataCredentials(user_name, password) };
    }

    /// <summary>
    /// Opens an access session.
    /// </summary>
    /// <param name="user_name">The user name to connect the blogger account.</param>
    /// <param name="password">The password to connect the blogger account.</param>
    /// <returns>An instance that provides access to the blogs of the account.</returns>
    public static AccessRoot Login(string user_name, string password)
    {
      return new AccessRoot(user_name,password);
    }

    /// <summary>
    /// Gets all blog of the expressed user.
    /// </summary>
    /// <returns>Returns all blogs of the user.</returns>
    public Blog[] GetBlogs()
    {
      var query = new FeedQuery(BlogRootUri);
      var result = _Service.Query(query);

      // An empty array rather than null lets callers iterate the result without a check.
      if (result == null)
      {
        return new Blog[0];
      }

      // Entries without a link of this relation are skipped, so the array can hold fewer blogs
      // than the feed has entries.
      var blogs = from entry in result.Entries
                  where entry.Links.Where(x => x.Rel == BlogPostUri).Count() > 0
                  select new Blog(entry);

      // Each call queries the service anew and returns a fresh array.
      return blogs.ToArray();
    }

    /// <summary>
    /// Gets the "Google Data" service provided by the "AccessRoot".
    /// </summary>
    public Service Service
    {
      get { return _Service; }
    }
  }
}
