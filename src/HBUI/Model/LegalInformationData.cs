/*
 * Legal-entity part of the company information, edited by the dialog.
 */
using System;

namespace HBUI.Model
{
    [Serializable]
    public class LegalInformationData
    {
        public string LegalName { get; set; }
        /// <summary>
        /// The only legal address line the dialog edits.
        /// </summary>
        public string LegalAddress1 { get; set; }
        public string LegalAddress2 { get; set; }
        public string LegalCity { get; set; }
        public string LegalState { get; set; }
        public string LegalZip { get; set; }
        public string LegalCountry { get; set; }
    }
}
