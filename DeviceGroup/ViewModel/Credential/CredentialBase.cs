/*
 * Each subclass holds one global credential as a view model. It maps its enabled flag and secret
 * to a pair of GlobalCredentials fields in Load and Store. It exposes the secret under its own
 * property name, with a Notify…Validaton method that the view calls with its check result. Load
 * sets WasEnabled, which stays fixed until the next Load, so IsFilled can tell a newly enabled
 * credential from one already enabled on the server. IsValid and IsFilled both pass any disabled
 * credential, whatever its secret. Every setter raises PropertyChanged, which CredentialsVM
 * listens to in order to refresh its save button.
 */
using IXVEVO.Hpsm.Web.SystemMgmt;
using IXVEVO.SCCM.Asset.ViewModel;

namespace IXVEVO.SCCM.DeviceGroup.ViewModel.Credential
{
    /// <summary>
    /// One of the global credentials: an enabled flag and a secret that the view confirms in two
    /// boxes. The server never sends the secret back, so it is empty after loading.
    /// </summary>
    public abstract class CredentialBase : ViewModelBase
    {
        private bool isEnabled;
        /// <summary>
        /// Starts true, so a credential nobody has typed into counts as valid until the view
        /// reports otherwise.
        /// </summary>
        private bool isPasswordValid = true;
        /// <summary>
        /// The empty default keeps Filled false before any load.
        /// </summary>
        private string secret = "";

        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// The view's last check of the secret and its confirmation.
        /// </summary>
        public bool IsPasswordValid
        {
            get => isPasswordValid;
            protected set
            {
                isPasswordValid = value;
                OnPropertyChanged("IsPasswordValid");
            }
        }

        protected string Secret
        {
            get => secret;
            set
            {
                secret = value;
                OnPropertyChanged("Secret");
            }
        }

        /// <summary>
        /// Whether the credential was enabled as loaded from the server.
        /// </summary>
        internal bool WasEnabled { get; private set; }

        internal abstract void Load(GlobalCredentials settings);

        internal abstract void Store(GlobalCredentials settings);

        /// <summary>
        /// IsEnabled and WasEnabled are set together, so a freshly loaded credential reads as
        /// unchanged. Mapping null to "" means the secret is never null after loading.
        /// </summary>
        protected void Load(bool enabled, string storedSecret)
        {
            IsEnabled = WasEnabled = enabled;
            Secret = storedSecret ?? "";
        }

        /// <summary>
        /// SnmpV3Credential overrides this and Filled to add its own checks; the base uses only the
        /// view's reported check of the secret.
        /// </summary>
        protected virtual bool Validated => IsPasswordValid;

        /// <summary>
        /// Example for IsFilled: a credential loaded disabled (WasEnabled false) and then switched
        /// on with an empty secret gives false, which blocks saving. One loaded enabled and left
        /// with its empty secret gives true.
        /// </summary>
        protected virtual bool Filled => !string.IsNullOrEmpty(Secret);

        /// <summary>
        /// A disabled credential is valid even after a failed check, so switching it off clears the
        /// error.
        /// </summary>
        internal bool IsValid => !IsEnabled || Validated;

        /// <summary>
        /// A credential enabled now but not on the server must bring its secret; one enabled on the
        /// server keeps the stored secret when left empty.
        /// </summary>
        internal bool IsFilled => !IsEnabled || WasEnabled || Filled;
    }

    public class SnmpV1ReadCredential : CredentialBase
    {
        /// <summary>
        /// Reads and writes the shared Secret, so the change is reported under the name "Secret",
        /// not under this property's name.
        /// </summary>
        public string ReadCommPassword { get => Secret; set => Secret = value; }

        /// <summary>
        /// Feeds IsPasswordValid and, through Validated, IsValid.
        /// </summary>
        public void NotifyReadCommPasswordValidaton(bool valid) => IsPasswordValid = valid;

        internal override void Load(GlobalCredentials settings) => Load(settings.snmpV1ReadEnabled, settings.snmpV1ReadCommunity);

        /// <summary>
        /// Writes the secret as held, so an enabled credential left empty sends an empty string,
        /// and a disabled one still sends whatever was typed.
        /// </summary>
        internal override void Store(GlobalCredentials settings)
        {
            settings.snmpV1ReadEnabled = IsEnabled;
            settings.snmpV1ReadCommunity = Secret;
        }
    }

    /// <summary>
    /// Same pattern as SnmpV1ReadCredential, for the SNMPv1 read-write enabled flag and community.
    /// </summary>
    public class SnmpV1ReadWriteCredential : CredentialBase
    {
        public string ReadWriteCommPassword { get => Secret; set => Secret = value; }

        public void NotifyReadWriteCommPasswordValidaton(bool valid) => IsPasswordValid = valid;

        internal override void Load(GlobalCredentials settings) => Load(settings.snmpV1ReadWriteEnabled, settings.snmpV1ReadWriteCommunity);

        internal override void Store(GlobalCredentials settings)
        {
            settings.snmpV1ReadWriteEnabled = IsEnabled;
            settings.snmpV1ReadWriteCommunity = Secret;
        }
    }

    /// <summary>
    /// Same pattern, for the EWS flag and admin password; FileSystem, PJL and BootLoader below
    /// follow it too.
    /// </summary>
    public class EWSCredential : CredentialBase
    {
        public string EWSPassword { get => Secret; set => Secret = value; }

        public void NotifyEWSPasswordValidaton(bool valid) => IsPasswordValid = valid;

        internal override void Load(GlobalCredentials settings) => Load(settings.ewsEnabled, settings.ewsAdminPassword);

        internal override void Store(GlobalCredentials settings)
        {
            settings.ewsEnabled = IsEnabled;
            settings.ewsAdminPassword = Secret;
        }
    }

    public class FileSystemCredential : CredentialBase
    {
        public string FilePassword { get => Secret; set => Secret = value; }

        public void NotifyFilePasswordValidaton(bool valid) => IsPasswordValid = valid;

        internal override void Load(GlobalCredentials settings) => Load(settings.fileSystemEnabled, settings.fileSystemPassword);

        internal override void Store(GlobalCredentials settings)
        {
            settings.fileSystemEnabled = IsEnabled;
            settings.fileSystemPassword = Secret;
        }
    }

    public class PJLCredential : CredentialBase
    {
        public string PJLPassword { get => Secret; set => Secret = value; }

        public void NotifyPJLPasswordValidaton(bool valid) => IsPasswordValid = valid;

        internal override void Load(GlobalCredentials settings) => Load(settings.pjlEnabled, settings.pjlPassword);

        internal override void Store(GlobalCredentials settings)
        {
            settings.pjlEnabled = IsEnabled;
            settings.pjlPassword = Secret;
        }
    }

    public class BootLoaderCredential : CredentialBase
    {
        public string BootPassword { get => Secret; set => Secret = value; }

        public void NotifyBootPasswordValidaton(bool valid) => IsPasswordValid = valid;

        internal override void Load(GlobalCredentials settings) => Load(settings.bootloaderEnabled, settings.bootloaderPassword);

        internal override void Store(GlobalCredentials settings)
        {
            settings.bootloaderEnabled = IsEnabled;
            settings.bootloaderPassword = Secret;
        }
    }
}
