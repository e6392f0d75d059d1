/*
 * View model for the general settings page. It holds an editable server URL and login label loaded
 * from ApplicationDataManager, and it decides when the test and save buttons are enabled. Setting
 * SM_URL hides the result mark and recomputes both button flags against SM_URL_ORG, the last
 * loaded or saved URL. Validation errors reported by the view through OnValidationError go into a
 * collection, and each change to it re-raises the gated button and status notifications. The test
 * command runs TestConnectionHPSM on a worker task, and SignOut runs the HPSMManager sign-out the
 * same way. Flag setters write their fields through the dispatcher captured at construction, so
 * they can be called from those tasks.
 */
using IXVEVO.SCCM.Asset;
using IXVEVO.SCCM.Asset.Log;
using IXVEVO.SCCM.Asset.ViewModel;
using IXVEVO.SCCM.HPSMInterface;
using IXVEVO.SCCM.Setting.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace IXVEVO.SCCM.Setting.ViewModel
{
    public class GeneralSettingVM : MainViewVM
    {
        private string _SM_URL = "";
        /// <summary>
        /// Baseline for the save button: the URL counts as changed only while it differs from this
        /// value, which LoadSettingInfo and SaveSMUrl set.
        /// </summary>
        private string _SM_URL_ORG;
        private string _SM_LOGINID = "";
        private bool _IsSaveButtonEnable;
        private bool _IsAyncTestConnectionRunning;
        private bool _IsResultMarkVisible;
        private bool _TestStatus;
        private bool _IsEnableTestButton;

        private bool _IsEnableSignOutButton;

        /// <summary>
        /// Dispatcher of the thread that constructed the object; every flag setter below runs its
        /// field write on it.
        /// </summary>
        readonly Dispatcher _Dispatcher;
        private ObservableCollection<ValidationError> _ValidationErrors = new ObservableCollection<ValidationError>();

        public string SM_URL_ORG
        { get { return _SM_URL_ORG; } set { _SM_URL_ORG = value; } }

        public string SM_URL
        {
            get
            {
                return _SM_URL;
            }
            set
            {
                _SM_URL = value;
                OnPropertyChanged("SM_URL");
                IsResultMarkVisible = false;
                // Test needs only a non-empty URL; the getter adds the validation-error gate.
                IsEnableTestButton = !String.IsNullOrEmpty(_SM_URL);
                // Reads the IsEnableTestButton getter, so save also requires no validation errors.
                // For example, with SM_URL_ORG "localhost", typing "srv:8443" enables save, and
                // typing "localhost" again disables it.
                IsSaveButtonEnable = IsEnableTestButton && (_SM_URL != (SM_URL_ORG));
            }
        }

        public String SM_LOGINID
        {
            get
            {
                return _SM_LOGINID;
            }
            set
            {
                _SM_LOGINID = value;
                OnPropertyChanged("SM_LOGINID");
            }
        }

        /// <summary>
        /// Assigned only by the three-argument constructor; the parameterless one leaves it null.
        /// </summary>
        public ICommand testCommand { get; private set; }

        public bool IsSaveButtonEnable
        {
            get
            {
                // The stored flag alone is not enough: any validation error or an empty URL keeps
                // save disabled.
                return (ValidationErrors.Count == 0) && !string.IsNullOrEmpty(SM_URL) &&_IsSaveButtonEnable;
            }
            set
            {
                // Invoke blocks until the write has run on the dispatcher thread, so the
                // notification below sees the new value.
                _Dispatcher.Invoke(() => _IsSaveButtonEnable = value);
                OnPropertyChanged("IsSaveButtonEnable");
            }
        }

        public bool IsAyncTestConnectionRunning
        {
            get
            {
                return _IsAyncTestConnectionRunning;
            }
            set
            {
                _Dispatcher.Invoke(() => _IsAyncTestConnectionRunning = value);
                OnPropertyChanged("IsAyncTestConnectionRunning");
            }
        }

        public bool IsResultMarkVisible
        {
            get
            {
                return _IsResultMarkVisible;
            }
            set
            {
                _Dispatcher.Invoke(() => _IsResultMarkVisible = value);
                OnPropertyChanged("IsResultMarkVisible");
            }
        }

        public bool TestStatus
        {
            get
            {
                // Reads false while any validation error exists, even after a successful test.
                return _TestStatus && ValidationErrors.Count == 0;
            }
            set
            {
                _TestStatus = value;
                OnPropertyChanged("TestStatus");
            }
        }

        public bool IsEnableTestButton
        {
            get
            {
                return (ValidationErrors.Count == 0) && !string.IsNullOrEmpty(SM_URL) && _IsEnableTestButton;
            }
            set
            {
                _Dispatcher.Invoke(() => _IsEnableTestButton = value);
                OnPropertyChanged("IsEnableTestButton");
            }
        }

        public bool IsEnableSignOutButton
        {
            get
            {
                return _IsEnableSignOutButton;
            }
            set
            {
                _Dispatcher.Invoke(() => _IsEnableSignOutButton = value);
                OnPropertyChanged("IsEnableSignOutButton");
            }
        }

        public GeneralSettingVM()
        {
            _Dispatcher = Dispatcher.CurrentDispatcher;
            // Keeps the three error-gated getters in step with the error list from the start.
            _ValidationErrors.CollectionChanged += On_ErrorList_Changed;
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="viewLabel"> name of the viewmodel used for navigation button and viewname</param>
        public GeneralSettingVM(string viewLabel, SettingWindowVM parent, ViewModelType vmtype) : this()
        {
            this.ViewLabel = viewLabel;
            this.ParentVM = parent;
            this._vmType = vmtype;

            // Hides the old result and disables the test button before the test starts, then
            // restores both after it finishes. The test button's getter still applies the error
            // and empty-URL gates.
            this.testCommand = new DelegateCommand(async (o) =>
            {
                IsResultMarkVisible = false;
                IsEnableTestButton = false;
                IsAyncTestConnectionRunning = true;
                await TestConnectionHPSM();
                IsAyncTestConnectionRunning = false;
                IsResultMarkVisible = true;
                IsEnableTestButton = true;
            });
         
        }

        public ObservableCollection<ValidationError> ValidationErrors => _ValidationErrors;

        /// <summary>
        /// Load data and initialize declaration for this class and view
        /// </summary>
        public void LoadSettingInfo()
        {
            // The chained assignment sets _SM_URL_ORG first, so the SM_URL setter sees equal
            // values and leaves save disabled.
            this.SM_URL = _SM_URL_ORG = ApplicationDataManager.Instance.HPSM_Server_URL;
            this.SM_LOGINID = ApplicationDataManager.Instance.HPSM_Username;
            string token = ApplicationDataManager.Instance.HPSM_Token;

            //If empty then initialize with default values.
            if(string.IsNullOrEmpty(this.SM_URL))
            {
                // With no stored URL, the URL becomes "localhost" while the baseline stays empty,
                // so save becomes enabled for the default.
                _Dispatcher.Invoke(new Action(() =>
                {
                    this.SM_URL = "localhost";
                    this.SM_LOGINID = "Not logged in";
                }));
            }
            
            // With the sign-out button disabled or no token, the label is forced to "Not logged
            // in". "Unknown" is used only when a token exists, the button is enabled and no name
            // is stored.
            if (string.IsNullOrEmpty(this.SM_LOGINID) && this.IsEnableSignOutButton && !string.IsNullOrEmpty(token))
            {
                this.SM_LOGINID = "Unknown";
            }
            else if(!this.IsEnableSignOutButton || string.IsNullOrEmpty(token))
            {
                this.SM_LOGINID = "Not logged in";
            }
        }

        public void SaveSMUrl()
        {
            ApplicationDataManager.Instance.HPSM_Server_URL = SM_URL;
            ApplicationDataManager.Instance.SaveConfig();
            // Resets the baseline to the value just persisted.
            SM_URL_ORG = ApplicationDataManager.Instance.HPSM_Server_URL;
        }

        public bool ValidateIPv4(string ipString)
        {
            byte tempForParsing;

            if (String.IsNullOrWhiteSpace(ipString))
            {
                return false;
            }

            string[] splitValues = ipString.Split('.');
            if (splitValues.Length != 4)
            {
                return false;
            }

            return splitValues.All(r => byte.TryParse(r, out tempForParsing));
        }

        public Task<bool> TestConnectionHPSM()
        {
            // The URL is read before the task starts, so later edits do not affect a running test.
            // 7637 is the port used when none is given.
            string strIpHostName = this.SM_URL;
            int nPort = 7637;
            return Task<bool>.Factory.StartNew(() =>
            { 
                // Splits "host:port" or "host port" into words. For example, "srv:8443" gives
                // ["srv","8443"], so the host is srv and the port 8443. Any other word count keeps
                // the whole string as host with the default port.
                char[] delimiterChars = { ' ', ':', '\t' };
                List<string> words = new List<string>();
                words.AddRange(strIpHostName.Split(delimiterChars));

                List<string> list = words.Where(r => (String.IsNullOrEmpty(r))).ToList();

                // Removes the empty, but not null, array elements
                if (list.Count > 0)
                {
                    // List.Remove drops one occurrence per call, and the list holds one entry per
                    // empty word, so every empty word is removed.
                    foreach (string s in list)
                    {
                        words.Remove(s);
                    }
                }

                int outPort;

                if (words.Count == 2 && Int32.TryParse(words[1], out outPort))
                {
                    strIpHostName = words[0];
                    nPort = outPort;
                }

                Logger.I("[TestConnectionHPSM] Test connection dest : {0}:{1}", strIpHostName, nPort);

                HttpWebResponse response = null;

                try
                {
                    Uri uriTestUrl = new Uri("https://" + strIpHostName + ":" + nPort.ToString() +
                        "/api/v1/signout");

                    // The body and header carry a fixed token the server cannot accept, so a 401
                    // reply shows the endpoint is reachable without real credentials.
                    string tokenBody =  "{\"tokenType\":\"Bearer\",\"token\":\"invalidtokenused\",\"tokenUsageType\":\"Access\"}";

                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(tokenBody);


                    Logger.I("[TestConnectionHPSM] Test connection SM URL={0}", uriTestUrl);

                    HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(uriTestUrl);
                    httpWebRequest.Method = "POST";
                    httpWebRequest.Timeout = 30000;
                    httpWebRequest.Accept = "application/json";
                    httpWebRequest.PreAuthenticate = true;

                    httpWebRequest.Headers.Add("Authorization", "Bearer invalidtokenused");

                    httpWebRequest.ContentType = "application/json";
                    httpWebRequest.ContentLength = bytes.Length;

                    Task<Stream> requestStream = httpWebRequest.GetRequestStreamAsync();
                    // Blocking here is confined to the worker task started above.
                    requestStream.Wait();


                    requestStream.Result.Write(bytes, 0, bytes.Length);
                    requestStream.Result.Close();

                    Logger.W("[TestConnectionHPSM] Test connection requested by siginout api");
                    // HttpWebRequest throws WebException for non-success status codes, so a 401
                    // arrives in the catch below rather than here.
                    response = (HttpWebResponse)httpWebRequest.GetResponse();

                    StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.Default);
                    reader.ReadToEnd();
                    reader.Close();
                }
                catch (WebException e)
                {
                    // A 401 counts as success. Any other status, or no response at all (for
                    // example a timeout or an unresolved name), counts as failure.
                    response = e.Response as HttpWebResponse;
                    if (response != null)
                    {
                        Logger.W("[TestConnectionHPSM] Test connection response - {0}", response.StatusCode);

                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            this.TestStatus = true;
                            return true;
                        }
                    }

                    this.TestStatus = false;
                    Logger.W("[TestConnectionHPSM] Test connection response return fasle");
                    // Re-raises the SM_URL notification so anything bound to the URL refreshes
                    // after a failed test.
                    this.OnPropertyChanged(ViewModelBase.MemberInfoGetting.GetMemberName(() => this.SM_URL));
                    return false;
                }
                catch
                {
                    // Any other exception, such as a URI built from a malformed host, also reports
                    // failure.
                    Logger.W("[TestConnectionHPSM] Test connection response exception(not httpexception ");
                    this.TestStatus = false;
                    this.OnPropertyChanged(ViewModelBase.MemberInfoGetting.GetMemberName(() => this.SM_URL));
                    return false;
                }
                finally
                {
                    // Runs on every path, including the early 401 return, so the response is
                    // always released.
                    if (response!=null)
                        response.Close();
                }
                // Reached only when the request completed with a success status.
                this.TestStatus = true;
                return true;
                
            });
            
        }

        private void On_ErrorList_Changed(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // All three getters include ValidationErrors.Count, so they must be re-notified
            // whenever the list changes.
            OnPropertyChanged(ViewModelBase.MemberInfoGetting.GetMemberName(() => this.IsEnableTestButton));
            OnPropertyChanged(ViewModelBase.MemberInfoGetting.GetMemberName(() => this.IsSaveButtonEnable));
            OnPropertyChanged(ViewModelBase.MemberInfoGetting.GetMemberName(() => this.TestStatus));

        }

        public void OnValidationError(object sender, ValidationErrorEventArgs e)
        {
            // Any action other than Added is treated as a removal.
            if (e.Action == ValidationErrorEventAction.Added)
            {
                ValidationErrors.Add(e.Error);
            }
            else
            {
                ValidationErrors.Remove(e.Error);
            }
        }

        public Task<string> GetHPSMIp()
        {
            // Looks up the address through the SMS provider on a worker task. Any exception is
            // caught and the empty string is returned.
            return Task<string>.Factory.StartNew(() =>
            {
                SMSProvider sMSProvider = new SMSProvider();
                string hpsmIp = "";
                try
                {
                    sMSProvider.GetSMSProviderInfo();
                    ManagementScope managementScope = sMSProvider.Connect();
                    hpsmIp = sMSProvider.FindHPSMIp(managementScope);
                }
                catch (Exception e)
                {
                    Exception ex = e;

                    while (ex.InnerException != null)
                    {
                        ex = ex.InnerException;
                    }

                    if (ex != null)
                    {
                        ex.ToString();
                    }

                }
                return hpsmIp;
            });
        }

        

        public async Task<bool> SignOut()
        {
            // This flag lives on the parent window, so the whole window shows busy during
            // sign-out.
            IsAyncOperationRunning = true;
            bool result = await SignOutAsync();
            IsAyncOperationRunning = false;
            return result;
        }

        private Task<bool> SignOutAsync()
        {
            return Task<bool>.Factory.StartNew(() =>
            {
                try
                {
                    // After signing out, the state is re-checked against the server. The method
                    // returns true only when the server no longer reports a login.
                    HPSMManager.Instance.SignOut().Wait();
                    var task = HPSMManager.Instance.isAuthenticated(HPSMInfo.Instance.HPSM_URL);
                    task.Wait();
                    bool isLoggedin = task.Result;
                    // UI-bound properties are updated on the captured dispatcher. The label is
                    // reset to "Not logged in" whatever the check returned.
                    _Dispatcher.Invoke(new Action(() =>
                    {
                        IsEnableSignOutButton = isLoggedin;
                        SM_LOGINID = "Not logged in";
                    }));
                    return (!isLoggedin);
                }
                catch (Exception ex)
                {
                    // errorMsg keeps the outer message, or the innermost exception's text when
                    // that is an HPSMException. Callers read it once through GetLastError.
                    errorMsg = ex.Message;
                    while (ex.InnerException != null)
                    {
                        ex = ex.InnerException;
                    }
                    HPSMException e = ex as HPSMException;
                    if (e != null)
                    {
                        errorMsg = e.ToString();
                    }
                    // Even after a failure, the real login state decides the sign-out button and
                    // the result.
                    var task = HPSMManager.Instance.isAuthenticated(HPSMInfo.Instance.HPSM_URL);
                    task.Wait();
                    bool isLoggedin = task.Result;
                    _Dispatcher.Invoke(new Action(() =>
                    {
                        IsEnableSignOutButton = isLoggedin;
                        SM_LOGINID = "Not logged in";
                    }));
                    return (!isLoggedin);
                }
                
            });
        }
    }

}
