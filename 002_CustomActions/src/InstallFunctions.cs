/*
 * Runs as an installer custom action that places three web service files in the SharePoint ISAPI
 * folder on install and removes them on uninstall. Install and Uninstall both ask the registry
 * which SharePoint version is present and map it to a hive folder. They then probe each logical
 * drive for the ISAPI path under Program Files and act on the first match only. When the .asmx is
 * newly copied, ModifyFiles backs up spdisco.aspx and splices replacement.txt into it, and
 * Uninstall later restores that backup. Install can also run ResetIIS.bat when the IISRESETBUTTON
 * parameter is "1".
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Permissions;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;

namespace CustomActions
{
    [RunInstaller(true)]
    public sealed class InstallFunctions : Installer
    {
        /// <summary>
        /// GetSharePointHiveFolder maps SP2013 to "15" and SP20162019 to "16"; nothing else reads
        /// these numeric values.
        /// </summary>
        private enum SharePointVersion
        {
            SP2013 = 0,
            SP20162019 = 1
        }

        /// <summary>
        /// Calls base.Install first so the standard installer work runs before any file is touched.
        /// Values come from Context.Parameters, and a missing TARGETDIR gives null, which the
        /// concatenation turns into just "\WebService".
        /// </summary>
        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            
            string SharePointServerVersionParameter = Context.Parameters["SHAREPOINTSERVERVERSION"];
            string fileDumpLocation = this.Context.Parameters["TARGETDIR"] + @"\WebService";
            string resetIISButtonVal = Context.Parameters["IISRESETBUTTON"];
            string[] logicalDrives = System.Environment.GetLogicalDrives();

            SharePointVersion spVersion = GetSharePointVersionFromRegistry();
            string spHiveFolder = GetSharePointHiveFolder(spVersion);

            // With hive "16" and drive "C:\" the probe is "C:\Program Files\Common Files\Microsoft
            // Shared\web server extensions\16\ISAPI\". GetLogicalDrives returns roots ending in a
            // backslash, so no separator is added between drive and path.
            string spISAPIPath = @"Program Files\Common Files\Microsoft Shared\web server extensions\" + spHiveFolder + @"\ISAPI\";
            foreach (string drive in logicalDrives)
            {
                if (System.IO.Directory.Exists(drive + spISAPIPath))
                {
                    try
                    {
                        // Now install files
                        if (System.IO.File.Exists(fileDumpLocation + @"\FileToWSS.asmx"))
                        {
                            // Each file is copied only when it is absent from ISAPI, so an
                            // existing file is left as it is and rerunning Install overwrites
                            // nothing. After this check the overwrite flag on Copy has no effect.
                            if (!System.IO.File.Exists(drive + spISAPIPath + @"FileToWSS.asmx"))
                            {
                                System.IO.File.Copy(fileDumpLocation + @"\FileToWSS.asmx", drive + spISAPIPath + @"FileToWSS.asmx", true);
                                // ModifyFiles runs only when the .asmx was newly copied, so
                                // spdisco.aspx is edited once per fresh copy and not on every run.
                                // It reads replacement.txt from the WebService folder.
                                ModifyFiles(drive + spISAPIPath, @"spdisco", @".aspx", fileDumpLocation);
                            }
                        }
                        if (System.IO.File.Exists(fileDumpLocation + @"\FileToWSSdisco.aspx"))
                        {
                            if (!System.IO.File.Exists(drive + spISAPIPath + @"FileToWSSdisco.aspx"))
                            {
                                System.IO.File.Copy(fileDumpLocation + @"\FileToWSSdisco.aspx", drive + spISAPIPath + @"FileToWSSdisco.aspx", true);
                            }
                        }
                        if (System.IO.File.Exists(fileDumpLocation + @"\FileToWSSwsdl.aspx"))
                        {
                            if (!System.IO.File.Exists(drive + spISAPIPath + @"FileToWSSwsdl.aspx"))
                            {
                                System.IO.File.Copy(fileDumpLocation + @"\FileToWSSwsdl.aspx", drive + spISAPIPath + @"FileToWSSwsdl.aspx", true);
                            }
                        }
                         
                    }
                    catch (Exception ex)
                    { 
                        // A failed copy fails the install, so the web service files are never
                        // missing after a reported success.
                        throw new InstallException("Error in copying files", ex);
                    }
                    // Only the first drive that has the ISAPI folder is used.
                    break;
                }
            }
            // Only the exact string "1" triggers the reset; any other value or a missing parameter
            // skips it.
            if (resetIISButtonVal == "1")
            {
                String filePathOfBat = Context.Parameters["TARGETDIR"];
                // Cuts TARGETDIR after its last backslash. For "C:\App\Setup\" this gives
                // "C:\App\Setup\" before the batch name is added.
                filePathOfBat = filePathOfBat.Substring(0, filePathOfBat.LastIndexOf("\\") + 1);
                filePathOfBat += @"ResetIIS.bat";
                // Install blocks here for up to about 100 seconds while the batch file runs.
                runCmdSyncAndGetResults(filePathOfBat);
            }
        }

        /// <summary>
        /// Starts the command through the shell with the "runas" verb, which asks Windows to run it
        /// elevated. It then polls with one-second waits up to 100 times, so the caller waits about
        /// 100 seconds at most. A process still running after that is not stopped; only the Process
        /// object is released, and no output is read.
        /// </summary>
        private void runCmdSyncAndGetResults(String commandString)
        {
            Process oProcess = Process.Start(new ProcessStartInfo(commandString) {
                UseShellExecute = true,
                Verb = "runas",
                Arguments = "/env /user:Administrator cmd"
            });

            for (int i = 0; i < 100; i++)
            {
                oProcess.WaitForExit(1000);
                if (oProcess.HasExited)
                    break;
            }
            oProcess.Dispose();
        }

        /// <summary>
        /// Mirrors Install, with the same version lookup and drive probe, and acts only on the
        /// first drive that has the ISAPI folder. Each file is deleted only if present, so a
        /// partial install still uninstalls. Any exception is caught and ignored, so Uninstall does
        /// not fail over file errors, but the remaining steps in the try are skipped.
        /// </summary>
        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);

            string[] logicalDrives = System.Environment.GetLogicalDrives();

            SharePointVersion spVersion = GetSharePointVersionFromRegistry();
            string spHiveFolder = GetSharePointHiveFolder(spVersion);

            string spISAPIPath = @"Program Files\Common Files\Microsoft Shared\web server extensions\" + spHiveFolder + @"\ISAPI\";
            foreach (string drive in logicalDrives)
            {
                if (System.IO.Directory.Exists(drive + spISAPIPath))
                {
                    try
                    {
                        if (System.IO.File.Exists(drive + spISAPIPath + @"FileToWSS.asmx"))
                        {
                            System.IO.File.Delete(drive + spISAPIPath + @"FileToWSS.asmx");
                        }
                        if (System.IO.File.Exists(drive + spISAPIPath + @"FileToWSSdisco.aspx"))
                        {
                            System.IO.File.Delete(drive + spISAPIPath + @"FileToWSSdisco.aspx");
                        }
                        if (System.IO.File.Exists(drive + spISAPIPath + @"FileToWSSwsdl.aspx"))
                        {
                            System.IO.File.Delete(drive + spISAPIPath + @"FileToWSSwsdl.aspx");
                        }
                        // spdisco_backup.aspx exists only if ModifyFiles ran. spdisco.aspx is
                        // deleted first because File.Copy without overwrite throws when the target
                        // exists, and the backup is removed only after the copy back has
                        // succeeded.
                        if (System.IO.File.Exists(drive + spISAPIPath + @"spdisco_backup.aspx"))
                        {
                            System.IO.File.Delete(drive + spISAPIPath + @"spdisco.aspx");
                            System.IO.File.Copy(drive + spISAPIPath + @"spdisco_backup.aspx", drive + spISAPIPath + @"spdisco.aspx");
                            System.IO.File.Delete(drive + spISAPIPath + @"spdisco_backup.aspx");
                        }
                    }
                    catch (Exception)
                    {
                        // Error in deleting files
                    }
                    break;
                }
            }

        }

        /// <summary>
        /// Backs up a SharePoint file (spdisco.aspx in Install) and rewrites it with the text of
        /// replacement.txt in place of its closing discovery line. The original is copied to
        /// name_backup.ext and deleted, and the new file is written line by line from that backup.
        /// Errors are shown in a message box and not rethrown, so Install goes on even if the edit
        /// fails.
        /// </summary>
        public void ModifyFiles(String spsPath, String filename, string ext, String repPath)
        {
            StreamReader textReader = null, textReaderRep = null;
            StreamWriter textWriter = null;
            try
            {
                // replacement.txt is opened before anything is changed, so a missing one leaves
                // spdisco.aspx as it is.
                textReaderRep = System.IO.File.OpenText(repPath + "\\replacement.txt");
                // This Copy has no overwrite flag, so if a backup already exists it throws, and
                // the catch reports it before the original is deleted.
                System.IO.File.Copy(spsPath + filename + ext, spsPath + filename + "_backup" + ext);
                System.IO.File.Delete(spsPath + filename + ext);

                textWriter = System.IO.File.CreateText(spsPath + filename + ext);

                String lineRep = textReaderRep.ReadLine();
                String replacementString = String.Empty;

                // Lines are joined with no separator, so the lines "<a/>" and "</discovery>"
                // become "<a/></discovery>".
                while (lineRep != null)
                {
                    replacementString += lineRep;
                    lineRep = textReaderRep.ReadLine();
                }

                textReader = System.IO.File.OpenText(spsPath + filename + "_backup" + ext);
                String line = textReader.ReadLine();

                while (line != null)
                {
                    // Only a line that is exactly "</discovery>", with no surrounding spaces, is
                    // replaced, and the whole line becomes the replacement string. A line with
                    // other text around the tag is copied unchanged.
                    if (line == "</discovery>")
                    {
                        line = line.Replace("</discovery>", replacementString);
                    }

                    textWriter.WriteLine(line);
                    line = textReader.ReadLine();
                }
                textReader.Close();
                textReaderRep.Close();
                textWriter.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Source + " - " + ex.Message + " - Could not modify the spdisco.aspx file. Contact web service vendor!");
            }
            finally
            {
                // Closes what an error left open, so spdisco.aspx is not kept locked.
                textReader?.Close();
                textReaderRep?.Close();
                textWriter?.Close();
            }
        }
        
        /// <summary>
        /// Reads a string value from the 32-bit registry view, then from the 64-bit view if the
        /// first read gave null or empty. regKeyName must start with a hive name such as
        /// HKEY_LOCAL_MACHINE followed by a backslash. Every failure is swallowed, so the caller
        /// gets an empty string or null rather than an exception.
        /// </summary>
        public static string GetRegistryKeyValue(string regKeyName, string regKeyValueName)
        {
            string sRegKeyValue = string.Empty;

            try
            {
                // SECURITY
                RegistryPermission regperm = new RegistryPermission(RegistryPermissionAccess.Read, regKeyName);
                regperm.Assert();

                try
                {
                    RENNEVORegistryOperations myRegOperations = new RENNEVORegistryOperations();
                    sRegKeyValue = myRegOperations.RegFind(regKeyName, regKeyValueName, 32);
                }
                catch (Exception)
                {

                }
                if (string.IsNullOrEmpty(sRegKeyValue))
                {
                    try
                    {
                        RENNEVORegistryOperations myRegOperations = new RENNEVORegistryOperations();
                        sRegKeyValue = myRegOperations.RegFind(regKeyName, regKeyValueName, 64);
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            catch (Exception)
            {
            }

            return sRegKeyValue;
            
        }
        /// <summary>
        /// An enum value other than the two handled leaves the result empty.
        /// </summary>
        private string GetSharePointHiveFolder(SharePointVersion spVersion)
        {
            string spHiveFolder = string.Empty;
            // Default SP2013 - 15
            // Default SP2016 / 2019 - 16
            
            switch(spVersion)
            {
                case SharePointVersion.SP2013:
                    spHiveFolder = "15"; break;
                case SharePointVersion.SP20162019:
                    spHiveFolder = "16"; break;
            }
            
            return spHiveFolder;
        }
        
        /// <summary>
        /// Both values are read before either is checked. The 15.0 key wins, so a machine with both
        /// 15.0 and 16.0 Version values is treated as SP2013, and a machine with neither also gets
        /// SP2013.
        /// </summary>
        private SharePointVersion GetSharePointVersionFromRegistry()
        {
            string SP2013uniqueIdentifier = GetRegistryKeyValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Shared Tools\Web Server Extensions\15.0","Version");
            string SP20162019uniqueIdentifier = GetRegistryKeyValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Shared Tools\Web Server Extensions\16.0","Version");

            if(!string.IsNullOrEmpty(SP2013uniqueIdentifier))
                return SharePointVersion.SP2013;
            
            if(!string.IsNullOrEmpty(SP20162019uniqueIdentifier))
                return SharePointVersion.SP20162019;
            
            return SharePointVersion.SP2013;
        }
    }
}
