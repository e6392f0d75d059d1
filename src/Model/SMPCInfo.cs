/*
 * Holds one computer's name, client type, site code, IP address and login pair for WPF binding,
 * and SMPCInfoList gives an observable collection of them that reports adds and removes. Only
 * ComputerName and IpAddress raise PropertyChanged when set, so bindings refresh for those two but
 * not for the other four. Neither constructor raises anything.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;


namespace IXVEVO.SCCM.Setting.Model
{
    public class SMPCInfoList : ObservableCollection<SMPCInfo>
    {
    }
    public class SMPCInfo : INotifyPropertyChanged
    {
        private string computerName;
        private string clientType;
        private string siteCode;
        private string ipAddress;
        private string logInName;
        private string logInPassword;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given property name, and does nothing when there are no
        /// subscribers.
        /// </summary>
        protected void Notify(string strName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strName));
            }
        }

        public string ComputerName
        {
            get { return computerName; }
            set
            {
                computerName = value;
                Notify("ComputerName");
            }
        }

        public string ClientType
        {
            get { return clientType; }
            set
            {
                clientType = value;
                
            }
        }

        public string SiteCode
        {
            get { return siteCode; }
            set
            {
                siteCode = value; 
            }
        }

        public string IpAddress
        {
            get { return ipAddress; }
            set
            {
                ipAddress = value; 
                Notify("IpAddress");

            }
        }

        public string LogInName
        {
            get { return logInName; }
            set
            {
                logInName = value; 
            }
        }

        public string LogInPassword
        {
            get { return logInPassword; }
            set
            {
                logInPassword = value; 
            }
        }

        /// <summary>
        /// Every field defaults to the placeholder "X", so a new instance never starts with nulls.
        /// </summary>
        public SMPCInfo():
            this("X","X","X","X","X","X")
        {
        }

        /// <summary>
        /// Assigns the backing fields rather than the properties, so no change notification fires
        /// during construction.
        /// </summary>
        public SMPCInfo(string computerName,string clientType,string siteCode,string ipAddress,string logInName,string logInPassword)
        {
            this.computerName = computerName;
            this.clientType = clientType;
            this.siteCode = siteCode;
            this.ipAddress = ipAddress;
            this.logInName = logInName;
            this.logInPassword = logInPassword;
        }
    }
}
