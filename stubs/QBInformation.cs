// Stand-in for QuickBooks' DataSyncUtils.QBInformation: the product's details and one small
// company's information, kept in memory as the XML that HBUI's CompanyInformation serialises to.
// Billing answers too: no service is subscribed unless a test's own call subscribes it.
using System.Collections.Generic;

namespace DataSyncUtils
{
    public static class QBInformation
    {
        private static readonly HashSet<string> subscribed = new HashSet<string>();
        private static string companyInformation =
            "<CompanyInformation>" +
            "<ContactInformation><CompanyName>Green Valley Landscaping</CompanyName>" +
            "<CompanyAddress1>Green Valley Landscaping</CompanyAddress1><CompanyAddress2>120 Orchard Road</CompanyAddress2>" +
            "<CompanyAddress3>Springfield, OR 97477</CompanyAddress3><CompanyCountry>US</CompanyCountry>" +
            "<CompanyPhone>541-555-0100</CompanyPhone><CompanyFax>541-555-0101</CompanyFax>" +
            "<Email>office@example.com</Email><CompanyWebsite>www.example.com</CompanyWebsite></ContactInformation>" +
            "<LegalInformation><LegalName>Green Valley Landscaping LLC</LegalName><LegalAddress1>120 Orchard Road</LegalAddress1>" +
            "<LegalCity>Springfield</LegalCity><LegalState>OR</LegalState><LegalZip>97477</LegalZip><LegalCountry>US</LegalCountry></LegalInformation>" +
            "<CompanyIdentification><EIN>12-3456789</EIN><SSN></SSN></CompanyIdentification>" +
            "<ReportInformation><FiscalBegin>1</FiscalBegin><TaxBegin>1</TaxBegin><IncomeTaxFormUsed>2</IncomeTaxFormUsed></ReportInformation>" +
            "<PayrollTaxInformation><PayrollContact>Dana Reyes</PayrollContact><PayrollTitle>Owner</PayrollTitle><PayrollPhone></PayrollPhone></PayrollTaxInformation>" +
            "</CompanyInformation>";

        public static string ProductVersion
        {
            get { return "QuickBooks Desktop Pro 2024"; }
        }

        public static string ProductNumber
        {
            get { return "111-222"; }
        }

        public static string EntitledTo
        {
            get { return "1 user"; }
        }

        public static string RealmToBeUsedForSetup { get; private set; }

        public static string GetLicenseKey()
        {
            return "1234-5678-9012-345";
        }

        public static void SetRealmToBeUsedForSetup(string realmId)
        {
            RealmToBeUsedForSetup = realmId;
        }

        public static string GetCompanyInformation()
        {
            return companyInformation;
        }

        public static void SaveCompanyInformation(string xml)
        {
            companyInformation = xml;
        }

        public static bool IsServiceSubscribed(string serviceID)
        {
            lock (subscribed)
            {
                return subscribed.Contains(serviceID);
            }
        }

        public static void SetServiceSubscribed(string serviceID)
        {
            lock (subscribed)
            {
                subscribed.Add(serviceID);
            }
        }
    }
}
