using System;
using System.Windows;
using IXVEVO.SCCM.Setting;

namespace SettingHost
{
    /// <summary>
    /// The host's part and no more: the console opens the settings window this way.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            new Application().Run(new SettingWindow());
        }
    }
}
