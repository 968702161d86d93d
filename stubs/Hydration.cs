// Stand-in for Intuit's IPPLogin hydration: adds the signed-in user's OAuth2 token to a URL.
using System;

namespace IPPLogin.Utils.Hydration
{
    public static class Hydration
    {
        /// <summary>The URL carrying the signed-in user's token; empty when nobody is signed in.</summary>
        public static string GetHydrationURLFromIAMOAuth2(string url)
        {
            if (string.IsNullOrEmpty(SignedInUser.AccessToken) || string.IsNullOrEmpty(url))
            {
                return string.Empty;
            }
            return url + (url.Contains("?") ? "&" : "?") + "access_token=" + Uri.EscapeDataString(SignedInUser.AccessToken);
        }
    }
}
