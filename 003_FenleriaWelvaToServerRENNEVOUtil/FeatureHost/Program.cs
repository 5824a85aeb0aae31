using System;
using Microsoft.SharePoint;

namespace Fenleria.WelvaTo.Server.RENNEVOUtilities.FeatureHost
{
    /// <summary>
    /// Does SharePoint's part for the templates feature, and no more: it opens the site by URL and
    /// calls the receiver with the site as the feature's parent and the feature's folder as the
    /// definition's root directory.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Usage: activate|deactivate siteUrl featureFolder
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 3 || (args[0] != "activate" && args[0] != "deactivate"))
            {
                Console.Error.WriteLine("usage: FeatureHost.exe activate|deactivate siteUrl featureFolder");
                return 1;
            }

            SPFeatureReceiverProperties properties = new SPFeatureReceiverProperties();
            properties.Feature = new SPFeature { Parent = new SPSite(args[1]) };
            properties.Definition = new SPFeatureDefinition { RootDirectory = System.IO.Path.GetFullPath(args[2]) };

            RENNEVOTemplatesFeatureEventReceiver receiver = new RENNEVOTemplatesFeatureEventReceiver();
            if (args[0] == "activate")
            {
                receiver.FeatureActivated(properties);
            }
            else
            {
                receiver.FeatureDeactivating(properties);
            }
            return 0;
        }
    }
}
