/*
 * NUnit tests for the search conditions on a blog's articles, checked against a fixed snapshot of
 * the newest articles. The one-time setup logs in, takes the first blog and stores its 20 latest
 * articles, which the tests use as the expected answers. Each test builds a fresh condition with
 * CreateSearchCondition, sets one kind of filter, calls GetArticles with it and compares the
 * results to the snapshot by PageUrl, Term or count. The date and index checks assume the snapshot
 * is newest first and that no articles are added while the tests run.
 */
using System;
using System.Linq;

using NUnit.Framework;

using ZenveVik.BloggerAccess;

namespace Test
{
    [TestFixture]
    public class TestSearchForArticles
    {
        /// <summary>
        /// Blog shared by all tests in the fixture, set once in SetUp.
        /// </summary>
        private Blog _Blog;
        /// <summary>
        /// Snapshot of the 20 newest articles, newest first, indexed up to position 15 by the
        /// tests.
        /// </summary>
        private Article[] _Articles;

        /// <summary>
        /// Runs once before all tests, so every test compares against the same snapshot and login.
        /// </summary>
        [OneTimeSetUp]
        public void SetUp()
        {
            var _Access = AccessRoot.Login(AccountSettings.UserName, AccountSettings.Password);
            var _Blogs = _Access.GetBlogs();
            Assert.Greater(_Blogs.Length, 0, "There are no blogs.");

            _Blog = _Blogs.First();
            _Articles = _Blog.GetArticles(20);
            // Exactly 20 are required because WithDate reads _Articles[15] and WithIndex compares
            // against positions 4 to 13.
            Assert.AreEqual(_Articles.Length, 20, "There are not enough articles. 20 articles are necessary for this test.");
        }

        [Test]
        public void WithIndex()
        {
            var _Condition = _Blog.CreateSearchCondition();
            // StartIndex counts from 1: index 5 is the fifth article, which is array position 4 in
            // the snapshot.
            _Condition.StartIndex = 5;
            _Condition.NumberToRetrieve = 10;

            // This local _Articles hides the field, so the snapshot is reached through
            // this._Articles.
            var _Articles = _Blog.GetArticles(_Condition);
            Assert.AreEqual(_Articles.Length, 10, "Exact 10 articles should be found.");
            // Zip stops at the shorter sequence, so the 10 results are paired with snapshot
            // positions 4 to 13; for example, the first result must have the same PageUrl as
            // this._Articles[4].
            _Articles.Zip(this._Articles.Skip(4), (result,@true)=>new {result,@true})
                     .ForEach(i => Assert.AreEqual(i.result.PageUrl, i.@true.PageUrl, "Unexpected article was found."));

            Console.WriteLine("Blog articles from 5th to 14th:");
            // Adding StartIndex to the zero-based index prints the positions 5 to 14.
            _Articles.ForEach((i, index) => Console.WriteLine("{0} with {1}", index + _Condition.StartIndex, i.Title));
        }

        [Test]
        public void WithDate()
        {
            var _Condition = _Blog.CreateSearchCondition();
            // The snapshot is newest first, so _Articles[15] is the older bound and _Articles[5]
            // the newer one.
            _Condition.PublicationDateFrom = this._Articles[15].PublicationDate;
            _Condition.PublicationDateTo = this._Articles[5].PublicationDate;

            var _Articles = _Blog.GetArticles(_Condition);
            Assert.AreEqual(_Articles.Length, 10, "Exact 10 articles should be found.");
            // Exactly 10 results paired with positions 6 to 15 means the test expects the From
            // date to be included and the To date to be excluded. This works only if all these
            // publication dates are distinct.
            _Articles.Zip(this._Articles.Skip(6), (result, @true) => new { result, @true })
                     .ForEach(i => Assert.AreEqual(i.result.PageUrl, i.@true.PageUrl, "Unexpected article was found."));
            
            Console.WriteLine("Blog articles from {0} to {1}:", _Condition.PublicationDateFrom, _Condition.PublicationDateTo);
            _Articles.ForEach(i => Console.WriteLine("{0} with {1}", i.PublicationDate, i.Title));
        }

        [Test]
        public void WithCategory()
        {
            var _Condition = _Blog.CreateSearchCondition();
            // Searches by the blog's first category, which must exist.
            _Condition.Categories = _Blog.GetCategories().Take(1);
            var _Articles = _Blog.GetArticles(_Condition);
            Assert.Greater(_Articles.Length, 0, "More than 1 article should be found.");
            _Articles.ForEach(i => Assert.Greater(i.Title.Length, 0, "Blog title is empty."));

            var cate_true = _Condition.Categories.First();
            // Each returned article must carry the searched category, compared by Term.
            _Articles.ForEach(i => Assert.IsTrue(i.Categories.Any(cate_result => cate_result.Term == cate_true.Term), "Found article doesn't have the expected category."));

            Console.WriteLine("Blog articles with category \"{0}\":", cate_true.Term);
            _Articles.ForEach(i=> Console.WriteLine("{0} in {1}", 
                                                    i.Categories.Select(_c => _c.Term).Aggregate((_1, _2) => _1 + ", " + _2), //Join all the categories together like "name1, name2".
                                                    i.Title));
        }

        [Test]
        public void WithWords()
        {
            var _Condition = _Blog.CreateSearchCondition();
            // Uses the newest article's whole title as the search words, so at least that article
            // should match.
            _Condition.Words = this._Articles[0].Title;
            Assert.Greater(this._Articles[0].Title.Length, 0, "Article title should not be empty.");

            var _Articles = _Blog.GetArticles(_Condition);
            Assert.Greater(_Articles.Length, 0, "More than 1 article should be found.");
            Assert.IsTrue(_Articles.Any(i => i.PageUrl == this._Articles[0].PageUrl), "Unexpected article was found.");
            
            Console.WriteLine("Blog articles containing \"{0}\":", _Condition.Words);
            _Articles.ForEach((i, index) => Console.WriteLine("{0} at {1}", i.Title, i.PageUrl));
        }

        [Test]
        public void WithTitle()
        {
            var _Title = this._Articles[0].Title;
            var _Condition = _Blog.CreateSearchCondition();
            // Dropping the first character gives a part of the title, which a non-exact search is
            // expected to match; a title that is empty makes Substring(1) throw.
            _Condition.Title = _Title.Substring(1);
            Assert.IsTrue(_Blog.GetArticles(_Condition).Any(i => i.PageUrl == this._Articles[0].PageUrl), "Article containing the title should be found.");

            _Condition = _Blog.CreateSearchCondition();
            _Condition.Title = _Title.Substring(1);
            // With Exact set, the same part of the title must match no article.
            _Condition.Exact = true;
            Assert.IsFalse(_Blog.GetArticles(_Condition).Any(), "No article has exactly a part of the title.");
        }

        [Test]
        public void WithAuthor()
        {
            var _Condition = _Blog.CreateSearchCondition();
            // Author of the newest article, taken from its underlying Atom entry.
            _Condition.Author = this._Articles[0].AtomEntry.Authors.First().Name;
            Assert.Greater(_Blog.GetArticles(_Condition).Length, 0, "Articles of the author should be found.");

            _Condition = _Blog.CreateSearchCondition();
            // A name expected to belong to no author on the blog, so the result must be empty.
            _Condition.Author = "nobody";
            Assert.AreEqual(0, _Blog.GetArticles(_Condition).Length, "No article of another author should be found.");
        }

        [Test]
        public void WithCategoryWithoutScheme()
        {
            // A category created this way gets only its Term set, so the search is expected to
            // match by term alone.
            var _Category = _Blog.CreateCategory();
            _Category.Term = _Blog.GetCategories().First().Term;
            var _Condition = _Blog.CreateSearchCondition();
            _Condition.Categories = new[] { _Category };

            var _Articles = _Blog.GetArticles(_Condition);
            Assert.Greater(_Articles.Length, 0, "More than 1 article should be found.");
            _Articles.ForEach(i => Assert.IsTrue(i.Categories.Any(c => c.Term == _Category.Term), "Found article doesn't have the expected category."));
        }

        [Test]
        public void WithModifiedSince()
        {
            var _Condition = _Blog.CreateSearchCondition();
            // A time one minute in the future means nothing can have changed since then, so the
            // service is expected to answer "not modified", which the client raises as
            // GDataNotModifiedException.
            _Condition.ModifiedSince = DateTime.Now.AddMinutes(1);
            Assert.Throws<Google.GData.Client.GDataNotModifiedException>(() => _Blog.GetArticles(_Condition));
        }
    }
}
