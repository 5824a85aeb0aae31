using System;
using System.IO;

namespace Tests
{
    /// <summary>
    /// Finds the checkout's files from the test assembly's folder, and gives each test its own copy
    /// of the SharePoint stand-in's sample content.
    /// </summary>
    internal static class Repository
    {
        public static readonly string Root = FindRoot();

        private static string FindRoot()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "BackEnd.slnx")))
            {
                folder = Path.GetDirectoryName(folder.TrimEnd('/'));
            }
            return folder;
        }

        /// <summary>
        /// Copies the sample content into the folder and points the stand-in at the copy.
        /// </summary>
        public static string UseSampleContent(string folder)
        {
            string content = Path.Combine(folder, "content.xml");
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(Root, "stubs", "SharePoint", "content.xml"), content);
            Environment.SetEnvironmentVariable("SHAREPOINT_CONTENT", content);
            return content;
        }
    }
}
