/*
 * Serializable holder for a company's EIN and SSN, both stored as strings.
 */
using System;

namespace HBUI.Model
{
    [Serializable]
    public class CompanyIdentificationData
    {
        public string EIN { get; set; }
        public string SSN { get; set; }
    }
}
