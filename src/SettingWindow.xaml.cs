/*
 * Runs a settings window whose list switches between general, automated email and global
 * credential pages, each backed by a view model in mainVM, which becomes the DataContext only once
 * the window has loaded. Selecting an email or credential page sets up the HPSM connection, checks
 * sign-in, offers a login dialog if needed, then loads that page's settings. The general page runs
 * the sign-in check only to set its sign-out button, then loads. Leaving a page, by clicking
 * another list entry or by closing the window, goes through ConfirmSaveDialog to save, drop or
 * keep unsaved edits. IsClosedWindow, set on Closed, lets code resuming after an await skip
 * dialogs once the window is gone.
 */
using IXVEVO.SCCM.Asset;
using IXVEVO.SCCM.HPSMInterface;
using IXVEVO.SCCM.Setting.ViewModel;
using HPSMLoginDialog;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXVEVO.SCCM.Setting
{
    /// <summary>
    /// SettingWindow.xaml 的互動邏輯
    /// </summary>
    public partial class SettingWindow : Window
    {

        /// <summary>
        /// Created with the window but assigned as DataContext only in OnLoaded; until then every
        /// event handler here that tests DataContext returns early.
        /// </summary>
        SettingWindowVM mainVM = new SettingWindowVM();
        /// <summary>
        /// The page whose selection was last handled in On_ui_ListViewMenuSelectionChanged; the
        /// mouse handler compares clicks against it and passes it to ConfirmSaveDialog. It stays
        /// null until the first selection arrives.
        /// </summary>
        MainViewVM oldSelectedVM;

        public SettingWindow()
        {
            InitializeComponent();
            this.Loaded += OnLoaded;
            this.Closing += SettingWindow_Closing;
            this.Closed += SettingWindow_Closed;
        }

        void SettingWindow_Closed(object sender, EventArgs e)
        {
            // Marks the shared view model closed, so continuations in the selection handler and
            // ConfirmSaveDialog stop showing dialogs owned by this window.
            SettingWindowVM vm = this.DataContext as SettingWindowVM;
            if (vm == null)
            {
                return;
            }
            vm.IsClosedWindow = true;
        }


        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = mainVM;
            // Cleared on load and set again in SettingWindow_Closed; every await in this window is
            // followed by code that reads it.
            mainVM.IsClosedWindow = false;
        }

        /// <summary>
        /// Asks about the page currently selected in the list, not oldSelectedVM.
        /// </summary>
        async private void SettingWindow_Closing(object sender, CancelEventArgs e)
        {
            if (!(this.DataContext is SettingWindowVM))
                return;
            MainViewVM nodeItem = ui_ListViewMenu.SelectedItem as MainViewVM;
            // Each path in ConfirmSaveDialog that returns false does so before its first await, so
            // in that case this await completes at once and e.Cancel is set while Closing is still
            // being raised.
            bool continueClosing = await ConfirmSaveDialog(nodeItem);
            if (!continueClosing)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Returns false to stop leaving the page or closing the window, and true to go on.
        /// Answering Yes saves the page, and No drops the changes. Only a dialog closed by its
        /// system button counts as a cancel. A failed save shows an error but still returns true;
        /// when closing goes on during the save, the window is closed by then and the error shows
        /// with no owner. A null nodeItem, or a type not listed here, always returns true.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> ConfirmSaveDialog(MainViewVM nodeItem)
        {
            if (nodeItem != null) 
            {
                if (nodeItem.vmType == ViewModelType.SET_GENERAL)
                {
                    GeneralSettingVM generalSetting = nodeItem as GeneralSettingVM;
                    // IsSaveButtonEnable acts as the dirty flag; when it is off, the general page
                    // is left without any prompt.
                    if (generalSetting.IsSaveButtonEnable)
                    {
                        CommonDialog confirmDlg = new CommonDialog(CommonDialog.CommonDialogType.YesORNO, "Confirm",
                                        "You have made changes to the settings.\r\nDo you want to save?", "Yes", "No");
                        confirmDlg.Owner = Window.GetWindow(this);
                        bool? result = confirmDlg.ShowDialog();
                        if (result == true)
                        {
                            // This save is synchronous and its outcome is not checked, so the
                            // method goes on to return true.
                            generalSetting.SaveSMUrl();
                        }
                        else if (confirmDlg.IsClosedbySystembutton)
                        {
                            return false;
                        }
                    }
                }
                else
                { 
                    if (nodeItem.vmType == ViewModelType.SET_EMAIL)
                    {
                        // Unlike the general branch, a save failure here is reported with the
                        // page's last error.
                        AutomatedEmailVM emailSetting = nodeItem as AutomatedEmailVM;
                        if (emailSetting.IsSaveButtonEnalbed)
                        {
                            CommonDialog confirmDlg = new CommonDialog(CommonDialog.CommonDialogType.YesORNO, "Confirm",
                                        "You have made changes to the settings.\r\nDo you want to save?", "Yes", "No");
                            confirmDlg.Owner = Window.GetWindow(this);
                            bool? result = confirmDlg.ShowDialog();
                            if (result == true)
                            {
                                // This await yields to the dispatcher, so the window may finish
                                // closing meanwhile; the IsClosedWindow test below then leaves the
                                // error dialog without an owner.
                                if (!await emailSetting.UpdateSMTPSetting())
                                {
                                    CommonDialog errorDlg = new CommonDialog(CommonDialog.CommonDialogType.OKONLY, "Error", emailSetting.GetLastError());
                                    if (!mainVM.IsClosedWindow)
                                        errorDlg.Owner = Window.GetWindow(this);
                                    errorDlg.ShowDialog();
                                }
                            }
                            else if (confirmDlg.IsClosedbySystembutton)
                            {
                                return false;
                            }
                        }
                        else if(!emailSetting.AllSettingValidated())
                        {
                            // Reached when nothing savable is pending but the fields fail
                            // validation; here a false result keeps the user on the page and Yes
                            // leaves without saving, unlike the save prompt where No drops the
                            // changes.
                            Window confirmDlg = new CommonDialog(CommonDialog.CommonDialogType.YesORNO, "Confirm",
                                        "You have made changes to the settings. But the setting values are not valid \r\nand will be not saved. Do you want to continue?", "Yes", "No");
                            confirmDlg.Owner = Window.GetWindow(this);
                            bool? result = confirmDlg.ShowDialog();
                            if (result == false)
                            {
                                return false;
                            }
                        }                        
                    }
                    else if (nodeItem.vmType == ViewModelType.SET_CREDENTIAL)
                    {
                        GlobalCredentialSettingVM credentialSetting = nodeItem as GlobalCredentialSettingVM;
                        // The credential page keeps its dirty and validation state in the nested
                        // CredentialVM.
                        if (credentialSetting.CredentialVM.IsSaveButtonEnalbed)
                        {
                            CommonDialog confirmDlg = new CommonDialog(CommonDialog.CommonDialogType.YesORNO, "Confirm",
                                        "You have made changes to the settings.\r\nDo you want to save?", "Yes", "No");
                            confirmDlg.Owner = Window.GetWindow(this);
                            bool? result = confirmDlg.ShowDialog();
                            if (result == true)
                            {
                                // Same flow as the email save: the await lets closing go ahead,
                                // and the error falls back to no owner once IsClosedWindow is set.
                                if (!await credentialSetting.SetGolbalCredentialSettingAsync())
                                {
                                    CommonDialog errorDlg = new CommonDialog(CommonDialog.CommonDialogType.OKONLY, "Error", credentialSetting.CredentialVM.GetLastError());
                                    if (!mainVM.IsClosedWindow)
                                        errorDlg.Owner = Window.GetWindow(this);
                                    errorDlg.ShowDialog();
                                }
                            }
                            else if (confirmDlg.IsClosedbySystembutton)
                            {
                                return false;
                            }
                        } else if (!credentialSetting.CredentialVM.AllSettingValidated() || !credentialSetting.CredentialVM.AllEmptyValueOK())
                        {
                            // Also prompts when AllEmptyValueOK fails, a check the email branch
                            // does not make.
                            Window confirmDlg = new CommonDialog(CommonDialog.CommonDialogType.YesORNO, "Confirm",
                                        "You have made changes to the settings. But the setting values are not valid \r\nand will be not saved. Do you want to continue?", "Yes", "No");
                            confirmDlg.Owner = Window.GetWindow(this);
                            bool? result = confirmDlg.ShowDialog();
                            if (result == false)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        async private void On_ui_ListViewMenuSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SettingWindowVM vm = this.DataContext as SettingWindowVM;
            if (vm == null)
            {
                return;
            }
            // A selection change that only removes items has nothing to load.
            if (e.AddedItems.Count < 1)
            {
                return;
            }
            if (e.AddedItems[0] is MainViewVM)
            {
                MainViewVM nodeItem = e.AddedItems[0] as MainViewVM;
                // Recorded before any await, so a click while this page is still loading compares
                // against it.
                oldSelectedVM = nodeItem;
                // Turned on at each selection; the failures below switch it off again, and the
                // next selection of this page turns it back on.
                nodeItem.IsEnable = true;
                if (nodeItem.vmType == ViewModelType.SET_EMAIL || nodeItem.vmType == ViewModelType.SET_CREDENTIAL)
                {
                    try
                    {
                        // Both remote pages need the manager set up with the stored URL before the
                        // sign-in check; a failure here stops before any await.
                        HPSMManager.Instance.Initialize(HPSMInfo.Instance.HPSM_URL);
                    }
                    catch(Exception ex)
                    {
                        String errorMsg = ex.Message;
                        // An inner HPSMException gives its full ToString, any other inner
                        // exception gives its Message, and with no inner exception the outer
                        // message is used.
                        if (ex.InnerException != null)
                        {
                            HPSMException hpsmEx = ex.InnerException as HPSMException;
                            if (hpsmEx == null)
                            {
                                errorMsg = ex.InnerException.Message;
                            }
                            else
                            {
                                errorMsg = hpsmEx.ToString();
                            }
                        }
                        CommonDialog errorDlg = new CommonDialog(CommonDialog.CommonDialogType.OKONLY, "Error", errorMsg);
                        errorDlg.Owner = this;
                        errorDlg.ShowDialog();
                        // Setting the index raises SelectionChanged again, so this handler reruns
                        // for the first list item.
                        ui_ListViewMenu.SelectedIndex = 0;
                        return;
                    }
                    // The busy flag covers only the sign-in check.
                    nodeItem.IsAyncOperationRunning = true;
                    bool isAuthenticated = await HPSMManager.Instance.isAuthenticated(HPSMInfo.Instance.HPSM_URL);
                    nodeItem.IsAyncOperationRunning = false;
                    // The window may have closed during the await; returning then skips dialogs
                    // owned by a closed window.
                    if (vm.IsClosedWindow)
                    {
                        return;
                    }
                    Boolean login = isAuthenticated;
                    if (!login)
                    {
                        HPSMLoginDialog.LoginDialog loginDlg = new HPSMLoginDialog.LoginDialog();
                        loginDlg.Owner = this;
                        loginDlg.ShowDialog();
                        // The dialog result replaces login, while isAuthenticated keeps the first
                        // check so the branch below knows to verify again.
                        login = (bool)loginDlg.DialogResult;
                    }
                    if (login)
                    {
                        if (!isAuthenticated)
                        {
                            // A login reported as successful is confirmed with a second server
                            // check; only a failure of that check disables the page and stops
                            // here.
                            nodeItem.IsAyncOperationRunning = true;
                            Boolean lgResult = await HPSMManager.Instance.isAuthenticated(HPSMInfo.Instance.HPSM_URL);
                            nodeItem.IsAyncOperationRunning = false;
                            if (vm.IsClosedWindow)
                            {
                                return;
                            }
                            if (!lgResult)
                            {
                                CommonDialog errorDlg = new CommonDialog(CommonDialog.CommonDialogType.OKONLY, "Error", "The server is not responding.  Check the server name or IP address, and ensure the IXVEVO Printer Security Plug-in service and the database are running on the server.");
                                // This error is owned by the application's main window rather than
                                // by this one.
                                errorDlg.Owner = Application.Current.MainWindow;
                                errorDlg.ShowDialog();
                                nodeItem.IsEnable = false;
                                return;
                            }
                        }
                        if (nodeItem.vmType == ViewModelType.SET_CREDENTIAL)
                        {
                            // Cast from the added item, which is the same object as nodeItem.
                            GlobalCredentialSettingVM credential = e.AddedItems[0] as GlobalCredentialSettingVM;
                            bool getCredentialResult = await credential.GetGlobalCredentialSettingAsync();
                            if (vm.IsClosedWindow)
                            {
                                return;
                            }
                            if (!getCredentialResult)
                            {
                                CommonDialog errorDlg = new CommonDialog(CommonDialog.CommonDialogType.OKONLY, "Error", credential.CredentialVM.GetLastError());
                                errorDlg.Owner = Window.GetWindow(this);
                                errorDlg.ShowDialog();
                                // The page stays selected but disabled until it is selected again.
                                nodeItem.IsEnable = false;
                            }
                        }
                        else if (nodeItem.vmType == ViewModelType.SET_EMAIL)
                        {
                            // Loading runs without the busy flag, and the IsClosedWindow test
                            // after it guards the error dialog as above.
                            AutomatedEmailVM emailSetting = e.AddedItems[0] as AutomatedEmailVM;
                            bool resultSmtp = await emailSetting.GetSMTPSetting();
                            if (vm.IsClosedWindow)
                            {
                                return;
                            }
                            if (!resultSmtp)
                            {
                                CommonDialog errorDlg = new CommonDialog(CommonDialog.CommonDialogType.OKONLY, "Error", emailSetting.GetLastError());
                                errorDlg.Owner = Window.GetWindow(this);
                                errorDlg.ShowDialog();
                                nodeItem.IsEnable = false;
                            }
                        }
                    }
                    else
                    {
                        // A declined login moves the selection back to the first item, which
                        // reruns this handler for it.
                        ui_ListViewMenu.SelectedIndex = 0;
                    }
                } else if (nodeItem.vmType == ViewModelType.SET_GENERAL)
                {
                    // For the general page an initialization failure shows the error but, unlike
                    // the remote pages, keeps the selection and loads nothing.
                    try
                    {
                        HPSMManager.Instance.Initialize(HPSMInfo.Instance.HPSM_URL);
                    }
                    catch (Exception ex)
                    {
                        String errorMsg = ex.Message;
                        if (ex.InnerException != null)
                        {
                            HPSMException hpsmEx = ex.InnerException as HPSMException;
                            if (hpsmEx == null)
                            {
                                errorMsg = ex.InnerException.Message;
                            }
                            else
                            {
                                errorMsg = hpsmEx.ToString();
                            }
                        }
                        CommonDialog errorDlg = new CommonDialog(CommonDialog.CommonDialogType.OKONLY, "Error", errorMsg);
                        errorDlg.Owner = this;
                        errorDlg.ShowDialog();
                        return;
                    }
                    nodeItem.IsAyncOperationRunning = true;
                    bool isAuthenticated = await HPSMManager.Instance.isAuthenticated(HPSMInfo.Instance.HPSM_URL);
                    nodeItem.IsAyncOperationRunning = false;
                    GeneralSettingVM generalSetting = e.AddedItems[0] as GeneralSettingVM;
                    // The sign-in result only drives the sign-out button; LoadSettingInfo runs
                    // whether or not the user is signed in.
                    generalSetting.IsEnableSignOutButton = isAuthenticated;
                    generalSetting.LoadSettingInfo();
                }
            }
        }

        /// <summary>
        /// Runs as a preview event, before the list view acts on the click, so a page with unsaved
        /// edits can be kept in place.
        /// </summary>
        async private void ui_ListViewMenu_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(this.DataContext is SettingWindowVM))
            {
                return;
            }

            // OriginalSource is the innermost element hit; inside a list item it inherits that
            // item's view model as DataContext, so clicks elsewhere yield null and are ignored.
            FrameworkElement ctrl = e.OriginalSource as FrameworkElement;
            if (ctrl != null)
            {
                MainViewVM nodeItem = ctrl.DataContext as MainViewVM;
                if (nodeItem == null)
                {
                    return;
                }
                // A click on a page of the same type as the current one skips the prompt and lets
                // the list handle the click normally.
                if (oldSelectedVM.vmType == nodeItem.vmType)
                    return;
                bool continueClosing = await ConfirmSaveDialog(oldSelectedVM);
                if (!continueClosing)
                {
                    // A cancel returns before any await, so marking the click handled here keeps the
                    // list view from selecting the clicked page.
                    e.Handled = true;
                    return;
                }
                // When ConfirmSaveDialog finishes without awaiting, this runs before the list
                // handles the click, so the selection and page load start here and the list's own
                // click then finds the item already selected.
                if (nodeItem is GeneralSettingVM || nodeItem is AutomatedEmailVM || nodeItem is GlobalCredentialSettingVM)
                {
                    ui_ListViewMenu.SelectedItem = nodeItem;
                }
            }
        }
    }
}
