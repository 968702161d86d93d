// Stand-in for Intuit's cloud company service (IUSIntegrator): the company's realm, kept in memory,
// created by and owned by the signed-in user whose OAuth2 token the headers carry.
using IPPLogin;
using System;
using System.Net;

namespace IUSIntegrator
{
    public interface IRealm
    {
        string realmId { get; }
    }

    public class Customer
    {
        public Customer(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class IUSIntegratorClass
    {
        private static readonly object sync = new object();
        private static Realm companyRealm;
        private WebHeaderCollection headers;

        public static IUSIntegratorClass CreateIUSIntegrator(bool perCompany)
        {
            return new IUSIntegratorClass();
        }

        public void setOAuth2Headers(WebHeaderCollection oauth2Headers)
        {
            headers = oauth2Headers;
        }

        public bool CreateRealmOnCompanyDataChange(ref IRealm realm)
        {
            string user = AuthorizedUser();
            lock (sync)
            {
                if (user == null || companyRealm != null)
                {
                    return false;
                }
                companyRealm = new Realm { realmId = Guid.NewGuid().ToString("N"), Owner = user };
                realm = companyRealm;
                return true;
            }
        }

        public bool UpdateCompanyToServerOnSync(ref IRealm realm)
        {
            if (AuthorizedUser() == null || companyRealm == null)
            {
                return false;
            }
            realm = companyRealm;
            return true;
        }

        public bool UpdateGrant()
        {
            return AuthorizedUser() != null && companyRealm != null;
        }

        /// <summary>The owner of the company's realm; null without a realm or an authorized user.</summary>
        public Customer GetRealmOwner()
        {
            Realm realm = companyRealm;
            return AuthorizedUser() == null || realm == null ? null : new Customer(realm.Owner);
        }

        private string AuthorizedUser()
        {
            string token = SignedInUser.AccessToken;
            if (token == null || headers == null || headers[HttpRequestHeader.Authorization] != "Bearer " + token)
            {
                return null;
            }
            return SignedInUser.Name;
        }

        private class Realm : IRealm
        {
            public string realmId { get; set; }

            public string Owner { get; set; }
        }
    }
}
