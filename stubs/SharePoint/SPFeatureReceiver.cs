// Stand-in for SharePoint (not SharePoint itself): what the feature framework hands a receiver.
namespace Microsoft.SharePoint
{
    /// <summary>
    /// The base of a feature's receiver; the feature framework calls these.
    /// </summary>
    public abstract class SPFeatureReceiver
    {
        public abstract void FeatureActivated(SPFeatureReceiverProperties properties);

        public abstract void FeatureDeactivating(SPFeatureReceiverProperties properties);

        public abstract void FeatureInstalled(SPFeatureReceiverProperties properties);

        public abstract void FeatureUninstalling(SPFeatureReceiverProperties properties);
    }

    /// <summary>
    /// The feature being changed and its definition.
    /// </summary>
    public class SPFeatureReceiverProperties
    {
        public SPFeature Feature { get; set; }

        public SPFeatureDefinition Definition { get; set; }
    }

    /// <summary>
    /// An activated feature; Parent is the SPSite of a site-scoped one.
    /// </summary>
    public class SPFeature
    {
        public object Parent { get; set; }
    }

    /// <summary>
    /// A feature's definition; RootDirectory is the feature's folder.
    /// </summary>
    public class SPFeatureDefinition
    {
        public string RootDirectory { get; set; }
    }
}
