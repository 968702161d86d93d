/*
 * Holds the text shown for the product and the company; HomeBaseViewModel fills every field as a
 * plain string.
 */
namespace HBUI.Model
{
    /// <summary>
    /// The product and company information of the HomeBase page.
    /// </summary>
    public class MyCompanyInfo
    {
        public string QBVersion { get; set; }
        public string LicenseNumber { get; set; }
        public string ProductNumber { get; set; }
        public string EntitledTo { get; set; }
        /// <summary>
        /// Either "ACTIVATED" or "NOT ACTIVATED", as HomeBaseViewModel sets it.
        /// </summary>
        public string QBRegistration { get; set; }
        public string CompanyName { get; set; }
        /// <summary>
        /// May span several lines joined with Environment.NewLine; LegalAddress works the same way.
        /// </summary>
        public string CompanyAddress { get; set; }
        public string LegalName { get; set; }
        public string LegalAddress { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string Website { get; set; }
        public string EIN { get; set; }
        public string SSN { get; set; }
        /// <summary>
        /// The form's name from CompanyInfoEditViewModel.TaxForms, or empty when the stored index
        /// is out of range.
        /// </summary>
        public string IncomeTaxForm { get; set; }
        public string PayrollContact { get; set; }
    }
}
