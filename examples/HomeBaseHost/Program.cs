/*
 * Runs a WPF window holding the HomeBase page and, when the page's bridge sends the
 * company-information command, opens a modal dialog over the shared company-info model and view
 * model. The dialog's handlers load the stored information into the model, save the model's XML on
 * OK, and copy the saved company phone into the payroll phone on AutoFill.
 */
using DataSyncUtils;
using HBUI.Commands;
using HBUI.Model;
using HBUI.View;
using HBUI.ViewModel;
using System;
using System.IO;
using System.Windows;
using System.Xml.Serialization;

namespace HomeBaseHost
{
    /// <summary>
    /// QuickBooks' part, and no more: loads the HomeBase page in a window and opens the
    /// company-information dialog when the page asks QuickBooks for it.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// WPF requires its UI thread to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application app = new Application();
            HomeBaseView view = new HomeBaseView();
            Window window = new Window { Title = "My Company", Content = view, Width = 1000, Height = 720 };
            window.Closed += (sender, e) => view.Cleanup();
            FEATURESBRIDGE.CommandReceived += cmd =>
            {
                if (cmd == "qbw:company_info")
                {
                    // BeginInvoke queues the dialog on the UI thread, whatever thread raised the
                    // event, and returns at once rather than waiting for the modal dialog to
                    // close.
                    app.Dispatcher.BeginInvoke(new Action(() => ShowCompanyInfo(window)));
                }
            };
            app.Run(window);
        }

        private static void ShowCompanyInfo(Window owner)
        {
            CompanyInfoEditModel model = CompanyInfoEditModel.Instance;
            model.SetCompanyInformation(QBInformation.GetCompanyInformation());
            Window dialog = new Window { Title = "Company Information", Owner = owner, Width = 720, Height = 520, Content = new CompanyInfoEditUC() };

            // QuickBooks' own field rules are not rebuilt here: every field is accepted.
            model.CompanyInfoEditValidateDataChange += (field, e) => model.FieldValidationStatus = 0;
            model.CompanyInfoEditOKButtonPressed += (xml, e) =>
            {
                // The event's sender carries the model's XML as a string; if saving throws, Close
                // is never reached and the dialog stays open.
                QBInformation.SaveCompanyInformation((string)xml);
                dialog.Close();
            };
            CompanyInfoEditViewModel.Instance.CommandExecuted += (sender, e) =>
            {
                if (e.Command == CommandKind.AutoFill)
                {
                    // Reads the saved information, not the dialog's edits, so a company phone
                    // typed but not yet saved is not the one copied; the view model refreshes its
                    // bindings after this handler returns.
                    using (StringReader reader = new StringReader(QBInformation.GetCompanyInformation()))
                    {
                        CompanyInformation saved = (CompanyInformation)new XmlSerializer(typeof(CompanyInformation)).Deserialize(reader);
                        model.CFInfoCompanyInformation.PayrollTaxInformation.PayrollPhone = saved.ContactInformation.CompanyPhone;
                    }
                }
            };
            dialog.ShowDialog();
        }
    }
}
