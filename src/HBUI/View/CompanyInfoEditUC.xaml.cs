/*
 * Runs the company information edit form: on load it binds to the shared CompanyInfoEditViewModel
 * instance and focuses the name box, and on unload it detaches its handlers, calls the view
 * model's Cleanup and clears the DataContext. A list box picks which of five sections is shown by
 * toggling a tab and border pair for each. The address box handlers cap the address at four lines,
 * both when Enter is pressed and when text is pasted through Ctrl+V or the paste command. A flag
 * set by the address box's key-down stops the Enter key-up handled at control level from running
 * the OK button's command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using HBUI.ViewModel;

namespace HBUI.View
{
    /// <summary>
    /// Interaction logic for CompanyInfoEditUC.xaml
    /// </summary>
    public partial class CompanyInfoEditUC : UserControl
    {
        /// <summary>
        /// Line break counted and searched for in clipboard text; a carriage return before it is
        /// handled separately by TrimEnd in ModifyText.
        /// </summary>
        private const char NEWLINE = '\n';
        /// <summary>
        /// The same limit governs Enter handling in TextBox_PreviewKeyDown and the paste cut-off in
        /// ModifyText.
        /// </summary>
        private const int MAX_LINE_ADDRESS = 4; /*----- Need this as global, for keydown action -----*/
        /// <summary>
        /// Set by every key-down in the address box and reset by every control-level key-up, so it
        /// only covers the key press that is in progress.
        /// </summary>
        private bool keyFromCompanyAddressTextBox = false;
        public CompanyInfoEditUC()
        {
            InitializeComponent();
            // Both handlers are detached again inside the Unloaded handler, so after an unload a
            // later Loaded event on this instance does not rebind the view model.
            Unloaded += CompanyInfoEditUC_Unloaded;
            Loaded += CompanyInfoEditUC_Loaded;
        }

        void CompanyInfoEditUC_Loaded(object sender, RoutedEventArgs e)
        {
            DataContext = CompanyInfoEditViewModel.Instance;
            txtCompanyName.Focus();
        }

        void CompanyInfoEditUC_Unloaded(object sender, RoutedEventArgs e)
        {
            Loaded -= CompanyInfoEditUC_Loaded;
            Unloaded -= CompanyInfoEditUC_Unloaded;

            // Cleanup is called on the view model type before DataContext is cleared.
            CompanyInfoEditViewModel.Cleanup();
            DataContext = null;
        }

        /// <summary>
        /// Index 0 to 4 selects Contact, Legal, Company Identification, Report or Payroll Tax; each
        /// case shows that section's tab and border and collapses the other eight, while any other
        /// index, such as -1 when nothing is selected, leaves visibility unchanged.
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch ((sender as ListBox).SelectedIndex)
            {
                //Based on the option chosen, Hide or Unhide the sections
                case 0:
                    {
                        ContactInformationTab.Visibility = Visibility.Visible;
                        LegalInformationTab.Visibility = Visibility.Collapsed;
                        CompanyIdentificationTab.Visibility = Visibility.Collapsed;
                        ReportInformationTab.Visibility = Visibility.Collapsed;
                        PayrollTaxInformationTab.Visibility = Visibility.Collapsed;
                        ContactInformationBorder.Visibility = Visibility.Visible;
                        LegalInformationBorder.Visibility = Visibility.Collapsed;
                        CompanyIdentificationBorder.Visibility = Visibility.Collapsed;
                        ReportInformationBorder.Visibility = Visibility.Collapsed;
                        PayrollTaxInformationBorder.Visibility = Visibility.Collapsed;
                        break;
                    }
                case 1:
                    {
                        ContactInformationTab.Visibility = Visibility.Collapsed;
                        LegalInformationTab.Visibility = Visibility.Visible;
                        CompanyIdentificationTab.Visibility = Visibility.Collapsed;
                        ReportInformationTab.Visibility = Visibility.Collapsed;
                        PayrollTaxInformationTab.Visibility = Visibility.Collapsed;
                        ContactInformationBorder.Visibility = Visibility.Collapsed;
                        LegalInformationBorder.Visibility = Visibility.Visible;
                        CompanyIdentificationBorder.Visibility = Visibility.Collapsed;
                        ReportInformationBorder.Visibility = Visibility.Collapsed;
                        PayrollTaxInformationBorder.Visibility = Visibility.Collapsed;

                        break;
                    }
                case 2:
                    {
                        ContactInformationTab.Visibility = Visibility.Collapsed;
                        LegalInformationTab.Visibility = Visibility.Collapsed;
                        CompanyIdentificationTab.Visibility = Visibility.Visible;
                        ReportInformationTab.Visibility = Visibility.Collapsed;
                        PayrollTaxInformationTab.Visibility = Visibility.Collapsed;
                        ContactInformationBorder.Visibility = Visibility.Collapsed;
                        LegalInformationBorder.Visibility = Visibility.Collapsed;
                        CompanyIdentificationBorder.Visibility = Visibility.Visible;
                        ReportInformationBorder.Visibility = Visibility.Collapsed;
                        PayrollTaxInformationBorder.Visibility = Visibility.Collapsed;
                        break;
                    }
                case 3:
                    {
                        ContactInformationTab.Visibility = Visibility.Collapsed;
                        LegalInformationTab.Visibility = Visibility.Collapsed;
                        CompanyIdentificationTab.Visibility = Visibility.Collapsed;
                        ReportInformationTab.Visibility = Visibility.Visible;
                        PayrollTaxInformationTab.Visibility = Visibility.Collapsed;
                        ContactInformationBorder.Visibility = Visibility.Collapsed;
                        LegalInformationBorder.Visibility = Visibility.Collapsed;
                        CompanyIdentificationBorder.Visibility = Visibility.Collapsed;
                        ReportInformationBorder.Visibility = Visibility.Visible;
                        PayrollTaxInformationBorder.Visibility = Visibility.Collapsed;
                        break;
                    }
                case 4:
                    {
                        ContactInformationTab.Visibility = Visibility.Collapsed;
                        LegalInformationTab.Visibility = Visibility.Collapsed;
                        CompanyIdentificationTab.Visibility = Visibility.Collapsed;
                        ReportInformationTab.Visibility = Visibility.Collapsed;
                        PayrollTaxInformationTab.Visibility = Visibility.Visible;
                        ContactInformationBorder.Visibility = Visibility.Collapsed;
                        LegalInformationBorder.Visibility = Visibility.Collapsed;
                        CompanyIdentificationBorder.Visibility = Visibility.Collapsed;
                        ReportInformationBorder.Visibility = Visibility.Collapsed;
                        PayrollTaxInformationBorder.Visibility = Visibility.Visible;
                        break;
                    }
            }
        }

      
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            if (txtBox != null && txtBox.LineCount == MAX_LINE_ADDRESS && e.Key == Key.Return)
            {
                int iLine = txtBox.GetLineIndexFromCharacterIndex(txtBox.SelectionStart);
                if (iLine + 1 != txtBox.LineCount) //if not last line
                {
                    int iCaret = txtBox.GetCharacterIndexFromLineIndex(iLine + 1);
                    txtBox.Select(iCaret, 0);
                }
                e.Handled = true;
            }
            // Set for every key in this box, not just Enter, so UserControl_KeyUp skips the OK
            // command for the matching key-up.
            keyFromCompanyAddressTextBox = true;
        }

        private void TextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Ctrl+V is detected on key release while Control is still held; any clipboard or
                // substring error is logged instead of propagating.
                if (e.Key == Key.V && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    ModifyText(sender);
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("HomeBase Error : " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the zero-based position of the occurenceIdx-th match, counting from 1, or -1
        /// when there are fewer matches; e.g. "a\nb\nc" with '\n' and 2 gives 3, and an index of 0
        /// or less never matches, so it gives -1.
        /// </summary>
        int GetNthIndex(string text, char ch, int occurenceIdx)
        {
            int instance = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == ch)
                {
                    instance++;
                    if (instance == occurenceIdx)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// Counts only '\n' characters, so "A\r\nB" gives 1 and an empty string gives 0, one less
        /// than the number of visible lines when the text does not end in a newline.
        /// </summary>
        int GetLineCount(string text)
        {
            int count = 0;

            foreach (char c in text)
            {
                if (c == NEWLINE)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Compares clipboard line breaks plus the box's LineCount to the limit; within it a normal
        /// Paste happens at the caret, otherwise only the first (4 - LineCount + 1) clipboard lines
        /// are appended at the end of the box. E.g. a 2-line box and "A\nB\nC\nD" give 3 + 2 = 5
        /// &gt; 4, so 3 lines are kept, the cut falls at the third newline, and "A\nB\nC" is
        /// appended, ending at four lines.
        /// </summary>
        private void ModifyText(object sender)
        {
            TextBox txt = sender as TextBox;
            if (txt != null)
            {
                string ClipboardText = Clipboard.GetText(TextDataFormat.Text);
                int pLinecount = GetLineCount(ClipboardText);
                int currTextLinecount = txt.LineCount;
                if (pLinecount + currTextLinecount > MAX_LINE_ADDRESS)
                {
                    int validPLinecount = MAX_LINE_ADDRESS - currTextLinecount + 1;
                    // A box with five or more lines gives zero or less here and nothing is pasted;
                    // otherwise the clipboard always has at least this many newlines, so
                    // GetNthIndex finds one.
                    if (validPLinecount > 0)
                    {
                        string addrstringTocopy = ClipboardText.Substring(0, GetNthIndex(ClipboardText, NEWLINE, validPLinecount)).TrimEnd('\r');
                        txt.AppendText(addrstringTocopy);
                    }
                }
                else
                {
                    txt.Paste();
                }
            }
        }

        /// <summary>
        /// Pushes SelectedItem to the bound source at once when an item is added; a change that
        /// only removes items leaves the source untouched.
        /// </summary>
        private void StateCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                SelectedStateCombo.GetBindingExpression(ComboBox.SelectedItemProperty).UpdateSource();
            }
        }
        private void CountryCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                SelectedCountryCombo.GetBindingExpression(ComboBox.SelectedItemProperty).UpdateSource();
            }
        }

        /// <summary>
        /// Opens the link's URI through the shell; a failure is only logged.
        /// </summary>
        private void Link_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(e.Uri.ToString());
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("HomeBase : Launching of browser failed : " + ex.Message);
            }
        }

        /// <summary>
        /// Same immediate source update as the state and country combos.
        /// </summary>
        private void RIIT_ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                RIIT_ComboBox.GetBindingExpression(ComboBox.SelectedItemProperty).UpdateSource();
            }
        }

        /// <summary>
        /// Sends the paste command through the same line-limiting logic as Ctrl+V, marking it
        /// handled on success.
        /// </summary>
        private void PasteCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ModifyText(sender);
                e.Handled = true;
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("HomeBase Error : " + ex.Message);
            }
        }

        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter released anywhere in the control runs the OK button's command unless the key
            // press began in the address box.
            if (e.Key == Key.Enter && !keyFromCompanyAddressTextBox)
            {
                btnOk.Command.Execute(null);
                e.Handled = true;
            }
            keyFromCompanyAddressTextBox = false;
        }
    }
}
