/*
 * Runs the blog access library against the signed-in account's first blog. It posts a draft, then
 * edits and publishes the same article and reads it back to check each edited field. Finally it
 * deletes the article and checks that it is gone.
 */
using System;
using System.Linq;

using NUnit.Framework;

using ZenveVik.BloggerAccess;

namespace Test
{
    [TestFixture]
    public class TestEditArticle
    {
        [Test]
        public void EditArticle()
        {
            var _Access = AccessRoot.Login(AccountSettings.UserName, AccountSettings.Password);
            var _Blog = _Access.GetBlogs().First();

            var _Article = _Blog.CreateArticle();
            _Article.Title = "[Test] Draft Article";
            _Article.Content = "<p>Draft</p>";
            _Article.IsDraft = true;
            _Article.PostOrUpdate();
            Assert.IsTrue(_Blog.GetArticles(1).First().IsDraft, "Posted article should be a draft.");

            _Article.Title = "[Test] Edited Article";
            _Article.Content = "<p>Edited</p>";
            // Take(1) gives exactly one category, so the later Single() check expects the blog's
            // first category back.
            _Article.Categories = _Blog.GetCategories().Take(1);
            _Article.IsDraft = false;
            _Article.PostOrUpdate();

            // This is read before Delete so the edited values come back from the blog; it is this
            // article only while nothing else is posted meanwhile.
            var _Edited = _Blog.GetArticles(1).First();
            _Article.Delete();

            Assert.AreEqual(_Article.PageUrl, _Edited.PageUrl, "Edited article is not the posted one.");
            Assert.AreEqual("[Test] Edited Article", _Edited.Title);
            Assert.AreEqual("<p>Edited</p>", _Edited.Content);
            Assert.AreEqual(_Blog.GetCategories().First().Term, _Edited.Categories.Single().Term);
            Assert.IsFalse(_Edited.IsDraft, "Edited article should not be a draft.");
            // After Delete, the newest article should be a different one, told apart by PageUrl.
            Assert.AreNotEqual(_Edited.PageUrl, _Blog.GetArticles(1).First().PageUrl, "Edited article was not deleted.");
        }
    }
}
