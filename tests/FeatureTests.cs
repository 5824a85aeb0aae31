/*
 * Runs the feature host's command line against a per-test copy of the sample content and checks
 * the galleries saved into it. The constructor makes a work folder and the copy, and Dispose
 * deletes the whole folder. Every Gallery call reloads the content file, so it reads what the last
 * Run wrote. Items are compared by sorted name, which keeps the order of upload out of the
 * assertions.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Activates and deactivates the templates feature as the feature example joins it, on a copy
    /// of the stand-in's sample site.
    /// </summary>
    public sealed class FeatureTests : IDisposable
    {
        private const string Site = "http://localhost:8080";

        /// <summary>
        /// A random folder name keeps test runs from sharing one content file.
        /// </summary>
        private readonly string work = Path.Combine(Path.GetTempPath(), "feature-" + Guid.NewGuid().ToString("N"));
        private readonly string content;
        private readonly string feature = Path.Combine(Repository.Root, "003_FenleriaWelvaToServerRENNEVOUtil", "TemplatesFeature");

        public FeatureTests()
        {
            // This also sets SHAREPOINT_CONTENT to the copy's path, so it happens before any Run.
            this.content = Repository.UseSampleContent(this.work);
        }

        public void Dispose()
        {
            Directory.Delete(this.work, true);
        }

        private static int Run(string action, string folder)
        {
            // The arguments are the action, the site URL and the feature folder, and the tests
            // expect exit code 0.
            return Fenleria.WelvaTo.Server.RENNEVOUtilities.FeatureHost.Program.Main(new[] { action, Site, folder });
        }

        private XElement Gallery(string url)
        {
            return XDocument.Load(this.content).Descendants("List").Single(l => (string)l.Attribute("Url") == url);
        }

        private static string[] Names(XElement gallery)
        {
            return gallery.Elements("Item").Select(i => (string)i.Attribute("Name")).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void ActivationPublishesAndApprovesEachTemplate()
        {
            Assert.Equal(0, Run("activate", this.feature));

            Assert.Equal(new[] { "FenleriaWelvaToEmailLibrary.stp" }, Names(this.Gallery("_catalogs/lt")));
            Assert.Equal(new[] { "seattle.master", "WelvaTo.master" }, Names(this.Gallery("_catalogs/masterpage")));
            XElement siteTemplate = this.Gallery("_catalogs/wt").Elements("Item").Single();
            // The Content element is present but empty; a missing element would cast to null and
            // fail this check.
            Assert.Equal("", (string)siteTemplate.Element("Content"));

            // Check-in and approval where the gallery forces check-out and approves content,
            // publishing where it keeps minor versions.
            XElement masterPage = this.Gallery("_catalogs/masterpage").Elements("Item").Single(i => (string)i.Attribute("Name") == "WelvaTo.master");
            Assert.Null(masterPage.Attribute("CheckedOut"));
            Assert.Null(masterPage.Attribute("Minor"));
            Assert.Equal("Approved", (string)masterPage.Attribute("Moderation"));
            Assert.Null(siteTemplate.Attribute("Minor"));
        }

        [Fact]
        public void DeactivationRemovesOnlyTheNamedTemplates()
        {
            // The feature is activated first so deactivation has its own files to remove.
            Run("activate", this.feature);

            Assert.Equal(0, Run("deactivate", this.feature));

            Assert.Empty(this.Gallery("_catalogs/lt").Elements("Item"));
            // The master page that the feature did not add stays, so removal goes by the feature's
            // file names.
            Assert.Equal(new[] { "seattle.master" }, Names(this.Gallery("_catalogs/masterpage")));
            Assert.Empty(this.Gallery("_catalogs/wt").Elements("Item"));
        }

        [Fact]
        public void MissingFolderLeavesItsGalleryAsItWas()
        {
            // This feature folder holds only ListTemplates. That shows an absent folder leaves its
            // gallery untouched instead of emptying it.
            string partial = Path.Combine(this.work, "feature");
            Directory.CreateDirectory(Path.Combine(partial, "ListTemplates"));
            File.WriteAllText(Path.Combine(partial, "ListTemplates", "Other.stp"), "");

            Run("activate", partial);

            Assert.Equal(new[] { "Other.stp" }, Names(this.Gallery("_catalogs/lt")));
            Assert.Equal(new[] { "seattle.master" }, Names(this.Gallery("_catalogs/masterpage")));
        }
    }
}
