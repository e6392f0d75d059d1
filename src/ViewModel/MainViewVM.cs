/*
 * Base class for each settings page. It carries the navigation label, the page type, the parent
 * window link, an enable flag and a last-error string. The busy flag and the closed-window state
 * are not stored here; they pass through to ParentVM, so ParentVM must be set before either is
 * used.
 */
using IXVEVO.SCCM.Asset.ViewModel;

namespace IXVEVO.SCCM.Setting.ViewModel
{
    public class MainViewVM : ViewModelBase
    {
        private string _ViewName;
        protected ViewModelType _vmType;
        private SettingWindowVM _ParentVM;

        /// <summary>
        /// name of viewmodel used as property from button of navigation menu and also to mapped view to viewmodel
        /// </summary>
        public string ViewLabel { get { return _ViewName; } set { _ViewName = value; OnPropertyChanged("ViewLabel"); } }
        /// <summary>
        /// Read-only to callers; derived constructors set it through _vmType.
        /// </summary>
        public ViewModelType vmType { get { return _vmType; } }

        public SettingWindowVM ParentVM
        {
            get
            {
                return _ParentVM;
            }
            set
            {
                _ParentVM = value;
            }
        }

        private bool isEnable = true;
        public bool IsEnable
        {
            get
            {
                return this.isEnable;
            }
            set
            {
                this.isEnable = value;
                OnPropertyChanged("IsEnable");
            }
        }

        /// <summary>
        /// Filled by derived pages when an operation fails.
        /// </summary>
        protected string errorMsg = "";
        public MainViewVM()
        {
        }

        public string GetLastError()
        {
            // Returns the message and clears it, so each error is reported only once.
            string toReturn = errorMsg;
            errorMsg = "";
            return toReturn;
        }

        public bool IsAyncOperationRunning
        {
            get
            {
                // Every page shares the parent's single flag, so a busy page marks the whole
                // window busy.
                return ParentVM.IsAyncOperationRunning;
            }
            set
            {
                ParentVM.IsAyncOperationRunning = value;
            }
        }

        public bool IsClosedParentWindow
        {
            get
            {
                return ParentVM.IsClosedWindow;
            }
        }
    }
}
