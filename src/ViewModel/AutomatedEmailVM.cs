/*
 * Backs an SMTP settings editor. It loads the stored settings through HPSMManager, lets the bound
 * view edit a working SmtpSettings object, and sends that object either to send a test mail or to
 * be saved. Most properties write straight into the working object, but Port and Recipients keep
 * their raw text; that text becomes the port number when set, and becomes the recipient list only
 * when a verify or save runs. A second SmtpSettings holds the values as last loaded or saved, and
 * comparing the two drives the Save button, while validation error lists and required-field checks
 * drive both buttons. A load must succeed before Save can turn on, and each server call runs on a
 * worker task that pushes property changes back through the dispatcher captured at construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;
using IXVEVO.Hpsm.Web.SystemMgmt;
using System.Windows.Threading;
using IXVEVO.SCCM.Asset.ViewModel;
using IXVEVO.SCCM.DeviceGroup.Util;
using IXVEVO.SCCM.HPSMInterface;

namespace IXVEVO.SCCM.Setting.ViewModel
{
    /// <summary>
    /// Each editable property setter also raises notifications for IsSaveButtonEnalbed and
    /// IsTestButtonEnalbed, so the view re-reads both button states after every edit.
    /// </summary>
    public class AutomatedEmailVM : MainViewVM
    {
        /// <summary>
        /// Dispatcher of the thread that constructed the view model; worker tasks use it to set
        /// bound properties on that thread.
        /// </summary>
        private readonly Dispatcher _Dispatcher;

        /// <summary>
        /// Baseline as last loaded or saved. It stays null until GetSMTPSetting succeeds, and while
        /// it is null SettingChanged returns false, so Save stays disabled.
        /// </summary>
        private SmtpSettings _OldSmtpSettings;

        /// <summary>
        /// Working copy that the bound properties read and write. Only the three-argument
        /// constructor creates it.
        /// </summary>
        private SmtpSettings _SmtpSettings;

        /// <summary>
        /// Raw port text, kept apart from the numeric port because the text may not parse.
        /// </summary>
        private string _Port;

        /// <summary>
        /// Raw recipients text. It is split into the recipient list only when verifying or saving,
        /// and split again for comparison in SettingChanged.
        /// </summary>
        private string _Recipients;

        /// <summary>
        /// Id raises only its own notification, because SettingChanged never compares it.
        /// </summary>
        public string Id
        {
            get => _SmtpSettings.id;

            set
            {
                _SmtpSettings.id = value;
                OnPropertyChanged("Id");
            }
        }

        public string Server
        {
            get => _SmtpSettings.server;

            set
            {
                _SmtpSettings.server = value;
                OnPropertyChanged("Server");
                OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsSaveButtonEnalbed));
                OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsTestButtonEnalbed));
            }
        }

        public string Port
        {
            get => _Port;

            set
            {
                _Port = value;
                int port;
                // Worked cases: "587" stores 587; empty or null text stores 25; text such as "abc"
                // leaves the stored number unchanged while Port still shows "abc". SettingChanged
                // compares this text, so "025" counts as a change from a stored 25.
                if (int.TryParse(_Port, out port))
                    _SmtpSettings.port = port;
                else if (string.IsNullOrEmpty(_Port))
                    _SmtpSettings.port = 25;

                OnPropertyChanged("Port");
                OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsSaveButtonEnalbed));
                OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsTestButtonEnalbed));
            }
        }

        public string Recipients
        {
            get => _Recipients;

            set
            {
                _Recipients = value;
                OnPropertyChanged("Recipients");
                OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsSaveButtonEnalbed));
                OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsTestButtonEnalbed));
            }
        }

        public string Username
        {
            get => _SmtpSettings.username;

            set
            {
                _SmtpSettings.username = value;
                OnPropertyChanged("Username");
                OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsSaveButtonEnalbed));
                OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsTestButtonEnalbed));
            }
        }

        public string Password
        {
            get => _SmtpSettings.password;

            set
            {
                _SmtpSettings.password = value;
                OnPropertyChanged("Password");
                OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsSaveButtonEnalbed));
                OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsTestButtonEnalbed));
            }
        }

        public string Domain
        {
            get => _SmtpSettings.domain;

            set
            {
                _SmtpSettings.domain = value;
                OnPropertyChanged("Domain");
                OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsSaveButtonEnalbed));
                OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsTestButtonEnalbed));
            }
        }

        public bool EnableSsl
        {
            get => _SmtpSettings.enableSsl;

            set
            {
                _SmtpSettings.enableSsl = value;
                OnPropertyChanged("EnableSsl");
                OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsSaveButtonEnalbed));
                OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsTestButtonEnalbed));
            }
        }

        public bool UseDefaultCredentials
        {
            get => _SmtpSettings.useDefaultCredentials;

            set
            {
                _SmtpSettings.useDefaultCredentials = value;
                OnPropertyChanged("UseDefaultCredentials");
                OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsSaveButtonEnalbed));
                OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsTestButtonEnalbed));
            }
        }

        public string FromAddress
        {
            get => _SmtpSettings.fromAddress;

            set
            {
                _SmtpSettings.fromAddress = value;
                OnPropertyChanged("FromAddress");
                OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsSaveButtonEnalbed));
                OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsTestButtonEnalbed));
            }
        }

        public string Subject
        {
            get => _SmtpSettings.subject;

            set
            {
                _SmtpSettings.subject = value;
                OnPropertyChanged("Subject");
                OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsSaveButtonEnalbed));
                OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsTestButtonEnalbed));
            }
        }

#region Implement password block
        /// <summary>
        /// Raised separately from PropertyChanged. The Password setter never raises it; only the
        /// load and the default-credential clearing in save do, so its listeners hear about
        /// password values set by code.
        /// </summary>
        public event PropertyChangedEventHandler PasswordChanged;

        /// <summary>
        /// Copies the handler to a local first, so a handler removed after the null check is still
        /// safe to invoke.
        /// </summary>
        protected void OnPasswordChanged(string name)
        {
            PropertyChangedEventHandler handler = PasswordChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        private bool isPasswordValidate = true;

        /// <summary>
        /// While default credentials are on, the getter reports true whatever was stored. The
        /// setter notifies only when the stored flag actually changes.
        /// </summary>
        public bool IsPasswordValidate
        {
            get => UseDefaultCredentials || isPasswordValidate;

            set
            {
                if (isPasswordValidate != value)
                {
                    isPasswordValidate = value;
                    OnPropertyChanged("IsPasswordValidate");
                    OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsSaveButtonEnalbed));
                    OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsTestButtonEnalbed));
                }
            }
        }
#endregion

        /// <summary>
        /// Save needs both a difference from the loaded baseline and no validation failures. Right
        /// after a load nothing differs, so this is false until the user edits something.
        /// </summary>
        public bool IsSaveButtonEnalbed
        {
            get
            {
                return SettingChanged() && AllSettingValidated();
            }
        }

        /// <summary>
        /// Test needs no change, only valid and complete input, so a freshly loaded configuration
        /// can be tested as it is.
        /// </summary>
        public bool IsTestButtonEnalbed
        {
            get
            {
                return AllSettingValidated() && AllDataInputted();
            }
        }

        /// <summary>
        /// Errors reported by the view's validation events. Any entry here disables both buttons.
        /// </summary>
        private ObservableCollection<ValidationError> _ValidationErrors =
            new ObservableCollection<ValidationError>();

        public ObservableCollection<ValidationError> ValidationErrors
        {
            get { return _ValidationErrors; }
        }

        /// <summary>
        /// An Added action records the error; any other action removes that same error instance.
        /// The resulting collection change refreshes both button states through
        /// On_ErrorList_Changed.
        /// </summary>
        public void OnValidationError(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                ValidationErrors.Add(e.Error);
            else
                ValidationErrors.Remove(e.Error);
        }

        /// <summary>
        /// Second error list, for inputs that count only while explicit credentials are used.
        /// AllSettingValidated ignores it when UseDefaultCredentials is true.
        /// </summary>
        private ObservableCollection<ValidationError> _ValidationErrorsWithEnableDisable =
            new ObservableCollection<ValidationError>();

        public ObservableCollection<ValidationError> ValidationErrorsWithEnableDisable
        {
            get { return _ValidationErrorsWithEnableDisable; }
        }

        public void OnValidationErrorWithEnableDisable(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                ValidationErrorsWithEnableDisable.Add(e.Error);

            else
                ValidationErrorsWithEnableDisable.Remove(e.Error);
        }

        /// <summary>
        /// Both error lists are hooked here, so adding or removing any error re-evaluates the two
        /// button properties.
        /// </summary>
        public AutomatedEmailVM()
        {
            _Dispatcher = Dispatcher.CurrentDispatcher;

            _ValidationErrors.CollectionChanged += On_ErrorList_Changed;
            _ValidationErrorsWithEnableDisable.CollectionChanged += On_ErrorList_Changed;
        }

        /// <summary>
        /// Creates the empty working settings with an empty recipient list. The properties
        /// dereference _SmtpSettings, so this constructor is the one that makes them usable.
        /// </summary>
        public AutomatedEmailVM(string viewLabel, SettingWindowVM parent, ViewModelType vmtype)
            : this()
        {
            ViewLabel = viewLabel;
            ParentVM = parent;
            _vmType = vmtype;

            _SmtpSettings = new SmtpSettings();
            _SmtpSettings.recipients = new List<string>();
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "sender",
        Justification = "The first parameter is required as the handles")]
        private void On_ErrorList_Changed(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsSaveButtonEnalbed));
            OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsTestButtonEnalbed));
        }

        /// <summary>
        /// Marks an async operation for the whole load. The worker catches its own exceptions and
        /// reports failure as false with errorMsg set, so the flag is cleared after the await.
        /// </summary>
        public async Task<bool> GetSMTPSetting()
        {
            IsAyncOperationRunning = true;
            var result = await GetSMTPSettingAsync();
            IsAyncOperationRunning = false;
            return result;
        }


        private Task<bool> GetSMTPSettingAsync()
        {
            // Runs on a thread pool task and blocks there on the HPSM call. Only the first
            // returned settings object is used. It becomes the baseline before the properties are
            // filled, so each setter's button refresh compares against it.
            return Task<bool>.Factory.StartNew(() =>
            {
                List<SmtpSettings> list = null;
                try
                {
                    var task = HPSMManager.Instance.GetSMTPSettings();
                    task.Wait();
                    list = task.Result;

                    if (list != null && list.Count > 0)
                    {
                        //StringBuilder provides chance to set the capacity beforehand, 
                        //which makes it more efficient than string concatenation with the + operator.
                        StringBuilder recipt = new StringBuilder(""); 
                        _OldSmtpSettings = list[0];

                        //Remove empty recipient;
                        var emptyRecipents = _OldSmtpSettings.recipients.Where(l => string.IsNullOrEmpty(l)).ToList();
                        // Empty entries are removed from the baseline list, because SettingChanged
                        // also drops empty parts and would otherwise report a change right after
                        // loading. For example, stored "a", "", "b" becomes "a", "b" and is shown
                        // as "a,b".
                        if (emptyRecipents.Count > 0)
                            foreach (var recipient in emptyRecipents)
                            {
                                _OldSmtpSettings.recipients.Remove(recipient);
                            }

                        // Counted after the empty recipients are removed, so no separator follows
                        // the last one.
                        int count = _OldSmtpSettings.recipients.Count;
                        int i = 0;

                        if (count > 0)
                        {
                            foreach (var recip in _OldSmtpSettings.recipients)
                            {
                                i++;
                                recipt.Append(recip);
                                if (i != count)
                                    recipt.Append(",");
                            }
                        }

                        // A stored port of 0 is treated as the default 25 in the baseline too, so
                        // the text "25" compares equal and Save stays off.
                        if (_OldSmtpSettings.port == 0)
                        {
                            _OldSmtpSettings.port = 25;
                            Port = "25";
                        }

                        // Properties are set on the dispatcher thread because they raise bound
                        // change notifications. The recipients were joined into one
                        // comma-separated string beforehand on the worker.
                        _Dispatcher.Invoke(() =>
                        {
                            Id = _OldSmtpSettings.id;
                            Server = _OldSmtpSettings.server;
                            Port = _OldSmtpSettings.port.ToString();
                            Recipients = recipt.ToString();
                            Username = _OldSmtpSettings.username;
                            Password = _OldSmtpSettings.password;
                            Domain = _OldSmtpSettings.domain;
                            EnableSsl = _OldSmtpSettings.enableSsl;
                            UseDefaultCredentials = _OldSmtpSettings.useDefaultCredentials;
                            FromAddress = _OldSmtpSettings.fromAddress;
                            Subject = _OldSmtpSettings.subject;
                            // Raised explicitly because the Password setter raises only
                            // PropertyChanged.
                            OnPasswordChanged("Password");
                        });

                        // Returns true only when at least one settings object came back. A null or
                        // empty list sets errorMsg and falls through to false.
                        return true;
                    }
                    else
                        errorMsg = "Setting values are invalid.";
                }
                catch (Exception e)
                {
                    // The outer message is kept first. Wait wraps failures in an
                    // AggregateException, so the loop walks to the innermost exception; if that is
                    // an HPSMException, its ToString replaces the message.
                    errorMsg = e.Message;

                    while (e.InnerException != null)
                        e = e.InnerException;

                    var e2 = e as HPSMException;
                    if (e2 != null)
                        errorMsg = e2.ToString();
                }

                return false;
            });
        }

        /// <summary>
        /// Checks whether the current settings differ from the loaded ones.
        /// </summary>
        /// <returns></returns>
        public bool SettingChanged()
        {
            // Before a successful load there is nothing to compare, so no change is reported.
            if (_OldSmtpSettings == null)
                return false;

            //SMTP server
            if (_OldSmtpSettings.server != Server)
                return true;

            //SMTP port
            if (_OldSmtpSettings.port.ToString() != Port)
                return true;

            //UserCredentials
            if (_OldSmtpSettings.useDefaultCredentials != UseDefaultCredentials)
                return true;

            // The equality half always holds here, because differing flags already returned true.
            // So username, password and domain are compared only when both sides use explicit
            // credentials, and are ignored while default credentials are on.
            if ((_OldSmtpSettings.useDefaultCredentials == UseDefaultCredentials) && !UseDefaultCredentials)
            {
                //Username
                if (_OldSmtpSettings.username != Username)
                    return true;

                //Password
                if (_OldSmtpSettings.password != Password)
                    return true;

                //Domain
                if (_OldSmtpSettings.domain != Domain)
                    return true;
            }

            //Use SSL
            if (_OldSmtpSettings.enableSsl != EnableSsl)
                return true;

            //From
            if (_OldSmtpSettings.fromAddress != FromAddress)
                return true;

            //Subject
            if (_OldSmtpSettings.subject != Subject)
                return true;

            //recipents
            char[] separator = {' ', ',', ';', '\t'};
            // Uses the same split as verify and save. For example, "a; b" splits on space, comma,
            // semicolon and tab into "a", "", "b", and removing the empty parts leaves "a" and
            // "b".
            List<string> temp = new List<string>();
            temp.AddRange(Recipients.Split(separator));
            //Remove empty parts.
            var empty = temp.Where(l => string.IsNullOrEmpty(l)).ToList();
            if (empty.Count > 0)
                foreach (var todel in empty)
                    temp.Remove(todel);

            // Recipients are compared ignoring order. With equal counts, each stored name must occur
            // as often in the input, so "a,b" against a stored "a,a" reports a change.
            if (_OldSmtpSettings.recipients.Count != temp.Count)
                return true;

            // Each stored name is checked for an equal occurrence count. With equal totals this
            // means the same names in any order, so "b,a" against a stored "a,b" is no change.
            foreach (var recip in _OldSmtpSettings.recipients)
            {
                if (temp.Where(l => l == recip).Count() != _OldSmtpSettings.recipients.Where(l => l == recip).Count())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Without default credentials, the password state and the credential-only error list must
        /// also be clean. The general error list always counts.
        /// </summary>
        public bool AllSettingValidated()
        {
            bool allValidated = true;

            if (!UseDefaultCredentials)
            {
                allValidated &= IsPasswordValidate;
                allValidated &= (ValidationErrorsWithEnableDisable.Count == 0);
            }

            allValidated &= (ValidationErrors.Count == 0);

            return allValidated;
        }

        /// <summary>
        /// Checks presence only, not format. Username and password are required only without
        /// default credentials, and domain is never required.
        /// </summary>
        public bool AllDataInputted()
        {
            if (string.IsNullOrEmpty(Server))
                return false;

            if (string.IsNullOrEmpty(Port))
                return false;

            if(!UseDefaultCredentials)
            {
                if (string.IsNullOrEmpty(Username))
                    return false;

                if (string.IsNullOrEmpty(Password))
                    return false;
            }

            if (string.IsNullOrEmpty(FromAddress))
                return false;

            if (string.IsNullOrEmpty(Subject))
                return false;

            if (string.IsNullOrEmpty(Recipients))
                return false;

            return true;
        }

        /// <summary>
        /// Same busy-flag wrapper as GetSMTPSetting, around the test-mail request.
        /// </summary>
        public async Task<bool> VerifySMTPSetting()
        {
            IsAyncOperationRunning = true;
            var result = await VerifySMTPSettingAsync();
            IsAyncOperationRunning = false;
            return result;
        }

        /// <summary>
        /// Refills the working recipient list from the text, then sends a deep copy, so that
        /// cleaning and defaulting apply only to what is tested. The working list keeps any empty
        /// entries from the split.
        /// </summary>
        private Task<bool> VerifySMTPSettingAsync()
        {
            return Task<bool>.Factory.StartNew(() =>
            {
                char[] separator = { ' ', ',', ';', '\t' };
                _SmtpSettings.recipients.Clear();
                _SmtpSettings.recipients.AddRange(Recipients.Split(separator));

                try
                {
                    //This object is only used for verification.
                    //userCredentials will not be overwritted by the following code.
                    SmtpSettings toBeVerified = DeepClone.Copy(_SmtpSettings);

                    //Remove empty recipient;
                    var emptyRecipents = toBeVerified.recipients.Where(l => string.IsNullOrEmpty(l)).ToList();
                    if (emptyRecipents.Count > 0)
                        foreach (var recipient in emptyRecipents)
                        {
                            toBeVerified.recipients.Remove(recipient);
                        }

                    // With default credentials, the copy carries empty username, password and
                    // domain, while the edited values stay in the form.
                    if (toBeVerified.useDefaultCredentials)
                    {
                        toBeVerified.username = "";
                        toBeVerified.password = "";
                        toBeVerified.domain = "";
                    }

                    // Empty port text or a stored 0 is sent as 25. Non-numeric text sends
                    // whichever number the Port setter last stored.
                    if (String.IsNullOrEmpty(Port) || toBeVerified.port == 0)
                    {
                        toBeVerified.port = 25;
                    }
                    
                    var task = HPSMManager.Instance.VerifySMTPBeforeConfiguration(toBeVerified);
                    task.Wait();
                    var result = task.Result;
                    if (result != null)
                    {
                        // The status is compared with "Success" ignoring case. Any other status
                        // fails with the server's error message, or with a generic message when
                        // that is empty; a null result sets its own message.
                        if (result.status.Equals("Success", StringComparison.InvariantCultureIgnoreCase))
                        {
                            return true;
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(result.errorMessage))
                               errorMsg = "Failed to send test mail.";
                            else
                               errorMsg = result.errorMessage;
                            
                            return false;
                        }
                    }
                    else
                        errorMsg = "Test result is invalid.";
                }
                catch (Exception e)
                {
                    // Same exception unwrapping as the load: the outer message first, replaced by
                    // an innermost HPSMException's text when there is one.
                    errorMsg = e.Message;

                    while (e.InnerException != null)
                        e = e.InnerException;

                    var e2 = e as HPSMException;
                    if (e2 != null)
                        errorMsg = e2.ToString();
                }

                return false;
            });
        }

        /// <summary>
        /// Same busy-flag wrapper, around the save.
        /// </summary>
        public async Task<bool> UpdateSMTPSetting()
        {
            IsAyncOperationRunning = true;
            var result = await UpdateSMTPSettinggAsync();
            IsAyncOperationRunning = false;
            return result;
        }

        /// <summary>
        /// Unlike verify, this cleans the working object itself, so the saved list and the baseline
        /// list hold no empty recipients.
        /// </summary>
        private Task<bool> UpdateSMTPSettinggAsync()
        {
            return Task<bool>.Factory.StartNew(() =>
            {
                char[] separator = { ' ', ',', ';', '\t' };
                _SmtpSettings.recipients.Clear();
                _SmtpSettings.recipients.AddRange(Recipients.Split(separator));

                var empty = _SmtpSettings.recipients.Where(l => string.IsNullOrEmpty(l)).ToList();
                if (empty.Count > 0)
                    foreach (var todel in empty)
                        _SmtpSettings.recipients.Remove(todel);

                // With default credentials, username, password and domain are cleared through the
                // properties on the dispatcher thread. The view and the working object are
                // therefore both empty before sending, and PasswordChanged tells listeners the
                // password was reset.
                if (_SmtpSettings.useDefaultCredentials)
                {
                    _Dispatcher.Invoke(() =>
                    {
                        Username = "";
                        Password = "";
                        Domain = "";
                        OnPasswordChanged("Password");
                    });
                }

                // Both the shown text and the stored number become 25, which keeps
                // SettingChanged's text comparison equal after the save.
                if (String.IsNullOrEmpty(Port) || _SmtpSettings.port == 0)
                {
                    _Dispatcher.Invoke(() =>
                    {
                        Port = "25";
                    });
                    _SmtpSettings.port = 25;
                }

                try
                {
                    // The baseline is updated only after the update call finishes without
                    // throwing. If it fails, the baseline keeps its previous values, so the edits
                    // still count as changes.
                    HPSMManager.Instance.UpdateSMTPSettings(Id, _SmtpSettings).Wait();
                    _OldSmtpSettings.id = _SmtpSettings.id;
                    _OldSmtpSettings.server = _SmtpSettings.server;
                    _OldSmtpSettings.port = _SmtpSettings.port;
                    // Recipients are copied item by item instead of sharing the list object, so
                    // the next Clear in verify or save doesn't also empty the baseline.
                    _OldSmtpSettings.recipients.Clear();
                    foreach (var recip in _SmtpSettings.recipients)
                    {
                        _OldSmtpSettings.recipients.Add(recip);
                    }
                    _OldSmtpSettings.username = _SmtpSettings.username;
                    _OldSmtpSettings.password = _SmtpSettings.password;
                    _OldSmtpSettings.domain = _SmtpSettings.domain;
                    _OldSmtpSettings.enableSsl = _SmtpSettings.enableSsl;
                    _OldSmtpSettings.useDefaultCredentials = _SmtpSettings.useDefaultCredentials;
                    _OldSmtpSettings.fromAddress = _SmtpSettings.fromAddress;
                    _OldSmtpSettings.subject = _SmtpSettings.subject;
                    // The baseline now equals the working values, so SettingChanged returns false,
                    // and the view is told Save should turn off. This notification is raised from
                    // the worker thread.
                    OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsSaveButtonEnalbed));

                    return true;

                }
                catch (Exception e)
                {
                    // Same unwrapping as the other calls. On failure, errorMsg holds the message
                    // and the task returns false.
                    errorMsg = e.Message;

                    while (e.InnerException != null)
                        e = e.InnerException;

                    var e2 = e as HPSMException;
                    if (e2 != null)
                        errorMsg = e2.ToString();
                }

                return false;
            });
        }
    }

}
