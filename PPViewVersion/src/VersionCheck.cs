using System;
using Microsoft.Win32;
namespace PPViewVersion
{
    public class VersionCheck
    {
        public static void Main(params string[] arg)
        {
            try
            {
                if (arg.Length == 0)
                    return;
                RegistryKey softwareKey = Registry.LocalMachine.OpenSubKey("SOFTWARE", true);
                RegistryKey microsoftKey = softwareKey.OpenSubKey("Microsoft", true);
                RegistryKey officeKey = microsoftKey.OpenSubKey("office", true);
                RegistryKey office8Key = officeKey.OpenSubKey("8.0", true);
                RegistryKey powerPointKey = office8Key.OpenSubKey("PowerPoint");
                RegistryKey viewerKey = powerPointKey.OpenSubKey("Viewer", true);
                RegistryKey viewer8Key = viewerKey.OpenSubKey("8.0", true);
                if (viewer8Key.GetValue("Version").ToString() == "8.0")
                    return;
                
                                System.Diagnostics.Process.Start(arg[0]).WaitForExit();                
            }
            catch 
            {
                System.Diagnostics.Process.Start(arg[0]).WaitForExit();
            }
        }
    }
}
