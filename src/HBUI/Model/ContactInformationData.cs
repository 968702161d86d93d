/*
 * Contact part of the company information, edited field by field by the dialog's view model.
 */
using System;

namespace HBUI.Model
{
    [Serializable]
    public class ContactInformationData
    {
        public string CompanyName { get; set; }
        public string CompanyAddress1 { get; set; }
        public string CompanyAddress2 { get; set; }
        public string CompanyAddress3 { get; set; }
        public string CompanyAddress4 { get; set; }
        public string CompanyCountry { get; set; }
        /// <summary>
        /// The host's AutoFill handler copies this value into the payroll phone.
        /// </summary>
        public string CompanyPhone { get; set; }
        public string CompanyFax { get; set; }
        public string Email { get; set; }
        public string CompanyWebsite { get; set; }
    }
}
