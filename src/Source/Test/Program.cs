/*
 * Runs the article create-and-delete test as a console program, outside the NUnit runner.
 */
using System;

namespace Test
{
    class Program
    {
        static void Main(string[] args)
        {
            new TestBasicAccess().CreateAndDeleteArticle();

            Console.WriteLine("Press any key...");
            Console.ReadKey();
        }
    }
}
