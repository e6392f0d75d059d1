/*
 * View model for the settings window. Its constructor builds three pages and passes itself to each
 * as parent, so the window owns the single busy flag that every page reads and writes. The order
 * of the Add calls sets the order of the navigation menu.
 */
using IXVEVO.SCCM.Asset.ViewModel;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace IXVEVO.SCCM.Setting.ViewModel
{
    public class SettingWindowVM : ViewModelBase
    {
        private bool _IsAyncOperationRunning;
        readonly Dispatcher _Dispatcher;

        private bool isClosedWindow;
        public bool IsAyncOperationRunning
        {
            get
            {
                return _IsAyncOperationRunning;
            }
            set
            {
                // The write runs through the dispatcher captured in the constructor, so pages can
                // set the flag from worker tasks.
                _Dispatcher.Invoke(() => _IsAyncOperationRunning = value);
                OnPropertyChanged("IsAyncOperationRunning");
            }
        }

        /// <summary>
        /// collections of viewmodels that are displayed on the navigation menu panel
        /// </summary>
        public ObservableCollection<MainViewVM> MainViewModelList { get; private set; }
        /// <summary>
        /// Plain field with no change notification; pages read it through IsClosedParentWindow.
        /// </summary>
        public bool IsClosedWindow
        {
            get
            {
                return isClosedWindow;
            }
            set
            {
                isClosedWindow = value;
            }
        }

        public SettingWindowVM()
        {
            _Dispatcher = Dispatcher.CurrentDispatcher;
            // The dispatcher and the list must both exist before the pages are created, because
            // each page is given this object as its parent.
            MainViewModelList = new ObservableCollection<MainViewVM>();
            MainViewModelList.Add(new GeneralSettingVM("General", this, ViewModelType.SET_GENERAL));
            MainViewModelList.Add(new AutomatedEmailVM("Automated Email", this, ViewModelType.SET_EMAIL));
            MainViewModelList.Add(new GlobalCredentialSettingVM("Global Credentials", this, ViewModelType.SET_CREDENTIAL));
        }
    }
}
