using System;
using System.Collections;
using System.Configuration.Install;
using System.Linq;

namespace CustomActions.InstallerHost
{
    /// <summary>
    /// Does what Windows Installer does with the custom action, and no more: it hands the MSI's
    /// parameters to InstallFunctions as an InstallContext and calls Install or Uninstall.
    /// Mono's installutil passes no parameters and calls Install for /u, so it can't serve.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Usage: install|uninstall /TARGETDIR=dir\ /IISRESETBUTTON=0|1 /SHAREPOINTSERVERVERSION=…
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length == 0 || (args[0] != "install" && args[0] != "uninstall"))
            {
                Console.Error.WriteLine("usage: InstallerHost.exe install|uninstall /TARGETDIR=dir\\ /IISRESETBUTTON=0|1 /SHAREPOINTSERVERVERSION=version");
                return 1;
            }

            // Mono's InstallContext lowercases the command line it parses, so the parameters are
            // put in as the MSI's CustomActionData gives them.
            InstallContext context = new InstallContext();
            foreach (string parameter in args.Skip(1).Where(a => a.StartsWith("/") && a.Contains("=")))
            {
                int separator = parameter.IndexOf('=');
                context.Parameters[parameter.Substring(1, separator - 1)] = parameter.Substring(separator + 1);
            }

            InstallFunctions installer = new InstallFunctions();
            installer.Context = context;

            if (args[0] == "install")
            {
                installer.Install(new Hashtable());
            }
            else
            {
                installer.Uninstall(new Hashtable());
            }
            return 0;
        }
    }
}
