/*
 * Builds the single view model of the HomeBase page on the first use of Instance. The constructor
 * reads product details and the company's XML from QuickBooks into MyCompanyInfo. It then wraps
 * the current sign-in state in a LoginState, which is also handed to StateCommandWrapper. The
 * state machine reports changes through OnLoginStateChanged, which forwards them to m_StateChange.
 * initializeOwnerInfo asks IUS for the realm owner with the signed-in user's bearer token and
 * stores the answer in Customer and _qbUserInfo, where GetOwnerName reads it.
 */
using DataSyncUtils;
using HBUI.Model;
using HBUI.Utils;
using IUSIntegrator;
using LeftNavigationPane.MyApplications.Model;
using LeftNavigationPane.MyApplications.ViewModel;
using ManagedCommon.Utils.CommandWrappers;
using ManagedCommon.Utils.Tracing;
using ROAHelper.Model;
using ROAHelper.Utils;
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace HBUI.ViewModel
{
    /// <summary>
    /// The HomeBase page's data: product and company information from QuickBooks, the sign-in
    /// state and the owner of the company's realm.
    /// </summary>
    public class HomeBaseViewModel : ILoginStateOwner
    {
        private static HomeBaseViewModel _viewModel;

        public QBUserInfo _qbUserInfo;
        /// <summary>
        /// Given the State object once, in the constructor; this class does not pass later
        /// assignments to State on to it.
        /// </summary>
        public StateCommandWrapper _stateCommandWrapper;
        /// <summary>
        /// Called on every reported state change; null means nobody is told.
        /// </summary>
        public Action m_StateChange;

        private HomeBaseViewModel()
        {
            _qbUserInfo = new QBUserInfo();
            _qbUserInfo.MyCompanyInfo = LoadMyCompanyInfo();
            State = LoginStateFactory.GetInstance(this, LoginStateFactory.GetStateManager().GetCurrentState());
            _stateCommandWrapper = new StateCommandWrapper();
            _stateCommandWrapper._stateVal = State;
        }

        public static HomeBaseViewModel Instance
        {
            get
            {
                // The first call does the constructor's QuickBooks reads; later calls return the
                // same object.
                if (_viewModel == null)
                {
                    _viewModel = new HomeBaseViewModel();
                }
                return _viewModel;
            }
        }

        public LoginState State { get; set; }

        public bool SignoutInProgress { get; set; }

        public Customer Customer { get; set; }

        public void OnLoginStateChanged()
        {
            if (m_StateChange != null)
            {
                m_StateChange();
            }
        }

        /// <summary>
        /// Asks Intuit's cloud for the owner of the company's realm.
        /// </summary>
        public void initializeOwnerInfo()
        {
            try
            {
                IUSIntegratorClass iusInteg = IUSIntegratorClass.CreateIUSIntegrator(false);
                // GetOAuth2Header ignores its options and adds a bearer header only when the
                // signed-in user has a token. With nobody signed in, the request carries no
                // Authorization header.
                iusInteg.setOAuth2Headers(IUSHelper.GetOAuth2Header(new IUSOptions(QIMWrapper.GetSignedInUserName(), false)));
                Customer = iusInteg.GetRealmOwner();
                // Stored even when null, so a lookup that finds no owner clears an earlier one. An
                // exception, by contrast, leaves Customer as it was.
                _qbUserInfo.OwnerInfoDetails = Customer;
                if (Customer == null)
                {
                    TraceMessage.Warning("No owner found for the company's realm");
                    ProxyToQB.TrackQBHomeBaseEvents(HomeBaseTrackingCode.QB_HB_ViewOwnerFailure);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Error in getting the owner info : " + ex.Message);
            }
        }

        public string GetOwnerName()
        {
            // Empty until initializeOwnerInfo has found an owner.
            return Customer != null ? Customer.Name : string.Empty;
        }

        private static MyCompanyInfo LoadMyCompanyInfo()
        {
            // Read outside the try, so an exception here leaves the constructor and escapes the
            // Instance getter.
            MyCompanyInfo info = new MyCompanyInfo
            {
                QBVersion = QBInformation.ProductVersion,
                LicenseNumber = QBInformation.GetLicenseKey(),
                ProductNumber = QBInformation.ProductNumber,
                EntitledTo = QBInformation.EntitledTo,
                QBRegistration = new ProxyToQB().IsProductActivated() ? "ACTIVATED" : "NOT ACTIVATED"
            };

            try
            {
                CompanyInformation company;
                using (StringReader reader = new StringReader(QBInformation.GetCompanyInformation()))
                {
                    company = (CompanyInformation)new XmlSerializer(typeof(CompanyInformation)).Deserialize(reader);
                }

                ContactInformationData contact = company.ContactInformation;
                LegalInformationData legal = company.LegalInformation;
                // Read before any field is set. A missing ReportInformation therefore leaves every
                // company field null, while a section missing further down keeps the fields
                // already assigned.
                int taxForm = company.ReportInformation.IncomeTaxFormUsed;
                info.CompanyName = contact.CompanyName;
                info.CompanyAddress = Lines(contact.CompanyAddress1, contact.CompanyAddress2, contact.CompanyAddress3, contact.CompanyAddress4);
                info.Phone = contact.CompanyPhone;
                info.Fax = contact.CompanyFax;
                info.Email = contact.Email;
                info.Website = contact.CompanyWebsite;
                info.LegalName = legal.LegalName;
                // City, state and zip form one line. Salem, OR with no zip gives "Salem, OR ",
                // which the trim turns into "Salem, OR". All three empty give ",  ", which trims
                // to empty and is then dropped by Lines.
                info.LegalAddress = Lines(legal.LegalAddress1, legal.LegalAddress2,
                    (legal.LegalCity + ", " + legal.LegalState + " " + legal.LegalZip).Trim(' ', ','), legal.LegalCountry);
                info.EIN = company.CompanyIdentification.EIN;
                info.SSN = company.CompanyIdentification.SSN;
                // A stored 2 shows TaxForms[2]; negative or too-large values show empty.
                info.IncomeTaxForm = taxForm >= 0 && taxForm < CompanyInfoEditViewModel.TaxForms.Length ? CompanyInfoEditViewModel.TaxForms[taxForm] : string.Empty;
                info.PayrollContact = company.PayrollTaxInformation.PayrollContact;
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Error in reading the company information : " + ex.Message);
            }
            return info;
        }

        private static string Lines(params string[] lines)
        {
            // Drops null and empty parts, so ("120 Main St", "", "Salem, OR") gives two lines.
            return string.Join(Environment.NewLine, lines.Where(line => !string.IsNullOrEmpty(line)));
        }
    }
}
