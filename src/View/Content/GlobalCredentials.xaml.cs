/*
 * Keeps eight pairs of password boxes (a main box and a confirm box each) in step with the
 * credential view model held in DataContext. When the view model raises PasswordChanged for
 * "Password", SetPasswords copies every stored value into both boxes of each pair and picks the
 * hint text held in each box's Tag. Typing in a box runs that pair's PasswordChanged handler,
 * which refreshes the hints, validates the pair and writes the value back to the view model only
 * when the pair passes. The save button sends the settings, reloads them on success and refills
 * the boxes, with write-back suspended through a shared flag while it runs.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using IXVEVO.SCCM.Asset;
using IXVEVO.SCCM.DeviceGroup.ValidationRules;
using IXVEVO.SCCM.Setting.ViewModel;

namespace IXVEVO.SCCM.Setting.View.Content
{
    /// <summary>
    /// Interaction logic for GlobalCredentials.xaml
    /// </summary>
    public partial class GlobalCredentials : UserControl
    {
        /// <summary>
        /// Set by OnLoaded and cleared by OnUnloaded; every typing handler returns at once while it
        /// is false, so PasswordChanged events raised before loading or after unloading do nothing.
        /// </summary>
        private bool bLoaded;
        /// <summary>
        /// Cleared by the save handler while a save runs, so the box assignments made by
        /// SetPasswords only refresh hint text and do not validate or write values back into the
        /// view model.
        /// </summary>
        private bool validationWorking = true;

        /// <summary>
        /// Hooks Loaded and Unloaded so that the view-model subscriptions follow the control's
        /// presence in the visual tree.
        /// </summary>
        public GlobalCredentials()
        {
            InitializeComponent();

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }
        /// <summary>
        /// Runs on every Loaded event. If DataContext is not a GlobalCredentialSettingVM, nothing
        /// is subscribed and bLoaded stays false, which leaves all the typing handlers inert.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var vmbase = DataContext as GlobalCredentialSettingVM;
            if (vmbase == null)
                return;
            vmbase.PasswordChanged += PasswordChange_Notified;

            // Routes Validation.Error events raised on TextBox_UserName to the SnmpV3Credential
            // object's OnValidationError; OnUnloaded removes the same handler, so each load adds
            // exactly one subscription.
            Validation.AddErrorHandler(this.TextBox_UserName, vmbase.CredentialVM.SnmpV3Credential.OnValidationError);

            bLoaded = true;
        }
        /// <summary>
        /// Mirrors OnLoaded step by step so that a later Loaded does not stack a second
        /// subscription. It reads DataContext again, so the view model must be the same instance
        /// for the removals to match the additions.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            var vmbase = DataContext as GlobalCredentialSettingVM;
            if (vmbase == null)
                return;
            vmbase.PasswordChanged -= PasswordChange_Notified;

            Validation.RemoveErrorHandler(this.TextBox_UserName, vmbase.CredentialVM.SnmpV3Credential.OnValidationError);

            bLoaded = false;
        }

        /// <summary>
        /// The view model's event carries a property name; only "Password" triggers a refill of the
        /// boxes, and any other name is ignored.
        /// </summary>
        private void PasswordChange_Notified(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Password")
            {
                SetPasswords();
            }
        }

        /// <summary>
        /// Copies each stored value into the main box and its confirm box, then sets each box's Tag
        /// to one of three hint strings. It reads DataContext afresh and stops without changes when
        /// either the settings view model or its CredentialVM is null.
        /// </summary>
        private void SetPasswords()
        {
            var vmbase = DataContext as GlobalCredentialSettingVM;
            if (vmbase == null)
                return;

            var vmGlobal = vmbase.CredentialVM;
            if (vmGlobal == null)
                return;

            // In each chained assignment the confirm box is written first and the main box second.
            // Each write raises that pair's PasswordChanged handler, so while validationWorking is
            // true the first write compares the new value with the old one still in the other box.
            // The second write then makes the two boxes equal again.
            ReadCommName.Password = ReadCommName_Confirm.Password = vmGlobal.SnmpV1ReadCredential.ReadCommPassword;
            R_W_CommName.Password = R_W_CommName_Confirm.Password = vmGlobal.SnmpV1ReadWriteCredential.ReadWriteCommPassword;
            AuthPass.Password = AuthPass_Confirm.Password = vmGlobal.SnmpV3Credential.V3AuthPassword;
            PrivacyPass.Password = PrivacyPass_Confirm.Password = vmGlobal.SnmpV3Credential.V3PrivacyPassword;
            AdminPassowrd.Password = AdminPassowrd_Confirm.Password = vmGlobal.EWSCredential.EWSPassword;
            FSPassowrd.Password = FSPassowrd_Confirm.Password = vmGlobal.FileSystemCredential.FilePassword;
            PJLPassowrd.Password = PJLPassowrd_Confirm.Password = vmGlobal.PJLCredential.PJLPassword;
            BootPassowrd.Password = BootPassowrd_Confirm.Password = vmGlobal.BootLoaderCredential.BootPassword;

            // Each pair gets one of three outcomes. An enabled checkbox with an empty box gives
            // "*******", any non-empty value clears the hint, and a disabled empty box shows the
            // prompt. For example, EnableReadComm checked with no stored value yields "*******" in
            // both boxes, a value of "x" yields "", and unchecked and empty yields "Enter Name"
            // and "Confirm Name". Only the main box is tested, and both boxes get the same
            // outcome.
            if (EnableReadComm.IsChecked == true && String.IsNullOrEmpty(ReadCommName.Password))
            {
                ReadCommName.Tag = "*******";
                ReadCommName_Confirm.Tag = "*******";
            }
            else if (!String.IsNullOrEmpty(ReadCommName.Password))
            {
                ReadCommName.Tag = "";
                ReadCommName_Confirm.Tag = "";
            }
            else
            {
                ReadCommName.Tag = "Enter Name";
                ReadCommName_Confirm.Tag = "Confirm Name";
            }

            if (EnableRWComm.IsChecked == true && String.IsNullOrEmpty(R_W_CommName.Password))
            {
                R_W_CommName.Tag = "*******";
                R_W_CommName_Confirm.Tag = "*******";
            }
            else if (!String.IsNullOrEmpty(R_W_CommName.Password))
            {
                R_W_CommName.Tag = "";
                R_W_CommName_Confirm.Tag = "";
            }
            else
            {
                R_W_CommName.Tag = "Enter Name";
                R_W_CommName_Confirm.Tag = "Confirm Name";
            }

            // The authentication and privacy pairs both depend on EnableV3Cred, so that single
            // checkbox decides the "*******" hint for both of them.
            if (EnableV3Cred.IsChecked == true && String.IsNullOrEmpty(AuthPass.Password))
            {
                AuthPass.Tag = "*******";
                AuthPass_Confirm.Tag = "*******";
            }
            else if (!String.IsNullOrEmpty(AuthPass.Password))
            {
                AuthPass.Tag = "";
                AuthPass_Confirm.Tag = "";
            }
            else
            {
                AuthPass.Tag = "Enter Passphrase";
                AuthPass_Confirm.Tag = "Confirm Passphrase";
            }


            if (EnableV3Cred.IsChecked == true && String.IsNullOrEmpty(PrivacyPass.Password))
            {
                PrivacyPass.Tag = "*******";
                PrivacyPass_Confirm.Tag = "*******";
            }
            else if (!String.IsNullOrEmpty(PrivacyPass.Password))
            {
                PrivacyPass.Tag = "";
                PrivacyPass_Confirm.Tag = "";
            }
            else
            {
                PrivacyPass.Tag = "Enter Passphrase";
                PrivacyPass_Confirm.Tag = "Confirm Passphrase";
            }


            if (EnableEWSPwd.IsChecked == true && String.IsNullOrEmpty(AdminPassowrd.Password))
            {
                AdminPassowrd.Tag = "*******";
                AdminPassowrd_Confirm.Tag = "*******";
            }
            else if (!String.IsNullOrEmpty(AdminPassowrd.Password))
            {
                AdminPassowrd.Tag = "";
                AdminPassowrd_Confirm.Tag = "";
            }
            else
            {
                AdminPassowrd.Tag = "Enter Password";
                AdminPassowrd_Confirm.Tag = "Confirm Password";
            }


            if (EnableFilePwd.IsChecked == true && String.IsNullOrEmpty(FSPassowrd.Password))
            {
                FSPassowrd.Tag = "*******";
                FSPassowrd_Confirm.Tag = "*******";
            }
            else if (!String.IsNullOrEmpty(FSPassowrd.Password))
            {
                FSPassowrd.Tag = "";
                FSPassowrd_Confirm.Tag = "";
            }
            else
            {
                FSPassowrd.Tag = "Enter Password";
                FSPassowrd_Confirm.Tag = "Confirm Password";
            }


            if (EnablePJLPwd.IsChecked == true && String.IsNullOrEmpty(PJLPassowrd.Password))
            {
                PJLPassowrd.Tag = "*******";
                PJLPassowrd_Confirm.Tag = "*******";
            }
            else if (!String.IsNullOrEmpty(PJLPassowrd.Password))
            {
                PJLPassowrd.Tag = "";
                PJLPassowrd_Confirm.Tag = "";
            }
            else
            {
                PJLPassowrd.Tag = "Enter Password";
                PJLPassowrd_Confirm.Tag = "Confirm Password";
            }


            if (EnableBootPwd.IsChecked == true && String.IsNullOrEmpty(BootPassowrd.Password))
            {
                BootPassowrd.Tag = "*******";
                BootPassowrd_Confirm.Tag = "*******";
            }
            else if (!String.IsNullOrEmpty(BootPassowrd.Password))
            {
                BootPassowrd.Tag = "";
                BootPassowrd_Confirm.Tag = "";
            }
            else
            {
                BootPassowrd.Tag = "Enter Password";
                BootPassowrd_Confirm.Tag = "Confirm Password";
            }

        }

        /// <summary>
        /// The same steps are shared by all eight typing handlers. Each one waits until the control
        /// is loaded and a credential view model exists, then refreshes each box's hint from its
        /// own content. Unless a save is running, it validates the pair, tells the view model
        /// whether it passed, and stores the confirm box's value only on success.
        /// </summary>
        private void ReadCommName_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (!bLoaded)
                return;

            var vmbase = DataContext as GlobalCredentialSettingVM;
            if (vmbase == null)
                return;

            var vmcred = vmbase.CredentialVM;
            if (vmcred == null)
                return;

            // Unlike SetPasswords, this ignores the checkbox, so an emptied box shows the prompt
            // rather than "*******".
            if (!String.IsNullOrEmpty(ReadCommName.Password))
                ReadCommName.Tag = "";
            else
                ReadCommName.Tag = "Enter Name";


            if (!String.IsNullOrEmpty(ReadCommName_Confirm.Password))
                ReadCommName_Confirm.Tag = "";
            else
                ReadCommName_Confirm.Tag = "Confirm Name";

            // The hints are refreshed before this check so that they stay correct while a save has
            // validation suspended.
            if (!validationWorking)
                return;

            // Both boxes are passed to the rule. The result's IsValid drives both the notification
            // and the write-back, and its ErrorContent becomes the mismatch indicator's tooltip
            // when the check fails.
            var vrc = PasswordValidationRule.Validate(ReadCommName.Password, ReadCommName_Confirm.Password);
            vmcred.SnmpV1ReadCredential.NotifyReadCommPasswordValidaton(vrc.IsValid);

            if (vrc.IsValid)
            {
                vmcred.SnmpV1ReadCredential.ReadCommPassword = ReadCommName_Confirm.Password;
            }
            else
            {
                // On failure the view model keeps its previous value, and only the indicator's
                // tooltip changes.
                ReadPwdNotMatch.ToolTip = vrc.ErrorContent;
            }
        }

        /// <summary>
        /// Same steps for the read/write pair, notifying and storing through
        /// SnmpV1ReadWriteCredential.
        /// </summary>
        private void ReadWriteCommName_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (!bLoaded)
                return;

            var vmbase = DataContext as GlobalCredentialSettingVM;
            if (vmbase == null)
                return;

            var vmcred = vmbase.CredentialVM;
            if (vmcred == null)
                return;

            if (!String.IsNullOrEmpty(R_W_CommName.Password))
                R_W_CommName.Tag = "";
            else
                R_W_CommName.Tag = "Enter Name";

            if (!String.IsNullOrEmpty(R_W_CommName_Confirm.Password))
                R_W_CommName_Confirm.Tag = "";
            else
                R_W_CommName_Confirm.Tag = "Confirm Name";

            if (!validationWorking)
                return;

            var vrc = PasswordValidationRule.Validate(R_W_CommName.Password, R_W_CommName_Confirm.Password);
            vmcred.SnmpV1ReadWriteCredential.NotifyReadWriteCommPasswordValidaton(vrc.IsValid);
            if (vrc.IsValid)
            {
                vmcred.SnmpV1ReadWriteCredential.ReadWriteCommPassword = R_W_CommName_Confirm.Password;
            }
            else
            {
                ReadWritePwdNotMatch.ToolTip = vrc.ErrorContent;
            }
        }

        /// <summary>
        /// Same steps for the authentication passphrase, notifying and storing through
        /// SnmpV3Credential.
        /// </summary>
        private void Auth_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (!bLoaded)
                return;

            var vmbase = DataContext as GlobalCredentialSettingVM;
            if (vmbase == null)
                return;

            var vmcred = vmbase.CredentialVM;
            if (vmcred == null)
                return;

            if (!String.IsNullOrEmpty(AuthPass.Password))
                AuthPass.Tag = "";
            else
                AuthPass.Tag = "Enter Passphrase";

            if (!String.IsNullOrEmpty(AuthPass_Confirm.Password))
                AuthPass_Confirm.Tag = "";
            else
                AuthPass_Confirm.Tag = "Confirm Passphrase";

            if (!validationWorking)
                return;


            var vrc = PasswordValidationRule.Validate(AuthPass.Password, AuthPass_Confirm.Password);
            vmcred.SnmpV3Credential.NotifyV3AuthPasswordValidaton(vrc.IsValid);
            if (vrc.IsValid)
            {
                vmcred.SnmpV3Credential.V3AuthPassword = AuthPass_Confirm.Password;
            }
            else
            {
                v3AuthPwdNotMatch.ToolTip = vrc.ErrorContent;
            }
        }

        /// <summary>
        /// Same steps for the privacy passphrase, also through SnmpV3Credential, with its own
        /// notify method.
        /// </summary>
        private void Privacy_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (!bLoaded)
                return;

            var vmbase = DataContext as GlobalCredentialSettingVM;
            if (vmbase == null)
                return;

            var vmcred = vmbase.CredentialVM;
            if (vmcred == null)
                return;

            if (!String.IsNullOrEmpty(PrivacyPass.Password))
                PrivacyPass.Tag = "";
            else
                PrivacyPass.Tag = "Enter Passphrase";

            if (!String.IsNullOrEmpty(PrivacyPass_Confirm.Password))
                PrivacyPass_Confirm.Tag = "";
            else
                PrivacyPass_Confirm.Tag = "Confirm Passphrase";

            if (!validationWorking)
                return;


            var vrc = PasswordValidationRule.Validate(PrivacyPass.Password, PrivacyPass_Confirm.Password);
            vmcred.SnmpV3Credential.NotifyV3PrivacyPasswordValidaton(vrc.IsValid);
            if (vrc.IsValid)
            {
                vmcred.SnmpV3Credential.V3PrivacyPassword = PrivacyPass_Confirm.Password;
            }
            else
            {
                v3PrivacyPwdNotMatch.ToolTip = vrc.ErrorContent;
            }
        }

        /// <summary>
        /// Same steps for the AdminPassowrd pair, stored through EWSCredential.
        /// </summary>
        private void EWS_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (!bLoaded)
                return;

            var vmbase = DataContext as GlobalCredentialSettingVM;
            if (vmbase == null)
                return;

            var vmcred = vmbase.CredentialVM;
            if (vmcred == null)
                return;

            if (!String.IsNullOrEmpty(AdminPassowrd.Password))
                AdminPassowrd.Tag = "";
            else
                AdminPassowrd.Tag = "Enter Password";


            if (!String.IsNullOrEmpty(AdminPassowrd_Confirm.Password))
                AdminPassowrd_Confirm.Tag = "";
            else
                AdminPassowrd_Confirm.Tag = "Confirm Password";


            if (!validationWorking)
                return;


            var vrc = PasswordValidationRule.Validate(AdminPassowrd.Password, AdminPassowrd_Confirm.Password);
            vmcred.EWSCredential.NotifyEWSPasswordValidaton(vrc.IsValid);
            if (vrc.IsValid)
            {
                vmcred.EWSCredential.EWSPassword = AdminPassowrd_Confirm.Password;
            }
            else
            {
                EWSPwdNotMatch.ToolTip = vrc.ErrorContent;
            }
        }

        /// <summary>
        /// Same steps for the FSPassowrd pair, stored through FileSystemCredential.
        /// </summary>
        private void File_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (!bLoaded)
                return;

            var vmbase = DataContext as GlobalCredentialSettingVM;
            if (vmbase == null)
                return;

            var vmcred = vmbase.CredentialVM;
            if (vmcred == null)
                return;

            if (!String.IsNullOrEmpty(FSPassowrd.Password))
                FSPassowrd.Tag = "";
            else
                FSPassowrd.Tag = "Enter Password";

            if (!String.IsNullOrEmpty(FSPassowrd_Confirm.Password))
                FSPassowrd_Confirm.Tag = "";
            else
                FSPassowrd_Confirm.Tag = "Confirm Password";

            if (!validationWorking)
                return;


            var vrc = PasswordValidationRule.Validate(FSPassowrd.Password, FSPassowrd_Confirm.Password);
            vmcred.FileSystemCredential.NotifyFilePasswordValidaton(vrc.IsValid);
            if (vrc.IsValid)
            {
                vmcred.FileSystemCredential.FilePassword = FSPassowrd_Confirm.Password;
            }
            else
            {
                FilePwdNotMatch.ToolTip = vrc.ErrorContent;
            }
        }

        /// <summary>
        /// Same steps for the PJLPassowrd pair, stored through PJLCredential.
        /// </summary>
        private void PJL_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (!bLoaded)
                return;

            var vmbase = DataContext as GlobalCredentialSettingVM;
            if (vmbase == null)
                return;

            var vmcred = vmbase.CredentialVM;
            if (vmcred == null)
                return;

            if (!String.IsNullOrEmpty(PJLPassowrd.Password))
                PJLPassowrd.Tag = "";
            else
                PJLPassowrd.Tag = "Enter Password";

            if (!String.IsNullOrEmpty(PJLPassowrd_Confirm.Password))
                PJLPassowrd_Confirm.Tag = "";
            else
                PJLPassowrd_Confirm.Tag = "Confirm Password";

            if (!validationWorking)
                return;


            var vrc = PasswordValidationRule.Validate(PJLPassowrd.Password, PJLPassowrd_Confirm.Password);
            vmcred.PJLCredential.NotifyPJLPasswordValidaton(vrc.IsValid);
            if (vrc.IsValid)
            {
                vmcred.PJLCredential.PJLPassword = PJLPassowrd_Confirm.Password;
            }
            else
            {
                PJLPwdNotMatch.ToolTip = vrc.ErrorContent;
            }
        }

        /// <summary>
        /// Same steps for the BootPassowrd pair, stored through BootLoaderCredential.
        /// </summary>
        private void Boot_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (!bLoaded)
                return;

            var vmbase = DataContext as GlobalCredentialSettingVM;
            if (vmbase == null)
                return;

            var vmcred = vmbase.CredentialVM;
            if (vmcred == null)
                return;

            if (!String.IsNullOrEmpty(BootPassowrd.Password))
                BootPassowrd.Tag = "";
            else
                BootPassowrd.Tag = "Enter Password";

            if (!String.IsNullOrEmpty(BootPassowrd_Confirm.Password))
                BootPassowrd_Confirm.Tag = "";
            else
                BootPassowrd_Confirm.Tag = "Confirm Password";

            if (!validationWorking)
                return;


            var vrc = PasswordValidationRule.Validate(BootPassowrd.Password, BootPassowrd_Confirm.Password);
            vmcred.BootLoaderCredential.NotifyBootPasswordValidaton(vrc.IsValid);
            if (vrc.IsValid)
            {
                vmcred.BootLoaderCredential.BootPassword = BootPassowrd_Confirm.Password;
            }
            else
            {
                BootPwdNotMatch.ToolTip = vrc.ErrorContent;
            }
        }

        /// <summary>
        /// The save flow suspends write-back validation and marks the view model busy. It sends the
        /// settings and reloads them only when the send succeeds, then clears the busy flag. Unless
        /// the parent window closed in the meantime, it refills the boxes and shows a result dialog
        /// before validation resumes.
        /// </summary>
        private async void ui_SaveButton_Click(object sender, RoutedEventArgs e)
        {
            var vmbase = DataContext as GlobalCredentialSettingVM;
            if (vmbase == null)
                return;

            // This must come before the SetPasswords call below. The refill assigns every box, and
            // with validation active it would validate each half-filled pair and push values back
            // into the view model.
            validationWorking = false;

            vmbase.IsAyncOperationRunning = true;

            // The UI thread is free during this await, so any typing that happens meanwhile
            // updates hints only, because validationWorking is false.
            var bSuccces = await vmbase.CredentialVM.SetGlobalCredentialSetting();

            if (bSuccces)
            {
                // Reloading after a successful send makes SetPasswords show the values that
                // GetGlobalCredentialSetting loaded rather than what was typed.
                await vmbase.CredentialVM.GetGlobalCredentialSetting();
            }

            vmbase.IsAyncOperationRunning = false;

            // If the parent window was closed during the awaits, the method returns here, before
            // touching any controls or opening a dialog.
            if (vmbase.IsClosedParentWindow)
                return;

            // This runs on both outcomes, so after a failed send the boxes are refilled from the
            // view model's current values.
            SetPasswords();

            if (bSuccces)
            {
                // The dialog is owned by the window hosting this control. ShowDialog blocks until
                // the dialog closes, so validationWorking is restored only after the user
                // dismisses it.
                var infoDialog = new CommonDialog(CommonDialog.CommonDialogType.Info, "Save", "Settings have been saved successfully.");
                infoDialog.Owner = Window.GetWindow(this);
                infoDialog.ShowDialog();
            }
            else
            {
                // The message comes from CredentialVM.GetLastError, read after the set call has
                // reported failure.
                var errorDialog = new CommonDialog(CommonDialog.CommonDialogType.Error, "Error", vmbase.CredentialVM.GetLastError());
                errorDialog.Owner = Window.GetWindow(this);
                errorDialog.ShowDialog();
            }

            validationWorking = true;
        }

        /// <summary>
        /// Marks the input as handled, which blocks it, whenever the typed text contains any
        /// character outside the allowed set.
        /// </summary>
        private void PJLPassowrd_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        /// <summary>
        /// Returns true when the text contains no character other than digits, '.' and '-'. For
        /// example, "1.2-3" passes, while "12a" fails because "a" matches the negated class. An
        /// empty string matches nothing and passes. A new Regex is built on every call.
        /// </summary>
        private static bool IsTextAllowed(string text)
        {
            var regex = new Regex("[^0-9.-]+");
            return !regex.IsMatch(text);
        }

        /// <summary>
        /// Applies the same character test to pasted text. A string containing any disallowed
        /// character cancels the whole paste rather than being filtered.
        /// </summary>
        private void PJLPassowrd_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                if (!IsTextAllowed((string)e.DataObject.GetData(typeof(string))))
                    e.CancelCommand();
            }
            else
            {
                // A paste whose data has no string form is cancelled outright, since the test
                // cannot be applied to it.
                e.CancelCommand();
            }
        }
    }
}
