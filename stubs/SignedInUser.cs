// Stand-in for Intuit's sign-in service (IPPLogin): who is signed in, kept in memory, and that
// user's OAuth2 access token. Nobody is signed in at first.
using System;

namespace IPPLogin
{
    public static class SignedInUser
    {
        public static string Name { get; private set; }

        public static string AccessToken { get; private set; }

        public static void SignIn(string name)
        {
            Name = name;
            AccessToken = Guid.NewGuid().ToString("N");
        }

        public static void SignOut()
        {
            Name = null;
            AccessToken = null;
        }
    }
}
