// Stand-in for SharePoint (not SharePoint itself): the enumerations that the parts use.
namespace Microsoft.SharePoint
{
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
        MajorCheckIn,
        OverwriteCheckIn
    }

    public enum SPModerationStatusType
    {
        Approved,
        Denied,
        Pending,
        Draft,
        Scheduled
    }
}
