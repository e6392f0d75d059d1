using System;
using System.IO;
using Newtonsoft.Json;

namespace IXVEVO.SCCM.HPSMInterface
{
    /// <summary>
    /// The server address and the sign-in kept between runs, in a small file in the user's
    /// application-data folder. The file is read on first use.
    /// </summary>
    public class ApplicationDataManager
    {
        private static readonly Lazy<ApplicationDataManager> instance =
            new Lazy<ApplicationDataManager>(Load);

        public static ApplicationDataManager Instance => instance.Value;

        public string HPSM_Server_URL { get; set; }
        public string HPSM_Username { get; set; }
        public string HPSM_Token { get; set; }

        private static string ConfigPath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "IXVEVO", "SCCM.Setting.json");

        private static ApplicationDataManager Load()
        {
            if (File.Exists(ConfigPath))
                return JsonConvert.DeserializeObject<ApplicationDataManager>(File.ReadAllText(ConfigPath)) ?? new ApplicationDataManager();
            return new ApplicationDataManager();
        }

        public void SaveConfig()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            File.WriteAllText(ConfigPath, JsonConvert.SerializeObject(this));
        }
    }
}
