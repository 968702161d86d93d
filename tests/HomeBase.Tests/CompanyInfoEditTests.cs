/*
 * Tests for the company-information edit dialog: field validation that goes through the host,
 * auto-fill, and the OK path that sends the edited data as XML and later leads to a setup realm.
 * Each test starts with OpenDialog, which calls CompanyInfoEditViewModel.Cleanup and then loads
 * QuickBooks company data into the shared model singleton, so edits from an earlier test do not
 * carry over. The view model's indexer returns an error string or null for a property name. For
 * host-checked fields it raises CompanyInfoEditValidateDataChange and reads the answer back from
 * FieldValidationStatus. The last test also depends on the sign-in state and on a realm that only
 * appears after OK returns.
 */
using DataSyncUtils;
using HBUI.Commands;
using HBUI.Model;
using HBUI.ViewModel;
using LeftNavigationPane.MyApplications.Model;
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace HomeBase.Tests
{
    public class CompanyInfoEditTests
    {
        /// <summary>
        /// Cleanup runs before Instance is read, and the model is refilled from QBInformation, so
        /// every test begins from the same company data.
        /// </summary>
        private static CompanyInfoEditModel OpenDialog()
        {
            CompanyInfoEditViewModel.Cleanup();
            CompanyInfoEditModel model = CompanyInfoEditModel.Instance;
            model.SetCompanyInformation(QBInformation.GetCompanyInformation());
            return model;
        }

        [Fact]
        public void ValidationNeedsTheHostAndChecksEmailAddressLinesAndHostRules()
        {
            OpenDialog();
            CompanyInfoEditViewModel dialog = CompanyInfoEditViewModel.Instance;
            // With no handler subscribed, the indexer gives this fixed message rather than null,
            // so an unwired dialog cannot pass validation silently.
            Assert.Equal("Validation handler not set", dialog["EIN"]);

            int hostAnswer = 0;
            string askedField = null;
            // This handler stands in for the host: it records the field name it is asked about and
            // answers by setting FieldValidationStatus, where 0 passes (null) and 1 fails
            // ("Error").
            CompanyInfoEditModel.Instance.CompanyInfoEditValidateDataChange += (field, e) =>
            {
                askedField = (string)field;
                CompanyInfoEditModel.Instance.FieldValidationStatus = hostAnswer;
            };
            Assert.Null(dialog["EIN"]);
            // The name sent to the host is not the property name: EIN is asked as EINField and
            // LegalState as SelectedState.
            Assert.Equal("EINField", askedField);
            hostAnswer = 1;
            Assert.Equal("Error", dialog["LegalState"]);
            Assert.Equal("SelectedState", askedField);

            // hostAnswer is still 1 here, yet the .com and .info addresses pass, so email is
            // judged by the dialog's own rule: "office@example" has no suffix after the domain and
            // fails.
            dialog.CompanyEmail = "office@example";
            Assert.Equal("Error", dialog["CompanyEmail"]);
            dialog.CompanyEmail = "office@example.com";
            Assert.Null(dialog["CompanyEmail"]);
            dialog.CompanyEmail = "office@example.info";
            Assert.Null(dialog["CompanyEmail"]);

            // The address is split on CRLF and each line is limited to 41 characters: a second
            // line of 42 x's fails, and one of 41 passes.
            dialog.CompanyAddress = "1 Main Street\r\n" + new string('x', 42);
            Assert.Equal("Each address line should not exceed 41 characters", dialog["CompanyAddress"]);
            dialog.CompanyAddress = "1 Main Street\r\n" + new string('x', 41);
            Assert.Null(dialog["CompanyAddress"]);
        }

        [Fact]
        public void AutoFillAsksTheHostAndShowsWhatItFilled()
        {
            CompanyInfoEditModel model = OpenDialog();
            CompanyInfoEditViewModel dialog = CompanyInfoEditViewModel.Instance;
            CommandKind? asked = null;
            string refreshed = null;
            // The CommandExecuted handler plays the host. It receives CommandKind.AutoFill and
            // writes a phone number into the model, and the view model then raises PropertyChanged
            // with an empty name, meaning all properties, so PayrollPhone shows the new value.
            dialog.CommandExecuted += (sender, e) =>
            {
                asked = e.Command;
                model.CFInfoCompanyInformation.PayrollTaxInformation.PayrollPhone = "541-555-0100";
            };
            dialog.PropertyChanged += (sender, e) => refreshed = e.PropertyName;
            dialog.AutoFillCommand.Execute(null);
            Assert.Equal(CommandKind.AutoFill, asked);
            Assert.Equal(string.Empty, refreshed);
            Assert.Equal("541-555-0100", dialog.PayrollPhone);
        }

        [Fact]
        public void OkSendsTheEditsAndTheCloudUpdateCreatesTheRealmWhoseOwnerHomeBaseShows()
        {
            HomeBaseViewModel homeBase = HomeBaseViewModel.Instance;
            QIMWrapper.SignOut();
            // Taking the count first lets the assert pick out the event this call adds, whatever
            // earlier tests recorded; signed out, the owner name is empty and event 18 is tracked.
            int tracked = FEATURESBRIDGE.TrackedEvents.Count;
            homeBase.initializeOwnerInfo();
            Assert.Equal(string.Empty, homeBase.GetOwnerName());
            Assert.Equal(18UL, FEATURESBRIDGE.TrackedEvents[tracked]);

            QIMWrapper.CallSignIn();
            CompanyInfoEditModel model = OpenDialog();
            string sent = null;
            // The OK handler receives the edited company data as an XML string.
            model.CompanyInfoEditOKButtonPressed += (xml, e) => sent = (string)xml;
            CompanyInfoEditViewModel dialog = CompanyInfoEditViewModel.Instance;
            dialog.CompanyName = "Blue Ridge Tools";
            // A two-line address fills CompanyAddress1 and CompanyAddress2 and leaves 3 and 4
            // null. Reading it back joins the lines with Environment.NewLine, which the Replace
            // turns into CRLF before comparing.
            dialog.CompanyAddress = "1 Main Street\r\nSuite 2";
            dialog.EIN = "987654321";
            dialog.SSN = "123456789";
            // Display choices are stored as numbers: April gives FiscalBegin 4, and the Form 1120
            // corporation choice gives IncomeTaxFormUsed 3.
            dialog.FiscalYearStart = "April";
            dialog.SelectedIncomeTaxForm = "Form 1120 (Corporation)";
            CompanyInformation info = model.CFInfoCompanyInformation;
            Assert.Equal(new[] { "1 Main Street", "Suite 2", null, null }, new[] { info.ContactInformation.CompanyAddress1,
                info.ContactInformation.CompanyAddress2, info.ContactInformation.CompanyAddress3, info.ContactInformation.CompanyAddress4 });
            Assert.Equal("1 Main Street\r\nSuite 2", dialog.CompanyAddress.Replace(System.Environment.NewLine, "\r\n"));
            Assert.Equal(4, info.ReportInformation.FiscalBegin);
            Assert.Equal(3, info.ReportInformation.IncomeTaxFormUsed);

            // The sent XML reformats the nine digits: the EIN as 2-7 (98-7654321) and the SSN as
            // 3-2-4 (123-45-6789).
            dialog.OkCommand.Execute(null);
            Assert.Contains("<CompanyName>Blue Ridge Tools</CompanyName>", sent);
            Assert.Contains("<EIN>98-7654321</EIN>", sent);
            Assert.Contains("<SSN>123-45-6789</SSN>", sent);
            // The realm is set after OkCommand returns, so the test polls every 20 ms and gives up
            // after 5 seconds.
            Stopwatch clock = Stopwatch.StartNew();
            while (QBInformation.RealmToBeUsedForSetup == null && clock.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(20);
            }
            Assert.NotNull(QBInformation.RealmToBeUsedForSetup);

            // Once signed in with a realm, the owner name is the QIMWrapper user, and Customer is
            // the very object held in _qbUserInfo.OwnerInfoDetails.
            homeBase.initializeOwnerInfo();
            Assert.Equal(QIMWrapper.UserName, homeBase.GetOwnerName());
            Assert.Same(homeBase.Customer, homeBase._qbUserInfo.OwnerInfoDetails);
        }
    }
}
