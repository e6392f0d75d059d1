/*
 * Code-behind for an SMTP email settings panel that connects its controls to an AutomatedEmailVM
 * taken from DataContext. On Loaded it subscribes to the view model's password notifications and
 * sends validation errors from seven text boxes to view model handlers; Unloaded detaches the same
 * handlers. The bLoaded flag limits password handling to the span between those two events. The
 * password box is synced both ways: view model changes are pushed into it, and user edits are
 * validated before being written back, while the test and save buttons await view model calls and
 * report the outcome in a modal dialog.
 */
using IXVEVO.SCCM.Asset;
using IXVEVO.SCCM.Asset.Validator;
using IXVEVO.SCCM.DeviceGroup.ValidationRules;
using IXVEVO.SCCM.Setting.ViewModel;
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXVEVO.SCCM.Setting.View.Content
{
    /// <summary>
    /// Interaction logic for AutomatedEmail.xaml
    /// </summary>
    public partial class AutomatedEmail : UserControl
    {
        /// <summary>
        /// True only between Loaded and Unloaded, so both password handlers ignore changes that
        /// arrive before the view model is wired up or after teardown.
        /// </summary>
        private bool bLoaded = false;

        public AutomatedEmail()
        {
            InitializeComponent();
            // Wiring waits for Loaded because every subscription needs DataContext to be an
            // AutomatedEmailVM at that moment.
            Loaded += AutomatedEmailSetting_Loaded;
            Unloaded += AutomatedEmailSetting_Unloaded;
        }

        private void AutomatedEmailSetting_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as AutomatedEmailVM;
            // With no matching view model nothing is attached and bLoaded stays false, so the
            // password handlers stay inert.
            if (vm == null)
                return;

            vm.PasswordChanged += PasswordChange_Notified;

            Validation.AddErrorHandler(TextBox_Server, vm.OnValidationError);
            Validation.AddErrorHandler(TextBox_Port, vm.OnValidationError);
            // Username and domain go to OnValidationErrorWithEnableDisable, while the other five
            // fields go to OnValidationError.
            Validation.AddErrorHandler(TextBox_Username, vm.OnValidationErrorWithEnableDisable);
            Validation.AddErrorHandler(Textbox_Domain, vm.OnValidationErrorWithEnableDisable);
            Validation.AddErrorHandler(TextBox_Subject, vm.OnValidationError);
            Validation.AddErrorHandler(TextBox_Recipients, vm.OnValidationError);
            Validation.AddErrorHandler(TextBox_FromAddress, vm.OnValidationError);
            bLoaded = true;
        }

        private void AutomatedEmailSetting_Unloaded(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as AutomatedEmailVM;
            if (vm == null)
                return;

            // Each removal mirrors an addition in Loaded, so unloading and reloading the control
            // does not attach the handlers twice.
            vm.PasswordChanged -= PasswordChange_Notified;
            Validation.RemoveErrorHandler(TextBox_Server, vm.OnValidationError);
            Validation.RemoveErrorHandler(TextBox_Port, vm.OnValidationError);
            Validation.RemoveErrorHandler(TextBox_Username, vm.OnValidationErrorWithEnableDisable);
            Validation.RemoveErrorHandler(Textbox_Domain, vm.OnValidationErrorWithEnableDisable);
            Validation.RemoveErrorHandler(TextBox_Subject, vm.OnValidationError);
            Validation.RemoveErrorHandler(TextBox_Recipients, vm.OnValidationError);
            Validation.RemoveErrorHandler(TextBox_FromAddress, vm.OnValidationError);
            bLoaded = false;
        }

        private void PasswordChange_Notified(object sender, PropertyChangedEventArgs e)
        {
            if (!bLoaded)
                return;

            // Other property names from the view model's notification are ignored.
            if (e.PropertyName == "Password")
            {
                var vm = DataContext as AutomatedEmailVM;
                if (vm == null)
                    return;

                // The Tag holds a prompt string while the box is empty and an empty string
                // otherwise.
                UserPassword.Password = vm.Password;
                if (!string.IsNullOrEmpty(UserPassword.Password))
                {
                    UserPassword.Tag = "";
                }
                else
                {
                    UserPassword.Tag = "Enter Password";
                }
            }
        }

        private void UserPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (!bLoaded)
                return;

            var vm = DataContext as AutomatedEmailVM;
            if (vm == null)
                return;

            if (!string.IsNullOrEmpty(UserPassword.Password))
            {
                UserPassword.Tag = "";
            }
            else
            {
                UserPassword.Tag = "Enter Password";
            }

            //Validate Password
            var ret_validate_password = PasswordValidationRule.EmptyAllowValidate(UserPassword.Password);
            // Validity is always copied to the view model, but vm.Password is only overwritten
            // when valid. An invalid entry leaves the previous password in the view model and puts
            // the error text in the tooltip of img_PasswordInvalid.
            vm.IsPasswordValidate = ret_validate_password.IsValid;
            if (ret_validate_password.IsValid)
            {
                vm.Password = UserPassword.Password;
            }
            else
            {
                img_PasswordInvalid.ToolTip = ret_validate_password.ErrorContent;
            }
        }

        private async void ui_SendTestEmailButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as AutomatedEmailVM;
            if (vm == null)
                return;

            var IsSuccessSendEmail = await vm.VerifySMTPSetting();
            // The await can outlast the hosting window, so this check stops a dialog from being
            // shown after it has closed.
            if (vm.IsClosedParentWindow)
                return;

            if (IsSuccessSendEmail)
            {
                CommonDialog ask = new CommonDialog(CommonDialog.CommonDialogType.OK, "SMTP Test", "SMTP test has been completed.");
                ask.Owner = Window.GetWindow(this);
                ask.ShowDialog();
            }
            else
            {
                // On failure the message shown comes from the view model's GetLastError.
                CommonDialog ask = new CommonDialog(CommonDialog.CommonDialogType.Error, "Error", vm.GetLastError());
                ask.Owner = Window.GetWindow(this);
                ask.ShowDialog();
            }
        }

        private async void ui_SaveButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as AutomatedEmailVM;
            if (vm == null)
                return;

            var IsSuccessful = await vm.UpdateSMTPSetting();
            // Same closed-window guard as the test button, applied after the save completes.
            if (vm.IsClosedParentWindow)
                return;
            if (IsSuccessful)
            {
                CommonDialog ask = new CommonDialog(CommonDialog.CommonDialogType.OK, "Save", "Settings have been saved successfully.");
                ask.Owner = Window.GetWindow(this);
                ask.ShowDialog();
            }
            else
            {
                CommonDialog ask = new CommonDialog(CommonDialog.CommonDialogType.Error, "Error", vm.GetLastError());
                ask.Owner = Window.GetWindow(this);
                ask.ShowDialog();
            }
        }

        #region TextBox - PORT
        private void TextBox_Port_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The candidate text is the current text with the typed characters inserted at the
            // caret, so typing "a" at the end of "25" tests "25a". The input is rejected when that
            // candidate matches NumberOnlyAllow.
            Regex regex = new Regex(InputLimitation.NumberOnlyAllow);
            e.Handled = regex.IsMatch(((TextBox)sender).Text.Insert(((TextBox)sender).SelectionStart, e.Text));
        }

        private void TextBox_Port_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space and either Ctrl key are marked handled so the port box does not act on them.
            if ((e.Key == Key.Space) || (e.Key == Key.LeftCtrl) || (e.Key == Key.RightCtrl))
                e.Handled = true;
            base.OnPreviewKeyDown(e);
        }

        private void TextBox_Port_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Pasting does not raise PreviewTextInput, so cancelling the Paste command keeps
            // clipboard text from bypassing the character filter above.
            if (e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
                return;
            }
        }
        #endregion
    }
}
