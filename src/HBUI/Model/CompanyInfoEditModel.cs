/*
 * Holds one company information record loaded from XML and reports per-field validation errors to
 * WPF data binding through IDataErrorInfo. One shared instance is reached through Instance, and
 * SetCompanyInformation must succeed before the indexer or UpdateCompanyInfo is used, since both
 * read the record. Most fields are checked by raising CompanyInfoEditValidateDataChange with the
 * field's current value; a handler can then set FieldValidationStatus, which the indexer reads
 * afterwards. Email and contact address lines are checked here instead. UpdateCompanyInfo
 * serializes the record back to XML, raises CompanyInfoEditOKButtonPressed with that text, and
 * then updates the cloud service on a background worker.
 */
using DataSyncUtils;
using HBUI.Commands;
using IUSIntegrator;
using LeftNavigationPane.MyApplications.Model;
using ManagedCommon.Utils.Tracing;
using ROAHelper.Model;
using ROAHelper.Utils;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace HBUI.Model
{
    public class CompanyInfoEditModel : IDataErrorInfo
    {
        #region Member Namespaces and Constants
        /// <summary>
        /// Raised from the indexer with the field name as sender and the field's value in the
        /// arguments; a handler reports its result by setting FieldValidationStatus.
        /// </summary>
        public event EventHandler<ValidateDataChangeEventArgs> CompanyInfoEditValidateDataChange;
        /// <summary>
        /// Raised by UpdateCompanyInfo with the serialized XML string as the sender.
        /// </summary>
        public event EventHandler CompanyInfoEditOKButtonPressed;

        /// <summary>
        /// Null until SetCompanyInformation deserializes successfully; a failed load keeps the
        /// earlier value.
        /// </summary>
        private CompanyInformation companyInformation;
        /// <summary>
        /// Maximum length of each contact address line, so a 42-character line fails.
        /// </summary>
        private const int LN_ADDR = 41;
        private const string FIELD_LEN_ERROR_FORMAT = "{0} should not exceed {1} characters";
        /// <summary>
        /// Only NONE and SUCCESS count as valid; FAILED or any other value makes the indexer return
        /// "Error".
        /// </summary>
        private const int XAML_VALIDATION_NONE = -1;
        private const int XAML_VALIDATION_SUCCESS = 0;
        private const int XAML_VALIDATION_FAILED = 1;
        /// <summary>
        /// Created on first use of Instance; Cleanup clears it, so the next access builds a new
        /// model with a new integrator.
        /// </summary>
        private static CompanyInfoEditModel _model;
        // calling IUSIntegrator from UI for Per Company ROA
        private IUSIntegratorClass iusIntegratorClass;

        #endregion

        #region Property:validation status
        /// <summary>
        /// Reset to NONE at the end of every indexer call, so one field's result never carries over
        /// to the next.
        /// </summary>
        public int FieldValidationStatus { get; set; }

        /// <summary>
        /// indicates whether an attachment has been made to Companyinfo.
        /// Mainly used for enabling testing of reattach button
        /// </summary>
        public int DocumentAttachedState { get; set; }
        #endregion

        #region Implementation of IDataErrorInfo

        public static void Cleanup()
        {
            _model = null;
        }

        private CompanyInfoEditModel()
        {
            // Created once per model and later handed to the background worker in
            // UpdateCompanyInfo.
            iusIntegratorClass = IUSIntegratorClass.CreateIUSIntegrator(false);
        }

        public static CompanyInfoEditModel Instance
        {
            get
            {
                if (_model == null)
                {
                    _model = new CompanyInfoEditModel();
                }
                return _model;
            }
        }

        /// <summary>
        /// Always null: errors are reported only per property, never for the object as a whole.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// Returns the error text for one bound property, or null when it is valid. Example: for
        /// "LegalZipField" the handler receives the legal zip; if it sets FieldValidationStatus to
        /// 1, the result is "Error".
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                string errorMessage = null;

                // With no subscriber every property reports this message, so all fields show as
                // invalid until a handler is attached.
                if (CompanyInfoEditValidateDataChange == null)
                {
                    errorMessage = "Validation handler not set";
                    return errorMessage;
                }

                // Names not listed get no check; their result depends only on
                // FieldValidationStatus as it stands.
                switch (propertyName)
                {
                    case "EINField":

                        CompanyInfoEditValidateDataChange(propertyName, new ValidateDataChangeEventArgs(
                            CFInfoCompanyInformation.CompanyIdentification.EIN));
                        break;
                    case "SSNField":

                        CompanyInfoEditValidateDataChange(propertyName, new ValidateDataChangeEventArgs(
                            CFInfoCompanyInformation.CompanyIdentification.SSN));
                        break;
                    case "LegalNameField":

                        CompanyInfoEditValidateDataChange(propertyName, new ValidateDataChangeEventArgs(
                            CFInfoCompanyInformation.LegalInformation.LegalName));
                        break;
                    case "LegalAddress1Field":

                        CompanyInfoEditValidateDataChange(propertyName, new ValidateDataChangeEventArgs(
                            CFInfoCompanyInformation.LegalInformation.LegalAddress1));
                        break;
                    case "LegalAddress2Field":

                        CompanyInfoEditValidateDataChange(propertyName, new ValidateDataChangeEventArgs(
                            CFInfoCompanyInformation.LegalInformation.LegalAddress2));
                        break;
                    case "LegalCityField":

                        CompanyInfoEditValidateDataChange(propertyName, new ValidateDataChangeEventArgs(
                            CFInfoCompanyInformation.LegalInformation.LegalCity));
                        break;
                    case "LegalZipField":

                        CompanyInfoEditValidateDataChange(propertyName, new ValidateDataChangeEventArgs(
                            CFInfoCompanyInformation.LegalInformation.LegalZip));
                        break;
                    case "CompanyEmailField":

                        // Checked locally instead of through the event.
                        FieldValidationStatus = ValidateEmailAddressFormat();
                        break;
                    case "SelectedState":

                        CompanyInfoEditValidateDataChange(propertyName, new ValidateDataChangeEventArgs(
                            CFInfoCompanyInformation.LegalInformation.LegalState));
                        break;
                    case "SelectedLegalCountry":

                        CompanyInfoEditValidateDataChange(propertyName, new ValidateDataChangeEventArgs(
                            CFInfoCompanyInformation.LegalInformation.LegalCountry));
                        break;

                    case "CompanyAddressField":

                        // Breaks without an error when every non-null address line is at most
                        // LN_ADDR characters; null lines are skipped.
                        if (!(CFInfoCompanyInformation.ContactInformation.CompanyAddress1 != null &&
                            CFInfoCompanyInformation.ContactInformation.CompanyAddress1.Length > LN_ADDR ||
                            CFInfoCompanyInformation.ContactInformation.CompanyAddress2 != null &&
                            CFInfoCompanyInformation.ContactInformation.CompanyAddress2.Length > LN_ADDR ||
                            CFInfoCompanyInformation.ContactInformation.CompanyAddress3 != null &&
                            CFInfoCompanyInformation.ContactInformation.CompanyAddress3.Length > LN_ADDR ||
                            CFInfoCompanyInformation.ContactInformation.CompanyAddress4 != null &&
                            CFInfoCompanyInformation.ContactInformation.CompanyAddress4.Length > LN_ADDR))
                            break;

                        // Produces "Each address line should not exceed 41 characters".
                        errorMessage = string.Format(
                            FIELD_LEN_ERROR_FORMAT,
                            "Each address line", LN_ADDR);
                        // NONE keeps the check below from replacing this specific message with the
                        // plain "Error".
                        FieldValidationStatus = XAML_VALIDATION_NONE;
                        break;
                    case "SelectedTaxForm":

                        CompanyInfoEditValidateDataChange(propertyName, new ValidateDataChangeEventArgs(
                            CFInfoCompanyInformation.ReportInformation.IncomeTaxFormUsed));
                        break;
                }

                // A failed status overrides any earlier message with "Error".
                if (FieldValidationStatus != XAML_VALIDATION_NONE &&
                    FieldValidationStatus != XAML_VALIDATION_SUCCESS)
                {
                    errorMessage = "Error";
                }

                FieldValidationStatus = XAML_VALIDATION_NONE;
                return errorMessage;
            }
        }

        private int ValidateEmailAddressFormat()
        {
            int msgNum = XAML_VALIDATION_SUCCESS;
            string companyEmail = CFInfoCompanyInformation.ContactInformation.Email;

            // Ignore empty email values
            if (!string.IsNullOrEmpty(companyEmail) &&
                !Regex.IsMatch(
                    companyEmail,
                    @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$"
                    )
                )
            {
                msgNum = XAML_VALIDATION_FAILED;
            }

            return msgNum;
        }

        public void SetCompanyInformation(string dataStr)
        {
            // The XML must match the CompanyInformation type's serialization layout.
            XmlSerializer xs = new XmlSerializer(typeof(CompanyInformation));
            using (StringReader reader =
               new StringReader(dataStr))
            {
                try
                {
                    // On malformed XML the exception is only logged and companyInformation keeps
                    // its previous value, null on first load.
                    companyInformation = (CompanyInformation)xs.Deserialize(reader);
                }
                catch (Exception ex)
                {
                    TraceMessage.Error(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Returns the field's object itself, so edits made through bindings change the record that
        /// UpdateCompanyInfo serializes.
        /// </summary>
        public CompanyInformation CFInfoCompanyInformation
        {
            get { return companyInformation; }
        }

        public void UpdateCompanyInfo()
        {
            XmlSerializer xs = new XmlSerializer(typeof(CompanyInformation));
            string dataStr = null;

            using (StringWriter writer =
               new StringWriter())
            {
                try
                {

                    // If serialization throws, dataStr stays null and the else branch below logs
                    // the failure instead of raising the event.
                    xs.Serialize(writer, this.CFInfoCompanyInformation);
                    dataStr = writer.ToString();
                }
                catch (Exception ex)
                {
                    TraceMessage.Error(ex.ToString());
                }
            }

            // Needs both a subscriber and non-empty XML; otherwise nothing is sent and no cloud
            // update starts.
            if (CompanyInfoEditOKButtonPressed != null && !string.IsNullOrEmpty(dataStr))
            {
                CompanyInfoEditOKButtonPressed(dataStr, new EventArgs());
                // The cloud update starts after the event handlers have returned and does not
                // block this call; its errors are handled inside UpdateCloud.
                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    worker.DoWork += UpdateCloud;
                    // The integrator travels as the worker argument and is read back from
                    // e.Argument.
                    worker.RunWorkerAsync(iusIntegratorClass);
                }
            }
            else
            {
                TraceMessage.Error("Error in calling bridge function");
            }
        }
        #endregion

        /// <summary>
        /// Create Realm object in IPP for IUS
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void UpdateCloud(object sender, DoWorkEventArgs e)
        {
            // Any exception is logged as a warning and not rethrown, so a failed cloud update
            // never reaches the UI.
            try
            {
                // calling IUSIntegrator from UI for Per Company ROA
                IUSIntegratorClass iusInteg = e.Argument as IUSIntegratorClass;
                // Does nothing when the argument is not an integrator.
                if (null != iusInteg)
                {
                    // The OAuth2 header for the signed-in user must be set before the integrator's
                    // calls below.
                    WebHeaderCollection header = IUSHelper.GetOAuth2Header(new IUSOptions(QIMWrapper.GetSignedInUserName(), false, null));
                    iusInteg.setOAuth2Headers(header);
                    IRealm obj = null;
                    // When a realm is created and returned, its id is recorded for later setup.
                    if (iusInteg.CreateRealmOnCompanyDataChange(ref obj) && null != obj )
                    {
                        QBInformation.SetRealmToBeUsedForSetup(obj.realmId);
                        TraceMessage.Info("Update the realm To be used with realm id : " + obj.realmId);
                    }
                    // Runs whether or not a realm was created, so obj may still be null here.
                    iusInteg.UpdateCompanyToServerOnSync(ref obj);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Warning(ex.Message);
            }
        }
    }
}
