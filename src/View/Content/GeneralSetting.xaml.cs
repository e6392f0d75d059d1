/*
 * Code-behind for a settings panel whose data context should be a GeneralSettingVM; every handler
 * returns without acting when it is not. Loading attaches the view model's validation-error
 * handler to the IP/host text box and unloading detaches it, so that box's Validation.Error events
 * reach the view model only while the panel is shown. Save reports success in a modal dialog, and
 * sign-out reports only failure.
 */
using IXVEVO.SCCM.Asset;
using IXVEVO.SCCM.Setting.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.SCCM.Setting.View.Content
{
    /// <summary>
    /// Interaction logic for GeneralSetting.xaml
    /// </summary>
    public partial class GeneralSetting : UserControl
    {
        public GeneralSetting()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(OnLoaded);
            this.Unloaded += new RoutedEventHandler(OnUnloaded);
        }

        /// <summary>
        /// Add ErrorHandler  to the current ValidationError notification of IPHost TextBox.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            GeneralSettingVM vm = this.DataContext as GeneralSettingVM;
            if (null == vm)
                return;
            System.Windows.Controls.Validation.AddErrorHandler(ui_ipHostName, vm.OnValidationError);
        }
        /// <summary>
        /// RemoveErrorHandler of IPHost TextBox.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            GeneralSettingVM vm = this.DataContext as GeneralSettingVM;
            if (null == vm)
                return;
            System.Windows.Controls.Validation.RemoveErrorHandler(ui_ipHostName, vm.OnValidationError);
        }

       

        /// <summary>
        /// ui_SaveButton down as confirm event handle
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ui_SaveButton_Click(object sender, RoutedEventArgs e)
        {
            GeneralSettingVM vm = this.DataContext as GeneralSettingVM;
            if (vm == null)
                return;
            
            vm.SaveSMUrl();
            // Disables the save button once the settings are written. ShowDialog then blocks until
            // the user closes the confirmation.
            vm.IsSaveButtonEnable = false;
            CommonDialog cd = new CommonDialog(CommonDialog.CommonDialogType.OkOnly, "Save", "Setting has been saved successfully.");
            // Setting the owner keeps the dialog above this panel's window.
            cd.Owner = System.Windows.Window.GetWindow(this);
            cd.ShowDialog();
        }

        private async void ui_logOutButton_Click(object sender, RoutedEventArgs e)
        {
            GeneralSettingVM vm = this.DataContext as GeneralSettingVM;
            if (null == vm)
                return;
            // The button is disabled before the await, so further clicks cannot start a second
            // sign-out while the first is still pending. This handler never turns it back on.
            vm.IsEnableSignOutButton = false;
            bool bSuccess = await vm.SignOut();
            // A successful sign-out shows nothing; only a false result brings up the warning
            // dialog.
            if (false == bSuccess)
            {
                CommonDialog cd = new CommonDialog(CommonDialog.CommonDialogType.Warning, "Log out", "Log out has been Failed.");
                cd.Owner = System.Windows.Window.GetWindow(this);
                cd.ShowDialog();
            }
        }
    }
}
