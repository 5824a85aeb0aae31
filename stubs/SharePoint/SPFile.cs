// Stand-in for SharePoint (not SharePoint itself): folders and files over the content file.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// A folder, known by its server-relative URL.
    /// </summary>
    public class SPFolder
    {
        private readonly SPWeb web;

        internal SPFolder(SPWeb web, string serverRelativeUrl)
        {
            this.web = web;
            this.ServerRelativeUrl = serverRelativeUrl;
        }

        public string ServerRelativeUrl { get; }

        /// <summary>
        /// The folder's web-relative URL.
        /// </summary>
        public string Url
        {
            get { return this.ServerRelativeUrl.Substring(this.web.ServerRelativeUrl.TrimEnd('/').Length).TrimStart('/'); }
        }

        /// <summary>
        /// The folder's item; null for a list's root folder and for a folder that does not exist.
        /// </summary>
        public SPListItem Item
        {
            get { return this.List?.Items.FirstOrDefault(i => i.Element.Get("Type") == "Folder" && i.Url == this.ServerRelativeUrl); }
        }

        public SPDocumentLibrary DocumentLibrary
        {
            get { return this.List as SPDocumentLibrary; }
        }

        internal SPList List
        {
            get
            {
                XElement list = this.web.Element.Elements("List").FirstOrDefault(l => SPSite.IsUnder(this.ServerRelativeUrl, new SPList(this.web, l).RootUrl));
                return list == null ? null : SPList.Open(this.web, list);
            }
        }

        public SPFileCollection Files
        {
            get { return new SPFileCollection(this); }
        }
    }

    /// <summary>
    /// A file: the item of its library that bears its name, or none when it does not exist.
    /// </summary>
    public class SPFile
    {
        private readonly SPWeb web;
        private readonly string url;
        private SPListItem item;

        internal SPFile(SPWeb web, string url, SPListItem item)
        {
            this.web = web;
            this.url = url;
            this.item = item;
        }

        public enum SPCheckOutType
        {
            Online,
            None
        }

        public bool Exists
        {
            get { return this.item != null; }
        }

        public SPListItem Item
        {
            get { return this.item; }
        }

        public SPCheckOutType CheckOutType
        {
            get { return this.item.Element.Flag("CheckedOut") ? SPCheckOutType.Online : SPCheckOutType.None; }
        }

        private SPList Library
        {
            get { return this.item.List; }
        }

        public void CheckOut()
        {
            if (this.CheckOutType != SPCheckOutType.None)
            {
                throw new SPException("The file " + this.url + " is checked out.");
            }
            this.Commit(e => e.SetAttributeValue("CheckedOut", true));
        }

        /// <summary>
        /// A check-in with no type is a minor one, which is major where the library keeps no
        /// minor versions.
        /// </summary>
        public void CheckIn(string comment)
        {
            this.CheckIn(comment, SPCheckinType.MinorCheckIn);
        }

        public void CheckIn(string comment, SPCheckinType checkinType)
        {
            if (this.CheckOutType == SPCheckOutType.None)
            {
                throw new SPException("The file " + this.url + " is not checked out.");
            }
            bool minor = checkinType == SPCheckinType.MinorCheckIn && this.Library.Element.Flag("EnableMinorVersions");
            this.Commit(e =>
            {
                e.SetAttributeValue("CheckedOut", null);
                this.SetVersion(e, minor);
            });
        }

        /// <summary>
        /// Makes the newest version major; where the library approves content it waits for
        /// approval.
        /// </summary>
        public void Publish(string comment)
        {
            if (this.item.Level != SPFileLevel.Draft)
            {
                throw new SPException("The file " + this.url + " has no draft to publish.");
            }
            this.Commit(e => this.SetVersion(e, false));
        }

        public void Approve(string comment)
        {
            if (!this.Library.Element.Flag("EnableModeration"))
            {
                throw new SPException("The library does not approve content.");
            }
            this.Commit(e => e.SetAttributeValue("Moderation", SPModerationStatusType.Approved));
        }

        /// <summary>
        /// Marks a new version minor or major, with the approval status that the library gives it.
        /// </summary>
        internal void SetVersion(XElement element, bool minor)
        {
            element.SetAttributeValue("Minor", minor ? (object)true : null);
            if (this.Library.Element.Flag("EnableModeration"))
            {
                element.SetAttributeValue("Moderation", minor ? SPModerationStatusType.Draft : SPModerationStatusType.Pending);
            }
        }

        private void Commit(Action<XElement> change)
        {
            lock (ContentDatabase.Sync)
            {
                change(this.item.Element);
                ContentDatabase.Save();
            }
        }
    }

    /// <summary>
    /// The files of a folder.
    /// </summary>
    public class SPFileCollection
    {
        private readonly SPFolder folder;

        internal SPFileCollection(SPFolder folder)
        {
            this.folder = folder;
        }

        public SPFile Add(string urlOfFile, byte[] file, bool overwrite)
        {
            return this.Add(urlOfFile, file, new SPFileCollectionAddParameters { Overwrite = overwrite });
        }

        /// <summary>
        /// Stores the file and its item. An existing name is refused without Overwrite, and where
        /// the library forces check-out, unless the file is checked out. A new file there starts
        /// checked out; with minor versions on, it starts as a draft.
        /// </summary>
        public SPFile Add(string urlOfFile, byte[] file, SPFileCollectionAddParameters parameters)
        {
            SPList library = this.folder.List;
            lock (ContentDatabase.Sync)
            {
                SPListItem existing = library.Items.FirstOrDefault(i => i.Element.Get("Folder") == this.folder.ServerRelativeUrl && i.Name == urlOfFile);
                bool checkedOut = existing != null && existing.Element.Flag("CheckedOut");
                if (existing != null && !parameters.Overwrite)
                {
                    throw new SPException("A file with the name " + this.folder.ServerRelativeUrl + "/" + urlOfFile + " already exists.");
                }
                if (existing != null && library.ForceCheckout && !checkedOut)
                {
                    throw new SPException("The file " + this.folder.ServerRelativeUrl + "/" + urlOfFile + " is not checked out. You must first check out this document before making changes.");
                }

                XElement element = existing?.Element;
                if (element == null)
                {
                    element = new XElement("Item", new XAttribute("ID", library.NextId()), new XAttribute("Name", urlOfFile), new XAttribute("Folder", this.folder.ServerRelativeUrl), new XAttribute("Type", "File"));
                    library.Element.Add(element);
                }
                element.SetElementValue("Content", Convert.ToBase64String(file));
                element.SetAttributeValue("CheckedOut", library.ForceCheckout || checkedOut ? (object)true : null);
                SPListItem item = new SPListItem(library, element);
                item.File.SetVersion(element, library.Element.Flag("EnableMinorVersions"));
                ContentDatabase.Save();
                return item.File;
            }
        }
    }

    /// <summary>
    /// How Files.Add treats an existing file and invalid data.
    /// </summary>
    public class SPFileCollectionAddParameters
    {
        public bool AutoCheckoutOnInvalidData { get; set; }

        public bool Overwrite { get; set; }
    }
}
