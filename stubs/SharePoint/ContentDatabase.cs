// Stand-in for SharePoint (not SharePoint itself): the farm's content database, one XML file.
using System;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// Holds the farm's content, read from the XML file named by SHAREPOINT_CONTENT once per
    /// process (once per path, so a test may point it at another copy), and written back after
    /// each change that SharePoint would commit.
    /// </summary>
    internal static class ContentDatabase
    {
        public static readonly object Sync = new object();

        private static string loadedPath;
        private static XDocument document;

        /// <summary>
        /// The Farm element of the content file.
        /// </summary>
        public static XElement Farm
        {
            get
            {
                lock (Sync)
                {
                    string path = Environment.GetEnvironmentVariable("SHAREPOINT_CONTENT");
                    if (path == null)
                    {
                        throw new InvalidOperationException("SHAREPOINT_CONTENT names no content file.");
                    }
                    if (path != loadedPath)
                    {
                        document = XDocument.Load(path);
                        loadedPath = path;
                    }
                    return document.Root;
                }
            }
        }

        /// <summary>
        /// Writes the content back, as SharePoint commits a change to its database.
        /// </summary>
        public static void Save()
        {
            lock (Sync)
            {
                document.Save(loadedPath);
            }
        }

        /// <summary>
        /// An attribute's value, or null when the element lacks it.
        /// </summary>
        public static string Get(this XElement element, string name)
        {
            return (string)element.Attribute(name);
        }

        /// <summary>
        /// An attribute read as a flag; a missing one is false.
        /// </summary>
        public static bool Flag(this XElement element, string name)
        {
            return (bool?)element.Attribute(name) ?? false;
        }
    }
}
