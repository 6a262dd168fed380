/*
 * Signs in to the Blogger GData service with a user name and password and lists that account's
 * blogs. The constructor builds one shared Service carrying the credentials. GetBlogs queries the
 * account's blog feed and wraps each entry as a Blog that keeps a reference back to this root, so
 * later article reads and writes reuse the same authenticated Service.
 */
using System.Linq;
using Google.GData.Client;

namespace ZenveVik.BloggerAccess {
    public class AccessRoot {
        private static string ServiceName = "blogger";
        private static string AppName = "blogger-example";
        private static string BlogRootUri = "https://www.blogger.com/feeds/default/blogs";
        /// <summary>
        /// Link relation that marks the URI where a blog's posts are read and sent; entries with no
        /// link of this kind are left out of GetBlogs.
        /// </summary>
        private static string BlogPostUri = "http://schemas.google.com/g/2005#post";

        private readonly Service _Service;

        public AccessRoot(string user_name, string password)
        {
            _Service = new Service(ServiceName, AppName);
            _Service.Credentials = new GDataCredentials(user_name, password);
        }

        public static AccessRoot Login(string user_name, string password)
        {
            return new AccessRoot(user_name, password);
        }

        public Blog[] GetBlogs() {
            var q = new FeedQuery(BlogRootUri);
            var feed = _Service.Query(q);
            if (feed == null) return new Blog[0];
            var blogs = feed.Entries
                .Select(entry => {
                    var blog_uri = entry.Links
                        .Where(x => x.Rel == BlogPostUri)
                        .Select(x => x.HRef.Content)
                        .FirstOrDefault();
                    return new { entry, blog_uri };
                })
                .Where(x => x.blog_uri != null)
                .Select(x => new Blog(this, x.entry, x.blog_uri));

            return blogs.ToArray();
        }

        public Service Service {
            get { return _Service; }
        }
    }
}
