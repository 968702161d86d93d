/*
 * Adapts the shared CompanyInfoEditModel's CompanyInformation to the dialog's bindings. Most
 * properties pass straight through to its contact, legal, identification, report and payroll
 * parts, while address lines, month numbers and the tax-form index are translated between display
 * strings and stored values. One lazily created instance is shared until Cleanup drops it together
 * with the model. EIN and SSN are reformatted through ProxyToQB on write, IDataErrorInfo lookups
 * go to the model's messages through a name map, and AutoFill hands its work to the host through
 * CommandExecuted before asking every binding to reread.
 */
using HBUI.Commands;
using HBUI.Model;
using HBUI.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;

namespace HBUI.ViewModel
{
    /// <summary>
    /// The company-information dialog's fields, read from and written to CompanyInfoEditModel.
    /// </summary>
    public class CompanyInfoEditViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// The stored IncomeTaxFormUsed is a position in this array, so reordering or inserting
        /// entries changes what saved numbers mean.
        /// </summary>
        public static readonly string[] TaxForms =
        {
            "<Other/None>", "Form 1040 (Sole Proprietor)", "Form 1065 (Partnership)", "Form 1120 (Corporation)",
            "Form 1120S (S Corporation)", "Form 990 (Exempt Organization)"
        };
        private static readonly string[] COUNTRIES = { "US", "Canada", "UK" };
        private static readonly string[] STATES = ("AL AK AZ AR CA CO CT DE DC FL GA HI ID IL IN IA KS KY LA ME MD MA MI MN MS MO MT NE NV NH " +
            "NJ NM NY NC ND OH OK OR PA RI SC SD TN TX UT VT VA WA WV WI WY").Split(' ');
        /// <summary>
        /// The invariant MonthNames array has thirteen entries, the last one empty, so Take(12)
        /// keeps January to December; a position plus one is the stored month number.
        /// </summary>
        private static readonly string[] MONTHS = CultureInfo.InvariantCulture.DateTimeFormat.MonthNames.Take(12).ToArray();
        // the model's names of the fields that it validates
        private static readonly Dictionary<string, string> MODEL_FIELDS = new Dictionary<string, string>
        {
            { "EIN", "EINField" }, { "SSN", "SSNField" }, { "LegalName", "LegalNameField" }, { "LegalAddress", "LegalAddress1Field" },
            { "LegalCity", "LegalCityField" }, { "CompanyEmail", "CompanyEmailField" }, { "LegalState", "SelectedState" },
            { "LegalCountry", "SelectedLegalCountry" }, { "CompanyAddress", "CompanyAddressField" }, { "SelectedIncomeTaxForm", "SelectedTaxForm" }
        };
        /// <summary>
        /// Matches the four CompanyAddress fields; the setter still hard-codes four lines.
        /// </summary>
        private const int MAX_ADDRESS_LINES = 4;
        private static CompanyInfoEditViewModel _viewModel;
        private readonly ProxyToQB m_ProxyQB = new ProxyToQB();

        private CompanyInfoEditViewModel()
        {
            // Every setter writes straight into the model, so by the time OK runs the model
            // already holds everything typed.
            OkCommand = new RelayCommand(() => CompanyInfoEditModel.Instance.UpdateCompanyInfo());
            AutoFillCommand = new RelayCommand(AutoFill);
        }

        /// <summary>
        /// Returns the same object until Cleanup clears it; the next call then builds a new one
        /// with fresh commands and no CommandExecuted subscribers.
        /// </summary>
        public static CompanyInfoEditViewModel Instance
        {
            get
            {
                if (_viewModel == null)
                {
                    _viewModel = new CompanyInfoEditViewModel();
                }
                return _viewModel;
            }
        }

        /// <summary>
        /// Drops both singletons so the next dialog starts from a new view model and model.
        /// </summary>
        public static void Cleanup()
        {
            _viewModel = null;
            CompanyInfoEditModel.Cleanup();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised for the host to carry out a command, such as AutoFill.
        /// </summary>
        public event EventHandler<ExecutedCommandEventArgs> CommandExecuted;

        public ICommand OkCommand { get; private set; }
        public ICommand AutoFillCommand { get; private set; }
        public string PrivacyUrl { get { return "https://security.example/privacy"; } }
        public string[] Countries { get { return COUNTRIES; } }
        public string[] States { get { return STATES; } }
        public string[] Months { get { return MONTHS; } }
        public string[] IncomeTaxForms { get { return TaxForms; } }

        /// <summary>
        /// Read from the model on each access rather than cached, so the properties act on whatever
        /// object the model holds at that moment.
        /// </summary>
        private CompanyInformation Info
        {
            get { return CompanyInfoEditModel.Instance.CFInfoCompanyInformation; }
        }

        public string CompanyName
        {
            get { return Info.ContactInformation.CompanyName; }
            set { Info.ContactInformation.CompanyName = value; }
        }

        /// <summary>
        /// The address box: CompanyAddress1 to CompanyAddress4, one line each.
        /// </summary>
        public string CompanyAddress
        {
            get
            {
                ContactInformationData contact = Info.ContactInformation;
                string[] lines = { contact.CompanyAddress1, contact.CompanyAddress2, contact.CompanyAddress3, contact.CompanyAddress4 };
                int count = MAX_ADDRESS_LINES;
                // Only trailing null lines are dropped: stored "a", "b", null, null gives "a", a
                // newline, then "b"; a null between filled lines joins as an empty line.
                while (count > 0 && lines[count - 1] == null)
                {
                    count--;
                }
                return string.Join(Environment.NewLine, lines, 0, count);
            }
            set
            {
                // Carriage returns are removed before splitting, so CRLF and LF input split alike;
                // Split always yields at least one element, so null or empty input stores an empty
                // first line.
                string[] lines = (value ?? string.Empty).Replace("\r", string.Empty).Split('\n');
                ContactInformationData contact = Info.ContactInformation;
                contact.CompanyAddress1 = lines[0];
                // Missing lines become null so the getter trims them; lines after the fourth are
                // not stored.
                contact.CompanyAddress2 = lines.Length > 1 ? lines[1] : null;
                contact.CompanyAddress3 = lines.Length > 2 ? lines[2] : null;
                contact.CompanyAddress4 = lines.Length > 3 ? lines[3] : null;
            }
        }

        public string CompanyCountry
        {
            get { return Info.ContactInformation.CompanyCountry; }
            set { Info.ContactInformation.CompanyCountry = value; }
        }

        public string CompanyPhone
        {
            get { return Info.ContactInformation.CompanyPhone; }
            set { Info.ContactInformation.CompanyPhone = value; }
        }

        public string CompanyFax
        {
            get { return Info.ContactInformation.CompanyFax; }
            set { Info.ContactInformation.CompanyFax = value; }
        }

        public string CompanyEmail
        {
            get { return Info.ContactInformation.Email; }
            set { Info.ContactInformation.Email = value; }
        }

        public string CompanyWebsite
        {
            get { return Info.ContactInformation.CompanyWebsite; }
            set { Info.ContactInformation.CompanyWebsite = value; }
        }

        public string LegalName
        {
            get { return Info.LegalInformation.LegalName; }
            set { Info.LegalInformation.LegalName = value; }
        }

        public string LegalAddress
        {
            get { return Info.LegalInformation.LegalAddress1; }
            set { Info.LegalInformation.LegalAddress1 = value; }
        }

        public string LegalCity
        {
            get { return Info.LegalInformation.LegalCity; }
            set { Info.LegalInformation.LegalCity = value; }
        }

        public string LegalState
        {
            get { return Info.LegalInformation.LegalState; }
            set { Info.LegalInformation.LegalState = value; }
        }

        public string LegalCountry
        {
            get { return Info.LegalInformation.LegalCountry; }
            set { Info.LegalInformation.LegalCountry = value; }
        }

        public string EIN
        {
            get { return Info.CompanyIdentification.EIN; }
            // Unlike the pass-through setters, this raises PropertyChanged so the box shows the
            // reformatted text instead of what was typed.
            set
            {
                Info.CompanyIdentification.EIN = Format("EINField", value);
                OnPropertyChanged("EIN");
            }
        }

        public string SSN
        {
            get { return Info.CompanyIdentification.SSN; }
            set
            {
                Info.CompanyIdentification.SSN = Format("SSNField", value);
                OnPropertyChanged("SSN");
            }
        }

        // months are stored from 1, January
        public string FiscalYearStart
        {
            // FiscalBegin 3 reads index 2, March; a stored 0 or anything above 12 gives null.
            get { return ItemAt(MONTHS, Info.ReportInformation.FiscalBegin - 1); }
            // A name not in MONTHS makes IndexOf return -1, which is stored as 0 and reads back as
            // null.
            set { Info.ReportInformation.FiscalBegin = Array.IndexOf(MONTHS, value) + 1; }
        }

        public string TaxYearStart
        {
            get { return ItemAt(MONTHS, Info.ReportInformation.TaxBegin - 1); }
            set { Info.ReportInformation.TaxBegin = Array.IndexOf(MONTHS, value) + 1; }
        }

        public string SelectedIncomeTaxForm
        {
            // IncomeTaxFormUsed counts from 0, so 0 shows the first form; an unknown name stores
            // -1 and reads back as null.
            get { return ItemAt(TaxForms, Info.ReportInformation.IncomeTaxFormUsed); }
            set { Info.ReportInformation.IncomeTaxFormUsed = Array.IndexOf(TaxForms, value); }
        }

        public string PayrollContact
        {
            get { return Info.PayrollTaxInformation.PayrollContact; }
            set { Info.PayrollTaxInformation.PayrollContact = value; }
        }

        public string PayrollTitle
        {
            get { return Info.PayrollTaxInformation.PayrollTitle; }
            set { Info.PayrollTaxInformation.PayrollTitle = value; }
        }

        public string PayrollPhone
        {
            get { return Info.PayrollTaxInformation.PayrollPhone; }
            set { Info.PayrollTaxInformation.PayrollPhone = value; }
        }

        /// <summary>
        /// No object-level error is reported; only the indexer gives per-property messages.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        public string this[string propertyName]
        {
            get
            {
                string field;
                // For example "LegalAddress" asks the model about "LegalAddress1Field"; names
                // missing from MODEL_FIELDS, such as CompanyName, report no error.
                return MODEL_FIELDS.TryGetValue(propertyName, out field) ? CompanyInfoEditModel.Instance[field] : null;
            }
        }

        private static string ItemAt(string[] items, int index)
        {
            // Lets the month and tax-form getters show out-of-range stored numbers as null instead
            // of throwing.
            return index >= 0 && index < items.Length ? items[index] : null;
        }

        private string Format(string fieldName, string value)
        {
            // formatted starts as the raw value and goes by ref, so whatever the proxy leaves in
            // it is what the setter stores.
            string formatted = value;
            m_ProxyQB.FormatSSNorEIN(fieldName, value, ref formatted);
            return formatted;
        }

        // The host fills the payroll fields in the model; show what it filled.
        private void AutoFill()
        {
            EventHandler<ExecutedCommandEventArgs> handler = CommandExecuted;
            if (handler != null)
            {
                // Handlers run synchronously, so the model is already updated when the refresh
                // follows; with no subscriber, neither the command nor the refresh happens.
                handler(this, new ExecutedCommandEventArgs(CommandKind.AutoFill));
                // An empty property name tells WPF bindings that every property changed.
                OnPropertyChanged(string.Empty);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
