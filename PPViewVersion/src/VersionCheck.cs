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
                RegistryKey reg1 = Registry.LocalMachine.OpenSubKey("SOFTWARE", true);
                RegistryKey reg2 = reg1.OpenSubKey("Microsoft", true);
                RegistryKey reg3 = reg2.OpenSubKey("office", true);
                RegistryKey reg4 = reg3.OpenSubKey("8.0", true);
                RegistryKey reg5 = reg4.OpenSubKey("PowerPoint");
                RegistryKey reg6 = reg5.OpenSubKey("Viewer", true);
                RegistryKey reg7 = reg6.OpenSubKey("8.0", true);
                if (Convert.ToString(reg7.GetValue("Version").ToString()) == "8.0")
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
