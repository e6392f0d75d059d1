/*
 * Signs the user in from a dialog: the sign-in button awaits the server call and closes the dialog
 * with true on success, or shows the error and lets the user try again.
 */
using System;
using System.Windows;
using IXVEVO.SCCM.HPSMInterface;

namespace HPSMLoginDialog
{
    /// <summary>
    /// Signs in to the Security Manager server; a refusal is shown here and the dialog stays open.
    /// </summary>
    public partial class LoginDialog : Window
    {
        public LoginDialog()
        {
            InitializeComponent();
        }

        private async void ui_SignInButton_Click(object sender, RoutedEventArgs e)
        {
            // Disabled during the await so a second click cannot start another sign-in; only a
            // failure turns it back on.
            ui_SignInButton.IsEnabled = false;
            ui_Error.Text = "";
            try
            {
                await HPSMManager.Instance.SignIn(ui_UserName.Text, ui_Password.Password);
                DialogResult = true;
            }
            catch (Exception ex)
            {
                // HPSMException overrides ToString to return just its message, so no stack trace
                // appears here.
                ui_Error.Text = ex is HPSMException ? ex.ToString() : ex.Message;
                ui_SignInButton.IsEnabled = true;
            }
        }

        private void ui_CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
