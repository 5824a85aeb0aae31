// Stand-in for SharePoint (not SharePoint itself): lists, libraries and their items over the content file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// A list: a List element of its web, whose Url is web-relative and whose flags are the
    /// list's settings (ForceCheckout, EnableMinorVersions, EnableModeration).
    /// </summary>
    public class SPList
    {
        internal readonly SPWeb Web;
        internal readonly XElement Element;

        internal SPList(SPWeb web, XElement element)
        {
            this.Web = web;
            this.Element = element;
        }

        internal static SPList Open(SPWeb web, XElement element)
        {
            return element.Get("Type") == "DocumentLibrary" ? new SPDocumentLibrary(web, element) : new SPList(web, element);
        }

        public SPListItemCollection Items
        {
            get { return new SPListItemCollection(this, this.Element.Elements("Item").Select(i => new SPListItem(this, i))); }
        }

        public bool ForceCheckout
        {
            get { return this.Element.Flag("ForceCheckout"); }
        }

        public SPFolder RootFolder
        {
            get { return new SPFolder(this.Web, this.RootUrl); }
        }

        internal bool IsLibrary
        {
            get { return this is SPDocumentLibrary; }
        }

        public SPFormCollection Forms
        {
            get { return new SPFormCollection(this); }
        }

        /// <summary>
        /// The default view's server-relative URL, as SharePoint forms it for lists and libraries.
        /// </summary>
        public string DefaultViewUrl
        {
            get { return this.RootUrl + (this.IsLibrary ? "/Forms/AllItems.aspx" : "/AllItems.aspx"); }
        }

        internal string RootUrl
        {
            get { return this.Web.ServerRelativeUrl.TrimEnd('/') + "/" + this.Element.Get("Url"); }
        }

        public SPListItem GetItemById(int id)
        {
            SPListItem item = this.Items.FirstOrDefault(i => i.ID == id);
            if (item == null)
            {
                throw new ArgumentException("Item does not exist. It may have been deleted by another user.");
            }
            return item;
        }

        /// <summary>
        /// The items that the query's Eq on FileLeafRef selects.
        /// </summary>
        public SPListItemCollection GetItems(SPQuery query)
        {
            Match eq = Regex.Match(query.Query, "<Eq><FieldRef Name='FileLeafRef'/><Value[^>]*>(.*)</Value></Eq>");
            string leafName = eq.Groups[1].Value;
            return new SPListItemCollection(this, this.Items.Where(i => i.Name == leafName));
        }

        /// <summary>
        /// Takes the list's next item id; ids are never given twice.
        /// </summary>
        internal int NextId()
        {
            int id = (int?)this.Element.Attribute("NextID") ?? this.Element.Elements("Item").Select(i => (int)i.Attribute("ID")).DefaultIfEmpty(0).Max() + 1;
            this.Element.SetAttributeValue("NextID", id + 1);
            return id;
        }
    }

    /// <summary>
    /// A document library, a list whose items hold files.
    /// </summary>
    public class SPDocumentLibrary : SPList
    {
        internal SPDocumentLibrary(SPWeb web, XElement element) : base(web, element)
        {
        }
    }

    /// <summary>
    /// A list's items, read when the collection is made.
    /// </summary>
    public class SPListItemCollection : IEnumerable<SPListItem>
    {
        private readonly SPList list;
        private readonly List<SPListItem> items;

        internal SPListItemCollection(SPList list, IEnumerable<SPListItem> items)
        {
            this.list = list;
            this.items = items.ToList();
        }

        public int Count
        {
            get { return this.items.Count; }
        }

        public SPListItem this[int index]
        {
            get { return this.items[index]; }
        }

        /// <summary>
        /// A new item in the list's root folder.
        /// </summary>
        public SPListItem Add()
        {
            return new SPListItem(this.list, null, SPFileSystemObjectType.File, null);
        }

        public SPListItem Add(string folderUrl, SPFileSystemObjectType underlyingObjectType)
        {
            return new SPListItem(this.list, folderUrl, underlyingObjectType, null);
        }

        public SPListItem Add(string folderUrl, SPFileSystemObjectType underlyingObjectType, string leafName)
        {
            return new SPListItem(this.list, folderUrl, underlyingObjectType, leafName);
        }

        /// <summary>
        /// Removes the item and its file; an unknown id throws.
        /// </summary>
        public void DeleteItemById(int id)
        {
            lock (ContentDatabase.Sync)
            {
                XElement item = this.list.Element.Elements("Item").FirstOrDefault(i => (int)i.Attribute("ID") == id);
                if (item == null)
                {
                    throw new ArgumentException("Item does not exist. It may have been deleted by another user.");
                }
                item.Remove();
                ContentDatabase.Save();
            }
        }

        public IEnumerator<SPListItem> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    /// <summary>
    /// A list item, with its file where it has one. A new item has no element until SystemUpdate
    /// gives it its id; values and attachments set on an item are kept until then.
    /// </summary>
    public class SPListItem
    {
        internal readonly SPList List;
        internal XElement Element;
        private readonly Dictionary<string, string> changes = new Dictionary<string, string>();
        private readonly Dictionary<string, byte[]> newAttachments = new Dictionary<string, byte[]>();
        private readonly XElement newElement;

        internal SPListItem(SPList list, XElement element)
        {
            this.List = list;
            this.Element = element;
        }

        internal SPListItem(SPList list, string folderUrl, SPFileSystemObjectType type, string leafName)
        {
            this.List = list;
            this.newElement = new XElement("Item", new XAttribute("Folder", string.IsNullOrEmpty(folderUrl) ? list.RootUrl : list.Web.ToServerRelative(folderUrl)));
            if (type == SPFileSystemObjectType.Folder)
            {
                this.newElement.SetAttributeValue("Type", "Folder");
                this.newElement.SetAttributeValue("Name", leafName);
            }
        }

        public int ID
        {
            get { return (int?)this.Element?.Attribute("ID") ?? 0; }
        }

        internal string Name
        {
            get { return (this.Element ?? this.newElement).Get("Name"); }
        }

        internal string Url
        {
            get { return this.Element.Get("Folder") + "/" + this.Name; }
        }

        public string Title
        {
            get { return this.Value("Title") ?? this.Name ?? ""; }
        }

        public SPWeb Web
        {
            get { return this.List.Web; }
        }

        public SPList ParentList
        {
            get { return this.List; }
        }

        public SPListItemCollection ListItems
        {
            get { return this.List.Items; }
        }

        public SPFieldCollection Fields
        {
            get { return new SPFieldCollection(this.List); }
        }

        public SPAttachmentCollection Attachments
        {
            get { return new SPAttachmentCollection(this); }
        }

        internal XElement Content
        {
            get { return this.Element ?? this.newElement; }
        }

        /// <summary>
        /// A field's value, by internal name or title; an unknown field throws.
        /// </summary>
        public object this[string fieldName]
        {
            get { return this.Value(this.Fields[fieldName].InternalName); }
            set { this.changes[this.Fields[fieldName].InternalName] = value?.ToString(); }
        }

        public object this[Guid fieldId]
        {
            get { return this.Value(this.Fields[fieldId].InternalName); }
            set { this.changes[this.Fields[fieldId].InternalName] = value?.ToString(); }
        }

        public SPFile File
        {
            get { return new SPFile(this.List.Web, this.Element.Get("Folder") + "/" + this.Name, this); }
        }

        /// <summary>
        /// Checkout while the file is checked out, Draft while its newest version is minor, else
        /// Published.
        /// </summary>
        public SPFileLevel Level
        {
            get
            {
                if (this.Element.Flag("CheckedOut"))
                {
                    return SPFileLevel.Checkout;
                }
                return this.Element.Flag("Minor") ? SPFileLevel.Draft : SPFileLevel.Published;
            }
        }

        public SPModerationInformation ModerationInformation
        {
            get { return new SPModerationInformation(this); }
        }

        private string Value(string internalName)
        {
            string value;
            if (this.changes.TryGetValue(internalName, out value))
            {
                return value;
            }
            return (string)this.Content.Elements("Value").FirstOrDefault(v => v.Get("Field") == internalName);
        }

        internal bool HasAttachment(string name)
        {
            return this.newAttachments.ContainsKey(name) || this.Content.Elements("Attachment").Any(a => a.Get("Name") == name);
        }

        internal void AddAttachment(string name, byte[] data)
        {
            this.newAttachments.Add(name, data);
        }

        /// <summary>
        /// Commits the item's values and attachments; a new item gets its id here.
        /// </summary>
        public void SystemUpdate(bool incrementListItemVersion)
        {
            lock (ContentDatabase.Sync)
            {
                if (this.Element == null)
                {
                    this.newElement.SetAttributeValue("ID", this.List.NextId());
                    this.List.Element.Add(this.newElement);
                    this.Element = this.newElement;
                }
                foreach (KeyValuePair<string, string> change in this.changes)
                {
                    this.Element.Elements("Value").Where(v => v.Get("Field") == change.Key).Remove();
                    this.Element.Add(new XElement("Value", new XAttribute("Field", change.Key), change.Value));
                }
                foreach (KeyValuePair<string, byte[]> attachment in this.newAttachments)
                {
                    this.Element.Add(new XElement("Attachment", new XAttribute("Name", attachment.Key), Convert.ToBase64String(attachment.Value)));
                }
                this.changes.Clear();
                this.newAttachments.Clear();
                ContentDatabase.Save();
            }
        }
    }

    /// <summary>
    /// An item's attachments; a name the item already has is refused.
    /// </summary>
    public class SPAttachmentCollection
    {
        private readonly SPListItem item;

        internal SPAttachmentCollection(SPListItem item)
        {
            this.item = item;
        }

        public void Add(string leafName, byte[] data)
        {
            if (this.item.HasAttachment(leafName))
            {
                throw new SPException("A file with the name " + leafName + " already exists.");
            }
            this.item.AddAttachment(leafName, data);
        }
    }

    /// <summary>
    /// An item's approval status, kept in its Moderation attribute.
    /// </summary>
    public class SPModerationInformation
    {
        private readonly SPListItem item;

        internal SPModerationInformation(SPListItem item)
        {
            this.item = item;
        }

        public SPModerationStatusType Status
        {
            get { return (SPModerationStatusType)Enum.Parse(typeof(SPModerationStatusType), this.item.Element.Get("Moderation") ?? "Approved"); }
            set
            {
                lock (ContentDatabase.Sync)
                {
                    this.item.Element.SetAttributeValue("Moderation", value);
                    ContentDatabase.Save();
                }
            }
        }
    }

    /// <summary>
    /// A list's display and edit forms, at the URLs SharePoint gives them.
    /// </summary>
    public class SPFormCollection
    {
        private readonly SPList list;

        internal SPFormCollection(SPList list)
        {
            this.list = list;
        }

        public SPForm this[PAGETYPE type]
        {
            get
            {
                string page = type == PAGETYPE.PAGE_EDITFORM ? "EditForm.aspx" : "DispForm.aspx";
                return new SPForm(this.list.Element.Get("Url") + (this.list.IsLibrary ? "/Forms/" : "/") + page);
            }
        }
    }

    /// <summary>
    /// A list form, with its web-relative URL.
    /// </summary>
    public class SPForm
    {
        internal SPForm(string url)
        {
            this.Url = url;
        }

        public string Url { get; }
    }

    /// <summary>
    /// A CAML query; only its text is kept.
    /// </summary>
    public class SPQuery
    {
        public string Query { get; set; }
    }
}
