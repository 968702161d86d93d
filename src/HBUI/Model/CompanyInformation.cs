/*
 * Serializable aggregate of a company's contact, legal, identification, report and payroll tax
 * sections; each is a separately settable reference that stays null until assigned.
 */
using System;

namespace HBUI.Model
{
    [Serializable]
    public class CompanyInformation
    {
        public ContactInformationData ContactInformation { get; set; }
        public LegalInformationData LegalInformation { get; set; }
        public CompanyIdentificationData CompanyIdentification { get; set; }
        public ReportInformationData ReportInformation { get; set; }
        public PayrollTaxInformationData PayrollTaxInformation { get; set; }
    }
}
