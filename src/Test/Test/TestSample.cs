/*
 * NUnit tests that log in with the credentials held in Common and require at least one blog, each
 * with a non-empty title, plus an arithmetic check that squaring 2 gives 4.
 */
#region Using Directives

using System;

using NUnit.Framework;

using ZenveVik.BloggerAccess;

#endregion

namespace Test
{
    [TestFixture]
    public class TestSomething
    {
        [Test]
        public void GetBlogs()
        {
            AccessRoot gd = AccessRoot.Login(Common.UserName, Common.Password);
            Blog[] blogs = gd.GetBlogs();

            Assert.Greater(blogs.Length, 0);
            // A null Title throws here instead of failing the assertion.
            blogs.ForEach(b=>Assert.Greater(b.Title.Length, 0));

            Console.WriteLine("Blog titles:");
            blogs.ForEach(b=>Console.WriteLine(b.Title));

        }

        [Test]
        public void ExplainYourTestHere()
        {
            int inputValue = 2;
            // With inputValue 2 this yields 4, matching expectedValue.
            int outputValue = inputValue * inputValue;

            int expectedValue = 4;
            Assert.AreEqual(outputValue, expectedValue);
            Console.WriteLine ("Something: {0}", outputValue);
        }

    }    
    public static class Common
    {
    	public static string UserName = "blog.tester.account";
    	public static string Password = "<password>";
    }
}
