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

        internal string RootUrl
        {
            get { return this.Web.ServerRelativeUrl.TrimEnd('/') + "/" + this.Element.Get("Url"); }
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
    /// A list item, with its file where it has one.
    /// </summary>
    public class SPListItem
    {
        internal readonly SPList List;
        internal XElement Element;

        internal SPListItem(SPList list, XElement element)
        {
            this.List = list;
            this.Element = element;
        }

        public int ID
        {
            get { return (int?)this.Element.Attribute("ID") ?? 0; }
        }

        internal string Name
        {
            get { return this.Element.Get("Name"); }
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
    /// A CAML query; only its text is kept.
    /// </summary>
    public class SPQuery
    {
        public string Query { get; set; }
    }
}
