// Stand-in for SharePoint (not SharePoint itself): the enumerations that the parts use.
namespace Microsoft.SharePoint
{
    /// <summary>
    /// Numbered 0 to 2 here; SharePoint gives these 114, 116, 121.
    /// </summary>
    public enum SPListTemplateType
    {
        ListTemplateCatalog,
        MasterPageCatalog,
        WebTemplateCatalog
    }

    public enum SPFileLevel
    {
        Published = 1,
        Draft = 2,
        Checkout = 255
    }

    public enum SPCheckinType
    {
        MinorCheckIn,
        MajorCheckIn
    }

    public enum SPModerationStatusType
    {
        Approved,
        Pending,
        Draft
    }
}

namespace Microsoft.SharePoint
{
    public enum PAGETYPE
    {
        PAGE_DISPLAYFORM = 4,
        PAGE_EDITFORM = 6
    }

    public enum SPFileSystemObjectType
    {
        File = 0,
        Folder = 1
    }
}
