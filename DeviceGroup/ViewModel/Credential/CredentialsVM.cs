/*
 * Gathers the seven credentials, loads them from the server and saves them back through
 * HPSMManager. Each call runs on a pool task that reports success as a bool and keeps any error
 * text for GetLastError. After a load, the credentials are rebuilt into a GlobalCredentials and
 * serialized as a baseline. IsSaveButtonEnalbed compares a fresh serialization with that baseline,
 * so undoing an edit disables saving again. Any property change on any credential re-raises
 * IsSaveButtonEnalbed. Saving can never be enabled before GetGlobalCredentialSetting has
 * succeeded, since the baseline stays null until then.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using IXVEVO.Hpsm.Web.SystemMgmt;
using IXVEVO.SCCM.Asset.ViewModel;
using IXVEVO.SCCM.HPSMInterface;
using Newtonsoft.Json;

namespace IXVEVO.SCCM.DeviceGroup.ViewModel.Credential
{
    /// <summary>
    /// The global credentials, loaded from and saved to the server through HPSMManager.
    /// </summary>
    public class CredentialsVM : ViewModelBase
    {
        /// <summary>
        /// Captured in the constructor; the load task posts its writes through it because the
        /// credentials raise PropertyChanged to bound views.
        /// </summary>
        private readonly Dispatcher _Dispatcher;

        private string errorMsg = "";

        // The settings as loaded, serialized, so that any edit can be told apart from them.
        private string loadedSettings;

        public SnmpV1ReadCredential SnmpV1ReadCredential { get; } = new SnmpV1ReadCredential();
        public SnmpV1ReadWriteCredential SnmpV1ReadWriteCredential { get; } = new SnmpV1ReadWriteCredential();
        public SnmpV3Credential SnmpV3Credential { get; } = new SnmpV3Credential();
        public EWSCredential EWSCredential { get; } = new EWSCredential();
        public FileSystemCredential FileSystemCredential { get; } = new FileSystemCredential();
        public PJLCredential PJLCredential { get; } = new PJLCredential();
        public BootLoaderCredential BootLoaderCredential { get; } = new BootLoaderCredential();

        /// <summary>
        /// The one list used by Build, the validity checks and the change hookup; a credential left
        /// out of it would never be loaded, stored or checked.
        /// </summary>
        private readonly CredentialBase[] allCredentials;

        /// <summary>
        /// Must be built on the UI thread: loaded values are written back through its dispatcher.
        /// </summary>
        public CredentialsVM()
        {
            _Dispatcher = Dispatcher.CurrentDispatcher;
            allCredentials = new CredentialBase[]
            {
                SnmpV1ReadCredential, SnmpV1ReadWriteCredential, SnmpV3Credential, EWSCredential,
                FileSystemCredential, PJLCredential, BootLoaderCredential
            };
            foreach (var credential in allCredentials)
                credential.PropertyChanged += (s, e) => OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsSaveButtonEnalbed));
        }

        /// <summary>
        /// Something differs from what was loaded, and every rule holds.
        /// </summary>
        public bool IsSaveButtonEnalbed =>
            loadedSettings != null && JsonConvert.SerializeObject(Build()) != loadedSettings
            && AllSettingValidated() && AllEmptyValueOK();

        public bool AllSettingValidated()
        {
            return allCredentials.All(c => c.IsValid);
        }

        public bool AllEmptyValueOK()
        {
            return allCredentials.All(c => c.IsFilled);
        }

        /// <summary>
        /// Returns the error kept by the last failed call and clears it, so a second call gives "".
        /// </summary>
        public string GetLastError()
        {
            string toReturn = errorMsg;
            errorMsg = "";
            return toReturn;
        }

        /// <summary>
        /// Each credential writes only its own fields into a fresh object, so any field no
        /// credential stores keeps its GlobalCredentials default.
        /// </summary>
        private GlobalCredentials Build()
        {
            var settings = new GlobalCredentials();
            foreach (var credential in allCredentials)
                credential.Store(settings);
            return settings;
        }

        public Task<bool> GetGlobalCredentialSetting()
        {
            return Task<bool>.Factory.StartNew(() =>
            {
                try
                {
                    var task = HPSMManager.Instance.GetGlobalCredentials();
                    // Blocks this pool thread until the GET finishes; a failure surfaces as an
                    // AggregateException, which KeepError unwraps.
                    task.Wait();
                    // Invoke is synchronous, so the values, the baseline and the notification are
                    // all in place before the task returns true.
                    _Dispatcher.Invoke(() =>
                    {
                        foreach (var credential in allCredentials)
                            credential.Load(task.Result);
                        // Built from the credentials rather than the raw answer, so the baseline
                        // holds the null-to-empty values they actually keep.
                        loadedSettings = JsonConvert.SerializeObject(Build());
                        OnPropertyChanged(MemberInfoGetting.GetMemberName(() => IsSaveButtonEnalbed));
                    });
                    return true;
                }
                catch (Exception e)
                {
                    KeepError(e);
                    return false;
                }
            });
        }

        public Task<bool> SetGlobalCredentialSetting()
        {
            return Task<bool>.Factory.StartNew(() =>
            {
                try
                {
                    // The baseline is not updated after a save, so saving stays enabled until the
                    // next load.
                    HPSMManager.Instance.SetGlobalCredentials(Build()).Wait();
                    return true;
                }
                catch (Exception e)
                {
                    KeepError(e);
                    return false;
                }
            });
        }

        /// <summary>
        /// The outer message, or the innermost HPSMException's text where there is one.
        /// </summary>
        private void KeepError(Exception e)
        {
            // Walks to the innermost exception. When that is not an HPSMException, the outer
            // message stays: a JsonException inside the AggregateException from Wait leaves the
            // aggregate's generic message.
            errorMsg = e.Message;
            while (e.InnerException != null)
                e = e.InnerException;
            if (e is HPSMException)
                errorMsg = e.ToString();
        }
    }
}
