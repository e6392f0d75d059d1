/*
 * Extends the base credential with a user name, a privacy passphrase and the two protocol choices,
 * so SNMPv3 needs three filled texts and three passing checks instead of one. The authentication
 * passphrase uses the base's Secret and IsPasswordValid. The privacy passphrase has its own
 * validity flag. The view forwards the user-name box's binding errors into ValidationErrors. Load
 * and Store copy all six fields to and from GlobalCredentials, and the overrides of Validated and
 * Filled combine them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using IXVEVO.Hpsm.Web.SystemMgmt;

namespace IXVEVO.SCCM.DeviceGroup.ViewModel.Credential
{
    /// <summary>
    /// SNMPv3: a user name, an authentication passphrase (the base's secret) and a privacy
    /// passphrase, each passphrase with its protocol.
    /// </summary>
    public class SnmpV3Credential : CredentialBase
    {
        private string userName = "";
        private string privacyPassword = "";
        /// <summary>
        /// Kept exactly as the server sent them, null included; unlike the texts, they are not
        /// mapped to "" and not checked against AuthProtocols or PrivacyProtocols.
        /// </summary>
        private string authProtocol;
        private string privacyProtocol;
        private bool isPrivacyPasswordValid = true;

        public List<string> AuthProtocols { get; } = new List<string> { "MD5", "SHA" };

        public List<string> PrivacyProtocols { get; } = new List<string> { "DES", "AES" };

        public string UserName
        {
            get => userName;
            set
            {
                userName = value;
                OnPropertyChanged("UserName");
            }
        }

        public string V3AuthPassword { get => Secret; set => Secret = value; }

        public string V3PrivacyPassword
        {
            get => privacyPassword;
            set
            {
                privacyPassword = value;
                OnPropertyChanged("V3PrivacyPassword");
            }
        }

        public string AuthProtocol
        {
            get => authProtocol;
            set
            {
                authProtocol = value;
                OnPropertyChanged("AuthProtocol");
            }
        }

        public string PrivacyProtocol
        {
            get => privacyProtocol;
            set
            {
                privacyProtocol = value;
                OnPropertyChanged("PrivacyProtocol");
            }
        }

        public bool IsPrivacyPasswordValid
        {
            get => isPrivacyPasswordValid;
            private set
            {
                isPrivacyPasswordValid = value;
                OnPropertyChanged("IsPrivacyPasswordValid");
            }
        }

        /// <summary>
        /// A non-empty list makes Validated false, even when both passphrases pass their checks.
        /// </summary>
        public ObservableCollection<ValidationError> ValidationErrors { get; } = new ObservableCollection<ValidationError>();

        public void NotifyV3AuthPasswordValidaton(bool valid) => IsPasswordValid = valid;

        public void NotifyV3PrivacyPasswordValidaton(bool valid) => IsPrivacyPasswordValid = valid;

        /// <summary>
        /// The view forwards the user-name box's validation errors here.
        /// </summary>
        public void OnValidationError(object sender, ValidationErrorEventArgs e)
        {
            // Removing an error that is not in the list does nothing.
            if (e.Action == ValidationErrorEventAction.Added)
                ValidationErrors.Add(e.Error);
            else
                ValidationErrors.Remove(e.Error);
            // Raised by hand because CredentialsVM listens only to this object's PropertyChanged,
            // not to the collection's own events.
            OnPropertyChanged("ValidationErrors");
        }

        internal override void Load(GlobalCredentials settings)
        {
            // The base Load sets IsEnabled, WasEnabled and the authentication passphrase first.
            Load(settings.snmpV3Enabled, settings.snmpV3AuthPassphrase);
            V3PrivacyPassword = settings.snmpV3PrivacyPassphrase ?? "";
            UserName = settings.snmpV3UserName ?? "";
            AuthProtocol = settings.snmpV3AuthProtocol;
            PrivacyProtocol = settings.snmpV3PrivacyProtocol;
        }

        internal override void Store(GlobalCredentials settings)
        {
            settings.snmpV3Enabled = IsEnabled;
            settings.snmpV3UserName = UserName;
            settings.snmpV3AuthPassphrase = Secret;
            settings.snmpV3PrivacyPassphrase = V3PrivacyPassword;
            settings.snmpV3AuthProtocol = AuthProtocol;
            settings.snmpV3PrivacyProtocol = PrivacyProtocol;
        }

        protected override bool Validated => IsPasswordValid && IsPrivacyPasswordValid && ValidationErrors.Count == 0;

        /// <summary>
        /// Example: a credential switched on now but disabled on the server, with user "u", auth
        /// passphrase "a" and an empty privacy passphrase, gives Filled false and blocks saving. If
        /// it was loaded enabled, IsFilled passes through WasEnabled even with an empty user name.
        /// </summary>
        protected override bool Filled =>
            base.Filled && !string.IsNullOrEmpty(V3PrivacyPassword) && !string.IsNullOrEmpty(UserName);
    }
}
