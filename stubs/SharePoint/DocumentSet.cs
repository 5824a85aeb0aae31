// Stand-in for SharePoint (not SharePoint itself): document sets.
using System.Collections;

namespace Microsoft.Office.DocumentManagement.DocumentSets
{
    using Microsoft.SharePoint;

    /// <summary>
    /// A document set: a folder item of a document set content type.
    /// </summary>
    public class DocumentSet
    {
        private DocumentSet(SPListItem item)
        {
            this.Item = item;
        }

        public SPListItem Item { get; }

        /// <summary>
        /// Makes the folder item with that name and content type in the parent folder.
        /// </summary>
        public static DocumentSet Create(SPFolder parentFolder, string name, SPContentTypeId ctid, Hashtable properties, bool provisionDefaultContent)
        {
            SPListItem item = parentFolder.List.Items.Add(parentFolder.ServerRelativeUrl, SPFileSystemObjectType.Folder, name);
            item.Content.SetAttributeValue("ContentTypeId", ctid.ToString());
            item.SystemUpdate(false);
            return new DocumentSet(item);
        }
    }
}
