using System.Collections.Generic;

namespace IXVEVO.Hpsm.Web.SystemMgmt
{
    /// <summary>
    /// The SMTP settings the server uses for its automated e-mail.
    /// </summary>
    public class SmtpSettings
    {
        public string id { get; set; }
        public string server { get; set; }
        public int port { get; set; }
        public List<string> recipients { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string domain { get; set; }
        public bool enableSsl { get; set; }
        public bool useDefaultCredentials { get; set; }
        public string fromAddress { get; set; }
        public string subject { get; set; }
    }

    /// <summary>
    /// The answer to a test mail: status is "Success" or "Failure".
    /// </summary>
    public class SmtpVerificationResult
    {
        public string status { get; set; }
        public string errorMessage { get; set; }
    }

    /// <summary>
    /// The credentials the server applies to every device. The server never sends a secret back.
    /// </summary>
    public class GlobalCredentials
    {
        public bool snmpV1ReadEnabled { get; set; }
        public string snmpV1ReadCommunity { get; set; }
        public bool snmpV1ReadWriteEnabled { get; set; }
        public string snmpV1ReadWriteCommunity { get; set; }
        public bool snmpV3Enabled { get; set; }
        public string snmpV3UserName { get; set; }
        public string snmpV3AuthPassphrase { get; set; }
        public string snmpV3PrivacyPassphrase { get; set; }
        public string snmpV3AuthProtocol { get; set; }
        public string snmpV3PrivacyProtocol { get; set; }
        public bool ewsEnabled { get; set; }
        public string ewsAdminPassword { get; set; }
        public bool fileSystemEnabled { get; set; }
        public string fileSystemPassword { get; set; }
        public bool pjlEnabled { get; set; }
        public string pjlPassword { get; set; }
        public bool bootloaderEnabled { get; set; }
        public string bootloaderPassword { get; set; }
    }

    /// <summary>
    /// The sign-in answer, and the sign-out body.
    /// </summary>
    public class Token
    {
        public string tokenType { get; set; }
        public string token { get; set; }
        public string tokenUsageType { get; set; }
    }

    public class SignInRequest
    {
        public string username { get; set; }
        public string password { get; set; }
    }

    public class ErrorAnswer
    {
        public string errorMessage { get; set; }
    }
}
