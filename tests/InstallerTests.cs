/*
 * Drives the installer custom action's command line against real folders under the file system
 * root that mimic the ISAPI folders of hives 15 and 16. A work folder named by REGISTRY_ROOT plays
 * the part of the registry. The constructor seeds each ISAPI folder with a discovery page and
 * copies the service files into a target folder. Version files written under that registry folder
 * decide which hive an install goes to. Dispose deletes every file a run can leave, and it removes
 * the topmost new folder only when the test created the hive root.
 */
using System;
using System.IO;
using System.Linq;
using CustomActions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the custom action as the installer example joins it, on a registry folder and on
    /// ISAPI folders under "/" that the test makes and removes again.
    /// </summary>
    public sealed class InstallerTests : IDisposable
    {
        private const string HiveRoot = "/Program Files/Common Files/Microsoft Shared/web server extensions";
        private const string VersionKey = "HKEY_LOCAL_MACHINE/SOFTWARE/Microsoft/Shared Tools/Web Server Extensions/";
        /// <summary>
        /// This exact text, CRLF line ends included, is what the backup and the restored page are
        /// compared against.
        /// </summary>
        private const string Page = "<discovery>\r\n  <contractRef ref=\"alerts\" />\r\n</discovery>\r\n";

        private readonly string work = Path.Combine(Path.GetTempPath(), "installer-" + Guid.NewGuid().ToString("N"));
        private readonly string madeRoot;

        public InstallerTests()
        {
            // Remove later only the topmost folder that this test makes.
            string existing = HiveRoot;
            // Walks up until the parent exists. For example, if only /Program Files exists, the
            // loop stops at /Program Files/Common Files, the first folder CreateDirectory will
            // make.
            while (!Directory.Exists(Path.GetDirectoryName(existing)))
            {
                existing = Path.GetDirectoryName(existing);
            }
            // Null when the hive root already existed, so Dispose then deletes only files and
            // keeps those folders.
            this.madeRoot = Directory.Exists(HiveRoot) ? null : existing;
            foreach (string hive in new[] { "15", "16" })
            {
                Directory.CreateDirectory(Isapi(hive));
                File.WriteAllText(Isapi(hive) + "spdisco.aspx", Page);
            }

            Directory.CreateDirectory(Path.Combine(this.work, "target", "WebService"));
            foreach (string file in Directory.GetFiles(Path.Combine(Repository.Root, "001_FileToWSS", "WebService")))
            {
                File.Copy(file, Path.Combine(this.work, "target", "WebService", Path.GetFileName(file)));
            }
            // The variable is process-wide and is pointed at this test's own folder, which
            // SetVersion fills.
            Environment.SetEnvironmentVariable("REGISTRY_ROOT", Path.Combine(this.work, "registry"));
        }

        public void Dispose()
        {
            // File.Delete does nothing for a missing file in an existing folder, so this one list
            // suits every test.
            foreach (string hive in new[] { "15", "16" })
            {
                foreach (string file in new[] { "FileToWSS.asmx", "FileToWSSdisco.aspx", "FileToWSSwsdl.aspx", "spdisco.aspx", "spdisco_backup.aspx" })
                {
                    File.Delete(Isapi(hive) + file);
                }
            }
            if (this.madeRoot != null)
            {
                Directory.Delete(this.madeRoot, true);
            }
            Directory.Delete(this.work, true);
        }

        private static string Isapi(string hive)
        {
            return HiveRoot + "/" + hive + "/ISAPI/";
        }

        private void SetVersion(string key)
        {
            // VersionKey ends in a slash, so the key completes a path such as .../Web Server
            // Extensions/16.0. That folder's Version file then holds 16.0.0.4327.
            string folder = Path.Combine(this.work, "registry", VersionKey + key);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Version"), key + ".0.0.4327\n");
        }

        private int Run(string action, string resetButton = "0")
        {
            // TARGETDIR is written with backslashes and a trailing one, and the server version
            // property is always 16.
            return CustomActions.InstallerHost.Program.Main(new[] { action, "/TARGETDIR=" + this.work + "\\target\\", "/IISRESETBUTTON=" + resetButton, "/SHAREPOINTSERVERVERSION=16" });
        }

        [Fact]
        public void InstallCopiesTheServiceFilesAndPatchesDiscoveryOnce()
        {
            this.SetVersion("16.0");

            Assert.Equal(0, this.Run("install"));
            // A second install must not add a second discovery entry or overwrite the backup of
            // the unpatched page.
            Assert.Equal(0, this.Run("install"));

            foreach (string file in new[] { "FileToWSS.asmx", "FileToWSSdisco.aspx", "FileToWSSwsdl.aspx" })
            {
                Assert.Equal(File.ReadAllText(this.work + "/target/WebService/" + file), File.ReadAllText(Isapi("16") + file));
            }
            Assert.False(File.Exists(Isapi("15") + "FileToWSS.asmx"));
            Assert.Equal(Page, File.ReadAllText(Isapi("16") + "spdisco_backup.aspx"));
            string patched = File.ReadAllText(Isapi("16") + "spdisco.aspx");
            // Splitting on the entry and skipping the first piece leaves one piece per occurrence,
            // so Single demands exactly one.
            Assert.Single(patched.Split(new[] { "FileToWSS.asmx?disco" }, StringSplitOptions.None).Skip(1));
            Assert.EndsWith("</discovery>" + Environment.NewLine, patched);
        }

        [Fact]
        public void UninstallRemovesTheFilesAndRestoresTheSavedPage()
        {
            this.SetVersion("16.0");
            this.Run("install");

            Assert.Equal(0, this.Run("uninstall"));

            // Only the restored page remains: the service files and the backup are both gone.
            Assert.Equal(new[] { Isapi("16") + "spdisco.aspx" }, Directory.GetFiles(Isapi("16")));
            Assert.Equal(Page, File.ReadAllText(Isapi("16") + "spdisco.aspx"));

            // With no backup the page is left as it is.
            File.WriteAllText(Isapi("16") + "spdisco.aspx", "changed");
            // The first uninstall removed the backup, so this run has nothing to restore.
            this.Run("uninstall");
            Assert.Equal("changed", File.ReadAllText(Isapi("16") + "spdisco.aspx"));
        }

        [Fact]
        public void VersionFifteenWinsAndIsTheDefault()
        {
            // With no version files at all, the install goes to hive 15.
            this.Run("install");
            Assert.True(File.Exists(Isapi("15") + "FileToWSS.asmx"));
            this.Run("uninstall");

            // With both keys present, 15 wins even though 16 was written first and the command
            // line says 16.
            this.SetVersion("16.0");
            this.SetVersion("15.0");
            this.Run("install");
            Assert.True(File.Exists(Isapi("15") + "FileToWSS.asmx"));
            Assert.False(File.Exists(Isapi("16") + "FileToWSS.asmx"));
        }

        [Fact]
        public void ResetBatchRunsOnlyWhenTheButtonIsOne()
        {
            string marker = Path.Combine(this.work, "reset-ran");
            // The batch file is a shell script that touches the marker when it runs, and chmod
            // makes it executable.
            File.WriteAllText(Path.Combine(this.work, "target", "ResetIIS.bat"), "#!/bin/sh\ntouch '" + marker + "'\n");
            System.Diagnostics.Process.Start("chmod", "+x '" + this.work + "/target/ResetIIS.bat'").WaitForExit();

            // Only the exact value 1 runs the batch; "true" does not.
            this.Run("install", "true");
            Assert.False(File.Exists(marker));

            this.Run("install", "1");
            Assert.True(File.Exists(marker));
        }

        [Fact]
        public void PatchPutsTheJoinedReplacementInPlaceOfTheClosingLineOnly()
        {
            // Only the line that is exactly the closing tag is replaced; the indented closing tag
            // above it stays.
            File.WriteAllText(Isapi("16") + "spdisco.aspx", "<discovery>\n  </discovery>\n</discovery>\n");
            File.WriteAllText(Path.Combine(this.work, "replacement.txt"), "<a/>\n<b/>\n</discovery>\n");

            new InstallFunctions().ModifyFiles(Isapi("16"), "spdisco", ".aspx", this.work);

            // The replacement's lines are joined with no separator, so its three lines become
            // <a/><b/></discovery>.
            Assert.Equal("<discovery>\n  </discovery>\n<a/><b/></discovery>\n", File.ReadAllText(Isapi("16") + "spdisco.aspx").Replace("\r\n", "\n"));

            // Without replacement.txt the page stays as it is; the error's message box has no display here.
            File.Delete(Isapi("16") + "spdisco_backup.aspx");
            File.Delete(Path.Combine(this.work, "replacement.txt"));
            // Record.Exception catches whatever ModifyFiles throws, so the page can still be
            // checked.
            Record.Exception(() => new InstallFunctions().ModifyFiles(Isapi("16"), "spdisco", ".aspx", this.work));
            Assert.Contains("<a/><b/></discovery>", File.ReadAllText(Isapi("16") + "spdisco.aspx"));
        }
    }
}
