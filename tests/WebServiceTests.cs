/*
 * Shared fixture and list and document tests for the web service class, whose other parts hold the
 * business data and taxonomy tests. The constructor copies the sample content for this test. It
 * then sets HttpContext.Current to a request for the service's _vti_bin URL before creating the
 * service. Dispose clears that static context and deletes the copy. Each helper reloads the
 * content file or reads a reply document, so assertions see what the service actually saved or
 * returned.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Calls the web service's list and document methods as the host does, on a request for its
    /// _vti_bin URL, over a copy of the stand-in's sample content.
    /// </summary>
    public sealed partial class WebServiceTests : IDisposable
    {
        /// <summary>
        /// List ids, for the methods that take an id rather than a URL.
        /// </summary>
        private const string Documents = "6d0f2f49-3f2c-4a8e-9a1b-2b9d0c6e1a10";
        private const string Correspondence = "6d0f2f49-3f2c-4a8e-9a1b-2b9d0c6e1a30";
        /// <summary>
        /// Upload content; no test checks these bytes.
        /// </summary>
        private static readonly byte[] Bytes = { 1, 2, 3 };

        private readonly string work = Path.Combine(Path.GetTempPath(), "service-" + Guid.NewGuid().ToString("N"));
        private readonly string content;
        private readonly FileToWSS.FileToWSS service;

        public WebServiceTests()
        {
            this.content = Repository.UseSampleContent(this.work);
            // HttpContext.Current is static, which is why Dispose sets it back to null.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost:8080/_vti_bin/FileToWSS.asmx", ""), new HttpResponse(TextWriter.Null));
            this.service = new FileToWSS.FileToWSS();
        }

        public void Dispose()
        {
            HttpContext.Current = null;
            Directory.Delete(this.work, true);
        }

        private XElement List(string url)
        {
            // Single throws when no list, or more than one, has the URL.
            return XDocument.Load(this.content).Descendants("List").Single(l => (string)l.Attribute("Url") == url);
        }

        private static XElement Item(XElement list, string name)
        {
            return list.Elements("Item").Single(i => (string)i.Attribute("Name") == name);
        }

        private static string Value(XElement item, string field)
        {
            // Null when the item holds no value for the field, which tests use to show a column
            // was never set.
            return (string)item.Elements("Value").SingleOrDefault(v => (string)v.Attribute("Field") == field);
        }

        private static string Text(XmlDocument result, string element)
        {
            // The ?. operator turns a missing element into null instead of an exception.
            return result.SelectSingleNode("//" + element)?.InnerText;
        }

        [Fact]
        public void GetServerVersionNamesTheRelease()
        {
            Assert.Equal("Release 7.12 (Build 28.0.0 - Server)", this.service.GetServerVersion());
        }

        [Fact]
        public void GetWelvaToReleaseNumberGivesTheNumber()
        {
            Assert.Equal(280000, this.service.GetWelvaToReleaseNumber());
        }

        [Fact]
        public void UploadDocumentStoresTheCleanedFileWithItsMetadata()
        {
            // The colon, not allowed in a leaf name, becomes an underscore in both the stored name
            // and the returned URL.
            XmlDocument result = this.service.UploadDocumentWithResults("a:b.txt", Bytes, "Shared Documents/Projects", new[] { "Title^Budget" }, false, true);

            Assert.Equal("Success", Text(result, "status"));
            Assert.Equal("Shared Documents/Projects/a_b.txt", Text(result, "fileUrl"));
            // Only the start of the edit URL is checked, since the Source parameter follows it.
            Assert.StartsWith("http://localhost:8080/Shared Documents/Forms/EditForm.aspx?ID=2&Source=", Text(result, "editUrl"));
            XElement file = Item(this.List("Shared Documents"), "a_b.txt");
            Assert.Equal("/Shared Documents/Projects", (string)file.Attribute("Folder"));
            Assert.Equal("Budget", Value(file, "Title"));
            // A final argument of true checks the file in, so no CheckedOut attribute remains.
            Assert.Null(file.Attribute("CheckedOut"));
        }

        [Fact]
        public void UploadDocumentOverwritesOnlyWhenAskedAndCanLeaveTheFileCheckedOut()
        {
            this.service.UploadDocumentWithResults("r.txt", Bytes, "Records", new string[0], false, true);

            // A second upload of the same name fails unless the overwrite argument is true.
            // Overwriting still leaves one item.
            Assert.Equal("Failed", Text(this.service.UploadDocumentWithResults("r.txt", Bytes, "Records", new string[0], false, true), "status"));
            Assert.Equal("Success", Text(this.service.UploadDocumentWithResults("r.txt", Bytes, "Records", new string[0], true, true), "status"));
            Assert.Single(this.List("Records").Elements("Item"));

            Assert.Equal("Success-CheckedOut", Text(this.service.UploadDocumentWithResults("d.txt", Bytes, "Shared Documents", new string[0], false, false), "status"));
            Assert.Equal("true", (string)Item(this.List("Shared Documents"), "d.txt").Attribute("CheckedOut"));
        }

        [Fact]
        public void CreateListItemWithAttachmentAddsItemsAndAttachments()
        {
            // The path below the list becomes the item's Folder, and the empty last argument asks
            // for a new item.
            XmlDocument result = this.service.CreateListItemWithAttachmentResults("mail.msg", Bytes, "Lists/Correspondence/2024", new[] { "Title^Reply" }, "");

            // The message packs the status, the new item ID 3 and a text after '^'.
            Assert.Equal("Success|3^File mail.msg uploaded successfully.", Text(result, "resultsMessage"));
            Assert.Equal("http://localhost:8080/Lists/Correspondence/DispForm.aspx?ID=3", Text(result, "viewUrl"));
            XElement item = this.List("Lists/Correspondence").Elements("Item").Single(i => (string)i.Attribute("ID") == "3");
            Assert.Equal("/Lists/Correspondence/2024", (string)item.Attribute("Folder"));
            Assert.Equal("Reply", Value(item, "Title"));
            Assert.Equal("mail.msg", (string)item.Element("Attachment").Attribute("Name"));
        }

        [Fact]
        public void CreateListItemWithAttachmentRefusesADuplicateAndAMissingList()
        {
            // With an existing item ID, the attachment goes to item 2 and the given field values
            // are not applied, so its title stays.
            Assert.Equal("Success", Text(this.service.CreateListItemWithAttachmentResults("a.msg", Bytes, "Lists/Correspondence", new[] { "Title^Ignored" }, "2"), "status"));
            Assert.Equal("Welcome letter", Value(this.List("Lists/Correspondence").Elements("Item").Single(i => (string)i.Attribute("ID") == "2"), "Title"));

            // Attaching the same file name to that item again fails, and a list URL with no list
            // returns null rather than a reply.
            Assert.Equal("Failed", Text(this.service.CreateListItemWithAttachmentResults("a.msg", Bytes, "Lists/Correspondence", new string[0], "2"), "status"));
            Assert.Null(this.service.CreateListItemWithAttachmentResults("a.msg", Bytes, "Lists/Missing", new string[0], ""));
        }

        [Fact]
        public void CreateListItemXmlMakesAnItem()
        {
            // The last argument names the field whose value comes back as LookupValue.
            XmlDocument result = this.service.CreateListItemXml(Correspondence, new[] { "Title^Plain", "Sender^Bob" }, "Sender");

            Assert.Equal("3", Text(result, "ListItemID"));
            Assert.Equal("Plain", Text(result, "ListItemTitle"));
            Assert.Equal("Bob", Text(result, "LookupValue"));
        }

        [Fact]
        public void CreateListItemXmlMakesFoldersAndDocumentSetsAndReportsAnUnknownList()
        {
            // Content type 0x0120 yields an item of type Folder named by its Title at the list
            // root. 0x0120D520 keeps its content type and lands in the folder named by the third
            // argument.
            this.service.CreateListItemXml(Documents, new[] { "ContentTypeId^0x0120", "Title^Case 7" }, "");
            this.service.CreateListItemXml(Documents, new[] { "ContentTypeId^0x0120D520", "Title^Set 1" }, "Shared Documents/Projects");

            XElement folder = Item(this.List("Shared Documents"), "Case 7");
            Assert.Equal("Folder", (string)folder.Attribute("Type"));
            Assert.Equal("/Shared Documents", (string)folder.Attribute("Folder"));
            XElement set = Item(this.List("Shared Documents"), "Set 1");
            Assert.Equal("0x0120D520", (string)set.Attribute("ContentTypeId"));
            Assert.Equal("/Shared Documents/Projects", (string)set.Attribute("Folder"));

            // A random id matches no list, so the reply has no ListItemID, only the create result
            // text.
            XmlDocument unknown = this.service.CreateListItemXml(Guid.NewGuid().ToString(), new[] { "Title^X" }, "");
            Assert.Null(unknown.SelectSingleNode("//ListItemID"));
            Assert.Equal("List does not exist.::Microsoft.SharePoint", Text(unknown, "ListItemCreateResult"));
        }
    }
}
