/*
 * NUnit tests that log in with the credentials from AccountSettings and read and write a live blog
 * through the BloggerAccess types. Each test logs in on its own, takes the first blog, and asserts
 * on what the service returns. The tests print what they checked to the console.
 * CreateAndDeleteArticle changes the blog's content and expects to leave the newest article as it
 * found it. All tests need at least one blog, and the read tests need at least one article or
 * category.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NUnit.Framework;

using Google.GData.Client;

using ZenveVik.BloggerAccess;

namespace Test
{
    [TestFixture]
    public class TestBasicAccess
    {
        [Test]
        public void GetBlogs()
        {
            // Every test repeats the login and blog lookup, so no session is shared between tests.
            var _Access = AccessRoot.Login(AccountSettings.UserName, AccountSettings.Password);
            var _Blogs = _Access.GetBlogs();
            Assert.Greater(_Blogs.Length, 0, "There are no blogs.");
            _Blogs.ForEach(i => Assert.Greater(i.Title.Length, 0, "Blog title is empty."));

            Console.WriteLine("Blog titles:");
            _Blogs.ForEach(i => Console.WriteLine("{0} at {1}", i.Title, i.PageUrl));
        }

        [Test]
        public void GetArticles()
        {
            var _Access = AccessRoot.Login(AccountSettings.UserName, AccountSettings.Password);
            var _Blogs = _Access.GetBlogs();
            Assert.Greater(_Blogs.Length, 0, "There are no blogs.");

            var _Blog = _Blogs.First();
            var _Articles = _Blog.GetArticles();
            Assert.Greater(_Articles.Length, 0, "There are no articles.");
            _Articles.ForEach(i => Assert.Greater(i.Title.Length, 0, "Article title should not be empty."));

            Console.WriteLine("Blog articles:");
            _Articles.ForEach(i => Console.WriteLine("{0} at {1}", i.Title, i.PageUrl));
        }

        [Test]
        public void CreateAndDeleteArticle()
        {
            var _Access = AccessRoot.Login(AccountSettings.UserName, AccountSettings.Password);
            var _Blogs = _Access.GetBlogs();
            Assert.Greater(_Blogs.Length, 0, "There are no blogs.");

            var _Blog = _Blogs.First();
            // Asking for one article gives the latest one, so that afterwards it can be checked
            // that deleting restores the same newest article.
            var _Articles = _Blog.GetArticles(1);
            var _OldArticle = _Articles.FirstOrDefault();
            Assert.IsNotNull(_OldArticle, "There are no articles."); //OldArticle is the latest article before creation.

            var _NewArticle = _Blog.CreateArticle();
            _NewArticle.Title = "[Test] Sample Article";
            _NewArticle.Content = "<p>A<b>B</b>C</p>";
            // Take(1) on an empty category list gives an empty sequence, and the
            // Categories.First() calls further down would then throw, so the blog needs at least
            // one category.
            _NewArticle.Categories = _Blog.GetCategories().Take(1); //Use 1st category
            // The PageUrl assertion below compares against this local object, so it passes only if
            // posting fills in the local article's PageUrl.
            _NewArticle.PostOrUpdate();

            // Assumes the service returns articles newest first, so the one just posted is
            // expected to be the top entry.
            var _NewPosted = _Blog.GetArticles(1).FirstOrDefault(); //NewPosted is the latest article after posting.
            Assert.IsNotNull(_NewPosted);

            // PageUrl is the check that the fetched entry is the same post; the Title, Content and
            // first category checks then confirm that the round trip kept the fields unchanged.
            Assert.AreEqual(_NewPosted.PageUrl, _NewArticle.PageUrl, "Local article and posted article are different.");

            Assert.AreEqual(_NewPosted.Title, _NewArticle.Title, "Local article and posted article are different.");
            Assert.AreEqual(_NewPosted.Content, _NewArticle.Content, "Local article and posted article are different.");
            Assert.AreEqual(_NewPosted.Categories.First().Term, _NewArticle.Categories.First().Term, "Local article and posted article are different.");
            
            Console.WriteLine("Article stored in local:");
            Console.WriteLine("{0} at {1}", _NewArticle.Title, _NewArticle.PageUrl);
            Console.WriteLine(" | Categories: {0}", _NewArticle.Categories.ContentToString());
            Console.WriteLine(" | Content: {0}", _NewArticle.Content);

            Console.WriteLine("Article got from web after posted:");
            Console.WriteLine("{0} at {1}", _NewPosted.Title, _NewPosted.PageUrl);
            Console.WriteLine(" | Categories: {0}", _NewPosted.Categories.ContentToString());
            Console.WriteLine(" | Content: {0}", _NewPosted.Content);

            // After deletion the newest entry should again be the article recorded in _OldArticle
            // at the start.
            _NewArticle.Delete();

            var _OldPosted = _Blog.GetArticles(1).FirstOrDefault();
            Assert.IsNotNull(_OldPosted, "There are no articles.");
            Assert.AreEqual(_OldPosted.PageUrl, _OldArticle.PageUrl, "The first article is different from that at the beginning of test.");
        }

        [Test]
        public void GetCategories()
        {
            var _Access = AccessRoot.Login(AccountSettings.UserName, AccountSettings.Password);
            var _Blogs = _Access.GetBlogs();
            Assert.Greater(_Blogs.Length, 0, "There are no blogs.");

            var _Blog = _Blogs.First();
            var _Cates = _Blog.GetCategories();
            Assert.Greater(_Cates.Count(), 0, "There are no categories.");
            _Cates.ForEach(i => Assert.Greater(i.Term.Length, 0, "Category name should not be empty."));

            Console.WriteLine("Blog categories:");
            _Cates.ForEach(i => Console.WriteLine("{0}", i.Term));
        }
    }

    public static class MethodExtension
    {
        public static string ContentToString(this IEnumerable<AtomCategory> cates)
        {
            // Joins the category terms with ", ", so the terms "a", "b" and "c" become "a, b, c".
            // Aggregate without a seed throws on an empty sequence, so this needs at least one
            // category.
            return cates.Select(_c => _c.Term).Aggregate((_1, _2) => _1 + ", " + _2);
        }
    }
}
