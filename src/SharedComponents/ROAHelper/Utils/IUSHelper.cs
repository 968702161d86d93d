using IPPLogin;
using ROAHelper.Model;
using System.Net;

namespace ROAHelper.Utils
{
    public static class IUSHelper
    {
        /// <summary>
        /// Headers carrying the signed-in user's OAuth2 token; empty when nobody is signed in.
        /// </summary>
        public static WebHeaderCollection GetOAuth2Header(IUSOptions options)
        {
            WebHeaderCollection header = new WebHeaderCollection();
            if (!string.IsNullOrEmpty(SignedInUser.AccessToken))
            {
                header.Add(HttpRequestHeader.Authorization, "Bearer " + SignedInUser.AccessToken);
            }
            return header;
        }
    }
}
