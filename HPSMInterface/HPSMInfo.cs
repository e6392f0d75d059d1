using System;
using System.Linq;

namespace IXVEVO.SCCM.HPSMInterface
{
    /// <summary>
    /// The server's base address, made from the saved "host", "host:port" or "host port".
    /// </summary>
    public class HPSMInfo
    {
        public static HPSMInfo Instance { get; } = new HPSMInfo();

        private const int DefaultPort = 7637;

        public string HPSM_URL
        {
            get
            {
                string host = ApplicationDataManager.Instance.HPSM_Server_URL;
                if (string.IsNullOrEmpty(host))
                    host = "localhost";
                int port = DefaultPort;
                // Split as the connection test splits it: two parts whose second is a number give
                // host and port, anything else is the host.
                string[] words = host.Split(new[] { ' ', ':', '\t' }).Where(w => w != "").ToArray();
                if (words.Length == 2 && int.TryParse(words[1], out int outPort))
                {
                    host = words[0];
                    port = outPort;
                }
                return "https://" + host + ":" + port;
            }
        }
    }
}
