/*
 * Represents one blog of the signed-in account and reads its posts. It holds the blog's Atom
 * entry, the owning AccessRoot and the post URI found by AccessRoot.GetBlogs. Every GetArticles
 * overload ends in one feed query run through the root's shared Service. CreateArticle and
 * CreateSearchCondition hand out objects tied to this blog or to its post URI.
 */
using System.Collections.Generic;
using System.Linq;
using Google.GData.Client;

namespace ZenveVik.BloggerAccess {
    public class Blog {
        private readonly AccessRoot _Root;
        private readonly AtomEntry _AtomEntry;
        private readonly string _OpUri;

        internal Blog(AccessRoot root, AtomEntry entry, string blog_uri) {
            _Root = root;
            _AtomEntry = entry;
            _OpUri = blog_uri;
        }

        public Article CreateArticle() {
            return new Article(this);
        }

        /// <summary>
        /// Every returned Article comes from a feed entry and so starts in the posted state, ready
        /// to be updated or deleted.
        /// </summary>
        public Article[] GetArticles(FeedQuery query) {
            var feed = _Root.Service.Query(query);
            return feed.Entries
                .Select(entry => new Article(this, entry))
                .ToArray();
        }

        public Article[] GetArticles() {
            return GetArticles(new FeedQuery(_OpUri));
        }

        public Article[] GetArticles(int number_to_retrieve) {
            // For example, 5 asks the service for at most five posts from the blog's post feed.
            var query = new FeedQuery(_OpUri) {
                NumberToRetrieve = number_to_retrieve
            };
            return GetArticles(query);
        }

        public Article[] GetArticles(ArticleSearchCondition condition) {
            return GetArticles(condition.ToQuery());
        }

        public ArticleSearchCondition CreateSearchCondition() {
            return new ArticleSearchCondition(_OpUri);
        }

        public AtomCategory CreateCategory() {
            return new AtomCategory();
        }

        public IEnumerable<AtomCategory> GetCategories() {
            return _AtomEntry.Categories;
        }

        public AccessRoot AccessRoot {
            get { return _Root; }
        }
        public AtomEntry AtomEntry {
            get { return _AtomEntry; }
        }

        public string UriToSendOperation {
            get { return _OpUri; }
        }

        public string Title {
            get { return _AtomEntry.Title.Text; }
        }

        public string PageUrl {
            get { return _AtomEntry.AlternateUri.Content; }
        }
    }
}
