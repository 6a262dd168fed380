namespace Test
{
    /// <summary>
    /// Every test logs in with these, so a wrong pair fails all of them.
    /// </summary>
    public static class AccountSettings //set to your own values before running tests
    {
        public static string UserName = "sample.user";
        public static string Password = "YOUR_PASSWORD";
    }
}
