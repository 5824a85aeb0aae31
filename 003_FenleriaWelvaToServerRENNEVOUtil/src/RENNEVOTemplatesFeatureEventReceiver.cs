/*
 * Installs the feature's bundled templates into the site collection's galleries and removes them
 * again. On activation it looks in the feature's install folder for ListTemplates, MasterPages and
 * SiteTemplates subfolders. For each one that exists, it hands the matching files and gallery to
 * UploadTemplates, which replaces same-named gallery files and then checks in, publishes and
 * approves the new file. On deactivation DeleteTemplates removes three fixed file names from the
 * same galleries, whatever activation uploaded. Install and uninstall do nothing.
 */
using System;
using System.IO;
using System.Security.Permissions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;

namespace Fenleria.WelvaTo.Server.RENNEVOUtilities
{
	/// <summary>
	/// Uploads the feature's templates into the site galleries on activation
	/// and removes them on deactivation.
	/// </summary>
	public class RENNEVOTemplatesFeatureEventReceiver : SPFeatureReceiver
    {
       
         public override void FeatureActivated(SPFeatureReceiverProperties properties)
         {

             // The parent is cast to SPSite, so the feature must be scoped to a site collection;
             // any other parent makes the cast throw before the null check is reached.
             SPSite site = (SPSite)properties.Feature.Parent;
             if (site != null)
             {
                 try
                 {
                     string rootPath = properties.Definition.RootDirectory;

                     // Without the trailing backslash, "ListTemplates" would be glued onto the
                     // folder name instead of forming a subfolder path, e.g. "...\MyFeature" would
                     // become "...\MyFeatureListTemplates".
                     if (!rootPath.EndsWith("\\"))
                     {
                         rootPath += "\\";
                     }

                     // List Templates

                     string listTemplateDirectory = rootPath + "ListTemplates";

                     // A missing folder skips that gallery entirely, while an empty folder gives
                     // an empty array, for which UploadTemplates does nothing.
                     if (Directory.Exists(listTemplateDirectory))
                     {
                         // Only files directly in the folder are taken; subfolders are ignored.
                         string[] listTemplatesFilePaths = Directory.GetFiles(listTemplateDirectory, "*.stp", SearchOption.TopDirectoryOnly);

                         // GetCatalog's result is cast to a document library; if it were not one,
                         // the cast would throw rather than reach the null check in
                         // UploadTemplates.
                         SPDocumentLibrary listTemplateGallery = (SPDocumentLibrary)site.GetCatalog(SPListTemplateType.ListTemplateCatalog);

                         UploadTemplates(listTemplateGallery, listTemplatesFilePaths);
                     }

                     // Master Page Templates

                     string masterPageTemplateDirectory = rootPath + "MasterPages";

                     if (Directory.Exists(masterPageTemplateDirectory))
                     {
                         string[] masterPagesFilePaths = Directory.GetFiles(masterPageTemplateDirectory, "*.master", SearchOption.TopDirectoryOnly);

                         SPDocumentLibrary masterPagesGallery = (SPDocumentLibrary)site.GetCatalog(SPListTemplateType.MasterPageCatalog);

                         UploadTemplates(masterPagesGallery, masterPagesFilePaths);
                     }

                     // Site Templates

                     string siteTemplateDirectory = rootPath + "SiteTemplates";

                     if (Directory.Exists(siteTemplateDirectory))
                     {
                         // Site templates share the .stp extension with list templates, so only
                         // the folder decides which gallery a file goes to.
                         string[] siteTemplatesFilePaths = Directory.GetFiles(siteTemplateDirectory, "*.stp", SearchOption.TopDirectoryOnly);

                         SPDocumentLibrary siteTemplatesGallery = (SPDocumentLibrary)site.GetCatalog(SPListTemplateType.WebTemplateCatalog);

                         UploadTemplates(siteTemplatesGallery, siteTemplatesFilePaths);
                     }
                 }
                 finally
                 {
                     // The site is the feature framework's, which disposes it, so it stays open
                     // here for the receivers and the host that come after.
                 }
             }
         }

         /// <summary>
         /// Removal works by fixed file names, not by the folder contents, so a template file added
         /// to a folder but not named here stays in its gallery after deactivation.
         /// </summary>
         public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
         {
             SPSite site = (SPSite)properties.Feature.Parent;
             if (site != null)
             {
                 try
                 {
                     // List Templates
                     SPDocumentLibrary listTemplatesGallery = (SPDocumentLibrary)site.GetCatalog(SPListTemplateType.ListTemplateCatalog);

                     // DeleteTemplates ignores per-item failures, so deactivation goes on to the
                     // master page and site template galleries even if this delete fails.
                     DeleteTemplates(listTemplatesGallery, "FenleriaWelvaToEmailLibrary.stp");

                     // Master Page Templates

                     SPDocumentLibrary masterPagesGallery = (SPDocumentLibrary)site.GetCatalog(SPListTemplateType.MasterPageCatalog);

                     DeleteTemplates(masterPagesGallery, "WelvaTo.master");

                     // Site Templates
                     SPDocumentLibrary siteTemplatesGallery = (SPDocumentLibrary)site.GetCatalog(SPListTemplateType.WebTemplateCatalog);

                     DeleteTemplates(siteTemplatesGallery, "FenleriaWelvaToSiteTemplate.stp");
                    
                       
                 }
                 finally
                 {
                     // The site is the feature framework's, which disposes it.
                 }

             }
         }

         /// <summary>
         /// Nothing is done at install or uninstall; galleries are only changed on activation and
         /// deactivation.
         /// </summary>
         public override void FeatureInstalled(SPFeatureReceiverProperties properties)
         {

         }
         
        public override void FeatureUninstalling(SPFeatureReceiverProperties properties)
	    {
            

	    }

        /// <summary>
        /// Processes files one by one: it finds gallery items whose file name equals the local
        /// file's name, deletes them, adds the file's bytes to the gallery root, then brings the
        /// new item to a published, approved state. A null gallery skips all files.
        /// </summary>
        private void UploadTemplates(SPDocumentLibrary templateGallery, string[] templateFiles)
        {
            if (templateGallery != null)
            {
                // Upload template in gallery

                foreach (string templateFile in templateFiles)
                {
                    FileInfo templateFileInfo = new FileInfo(templateFile);

                    SPQuery Query = new SPQuery();

                    // Define a query that returns the gallery items with the template's file name.

                    Query.Query = string.Format("<Where><Eq><FieldRef Name='FileLeafRef'/><Value Type='Text'>{0}</Value></Eq></Where>", templateFileInfo.Name);

                    // Execute the query.

                    SPListItemCollection TemplateItem = templateGallery.GetItems(Query);

                    // Put the IDs of the items to delete into an array.

                    int[] ids = new int[TemplateItem.Count];

                    // The IDs are copied out first so the deletes run against a fixed list rather
                    // than the query result collection.
                    for (int i = 0; i < TemplateItem.Count; i++)
                    {
                        ids[i] = TemplateItem[i].ID;
                    }
                    
                    // A failure in delete, read or add stops the activation and is reported, so
                    // the feature is never active with a template missing.
                    try
                    {
                         // Delete item from gallery
                        for (int i = 0; i < ids.Length; i++)
                        {
                            templateGallery.Items.DeleteItemById(ids[i]);
                        }
                        
                        byte[] templateFileBytes = File.ReadAllBytes(templateFile);

                        // Overwrite is true, so a same-named file still in the root folder is
                        // replaced rather than causing the add to fail.
                        SPFile spTemplateFile = templateGallery.RootFolder.Files.Add(templateFileInfo.Name, templateFileBytes, true);

                        this.CheckInAndApproveListItem(spTemplateFile.Item);
                    }
                    catch (Exception ex)
                    {
                        // Wrapping keeps the original error as the inner exception and names the
                        // file. Throwing ends the loop, so files earlier in the array stay
                        // uploaded and later ones are not attempted.
                        throw new SPException("The template " + templateFileInfo.Name + " could not be put in the gallery.", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Removes every gallery item whose file name equals templateFilename. No match gives zero
        /// IDs and nothing happens. Each delete has its own try, so one failed delete does not stop
        /// the rest.
        /// </summary>
        private void DeleteTemplates(SPDocumentLibrary templateGallery, string templateFilename)
        {
            if (templateGallery != null)
            {
               
                SPQuery Query = new SPQuery();

                // Define a query that returns the gallery items with the template's file name.

                Query.Query = string.Format("<Where><Eq><FieldRef Name='FileLeafRef'/><Value Type='Text'>{0}</Value></Eq></Where>", templateFilename);

                // Execute the query.

                SPListItemCollection TemplateItem = templateGallery.GetItems(Query);

                // Put the IDs of the items to delete into an array.

                int[] ids = new int[TemplateItem.Count];

                for (int i = 0; i < TemplateItem.Count; i++)
                {
                    ids[i] = TemplateItem[i].ID;
                }

                for (int i = 0; i < ids.Length; i++)
                {
                    try
                    {
                        // Delete item from gallery                      
                        templateGallery.Items.DeleteItemById(ids[i]);
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Moves an uploaded item towards a published, approved state. An item already at Published
        /// returns at once. The checks are separate ifs, not else-ifs, so one call can check in,
        /// publish and approve in turn. Any exception is swallowed, so activation still succeeds
        /// with the item left part way.
        /// </summary>
        private void CheckInAndApproveListItem(SPListItem listItem)
        {
            if(listItem.Level == SPFileLevel.Published)
            {
                return;
            }
            try
            {
                if (listItem.Level == SPFileLevel.Checkout)
                {
                    // A major check-in is used so the file does not stay checked out to the
                    // account that ran the activation.
                    listItem.File.CheckIn("Fenleria WelvaTo Template Feature Activation", SPCheckinType.MajorCheckIn);
                }

                if (listItem.Level == SPFileLevel.Draft)
                {
                    listItem.File.Publish("Fenleria WelvaTo Template Feature Activation");
                }

                // Approval runs only for Pending or Draft moderation status; other statuses, such
                // as Denied, are left unchanged.
                if (listItem.ModerationInformation.Status == SPModerationStatusType.Pending || listItem.ModerationInformation.Status == SPModerationStatusType.Draft)
                {
                    listItem.ModerationInformation.Status = SPModerationStatusType.Approved;

                    listItem.File.Approve("Fenleria WelvaTo Template Feature Activation");
                }
            }
            catch (Exception)
            {

            }
        }
 
 
	}
      
}
