/*
 * View model for the global credentials page. It wraps a CredentialsVM and brackets its
 * asynchronous get and set calls with the parent window's busy flag. After a load it raises a
 * separate PasswordChanged event, distinct from PropertyChanged, with the name "Password", so
 * listeners can refresh after the credentials arrive.
 */
using IXVEVO.SCCM.Asset.ViewModel;
using IXVEVO.SCCM.DeviceGroup.ViewModel.Credential;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace IXVEVO.SCCM.Setting.ViewModel
{
    public class GlobalCredentialSettingVM: MainViewVM
    {
        private CredentialsVM credentialVM;
        readonly Dispatcher _Dispatcher;

        private bool isLogined;
        public CredentialsVM CredentialVM
        {
            get 
            { 
                return this.credentialVM; 
            }
            set 
            { 
                this.credentialVM = value; 
            }
        }

        public bool IsLogined
        {
            get 
            {
                return this.isLogined;
            }
            set
            {
                this.isLogined = value;
                this.OnPropertyChanged("IsLogined");
            }
        }
        public event PropertyChangedEventHandler PasswordChanged;

        protected void OnPasswordChanged(string name)
        {
            // The handler is copied to a local, so an unsubscribe between the null check and the
            // call cannot leave it null.
            PropertyChangedEventHandler handler = PasswordChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }   

        public GlobalCredentialSettingVM()
        {
            _Dispatcher = Dispatcher.CurrentDispatcher;
        }

        public GlobalCredentialSettingVM(string viewLabel, SettingWindowVM parent, ViewModelType vmtype): this()
        {
            this.ViewLabel = viewLabel;
            this.ParentVM = parent;
            this._vmType = vmtype;            
            // Created only here; both async methods below call through this instance.
            this.credentialVM = new CredentialsVM();

        }

        public async Task<bool> GetGlobalCredentialSettingAsync()
        {
            IsAyncOperationRunning = true;
            bool result = await this.CredentialVM.GetGlobalCredentialSetting();
            // Raised after the load completes and before the busy flag clears.
            this.OnPasswordChanged("Password");
            IsAyncOperationRunning = false;
            return result;
        }

        public async Task<bool> SetGolbalCredentialSettingAsync()
        {
            IsAyncOperationRunning = true;
            bool result = await this.CredentialVM.SetGlobalCredentialSetting();
            IsAyncOperationRunning = false;
            return result;
        }
    }
}
