/*
 * Runs as an ASMX SOAP service inside a SharePoint request. It uploads files into document
 * libraries or as list-item attachments, creates list items, folders and document sets, sets
 * column values on them, queries Business Connectivity Services external content types for picker
 * rows and single-record matches, and returns taxonomy term suggestions. Column values arrive as
 * strings of the form "Name^Value" or "Name^Value^Marker". They flow through
 * ApplyMetadataToListItem, which hands marked entries to SetTaxonomyColumn or SetBCSColumn, and
 * the caller then saves the item once with SystemUpdate. Each public WebMethod delegates to a
 * private twin and reports results or failures as an XmlDocument (or string) rather than throwing.
 * The BCS methods share one pattern: open a service-context scope, fetch the entity from the
 * farm's BdcService catalog, then use ConvertStringValueToRequiredBCSType and the filter helpers
 * to set finder filter values.
 */
using System;
using System.Xml;
using System.Web;
using System.Web.UI;
using System.Web.Services;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Web.Services.Protocols;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using System.Resources;
using System.Reflection;
using System.IO;
using Microsoft.SharePoint.BusinessData.SharedService;

using Microsoft.Office.DocumentManagement.DocumentSets;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.BusinessData.MetadataModel;
using Microsoft.BusinessData.MetadataModel.Collections;
using Microsoft.BusinessData.Runtime;
using Microsoft.BusinessData.Infrastructure;
using System.Data;

namespace FileToWSS
{
    /// <summary>
    /// The class keeps no fields, so every call works only from its arguments and the current
    /// HttpContext; nothing is carried from one request to the next.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class FileToWSS : System.Web.Services.WebService
    {
        
        /// <summary>
        /// ASMX creates a fresh instance for each request, so this constructor has nothing to set
        /// up.
        /// </summary>
        public FileToWSS()
        {
        }

        [WebMethod]
        public string GetServerVersion()
        {
            // Returns the fixed release label from the private twin; changing the string there
            // changes what every caller receives.
            return GetServerVersionPrivate();               
        }
        private string GetServerVersionPrivate()
        {        
            // A constant label; it is not read from the assembly or from the farm.
            return "Release 7.12 (Build 28.0.0 - Server)";
        }

        [WebMethod]
        public int GetWelvaToReleaseNumber()
        {
            // Same delegation pattern as GetServerVersion, but returns an integer.
            return GetWelvaToReleaseNumberPrivate();               
        }
        private int GetWelvaToReleaseNumberPrivate()
        {
            // A constant; it is not computed from the label returned by GetServerVersionPrivate.
            return 280000;
        }

        /********************************************
         * FILE UPLOAD ROUTINES
         * *****************************************/

        private void addDetailElementToXml(XmlNode parentXmlElement, string newElementName, string newElementValue)
        {
            // The element is created through the parent's OwnerDocument so it belongs to the same
            // document, and the parent need not yet be attached to it. The BCS error paths build
            // their error node first, add details, and append it afterwards. For ("returncode",
            // "0") this yields <returncode value="0"/>, with the value held in an attribute rather
            // than as text.
            XmlNode result = parentXmlElement.OwnerDocument.CreateElement(newElementName);

            XmlAttribute valueAttribute = parentXmlElement.OwnerDocument.CreateAttribute("value");
            valueAttribute.Value = newElementValue;
            result.Attributes.Append(valueAttribute);

            parentXmlElement.AppendChild(result);
        }

        [WebMethod]
        public XmlDocument CreateListItemWithAttachmentResults(string fileName, byte[] fileContents, string listUrl, string[] metaData, string itemID)
        {
            // Thin SOAP entry point; all work and error handling happen in the private method.
            return CreateListItemWithAttachmentResultsPrivate(fileName, fileContents, listUrl, metaData, itemID);
        }

        /// <summary>
        /// Attaches fileContents to a list item: a new item when itemID is "", otherwise the
        /// existing item with that numeric ID. Returns a results document with viewUrl, editUrl,
        /// status, resultsMessage, an empty fileUrl and fileName. Returns null when the list cannot
        /// be resolved.
        /// </summary>
        private XmlDocument CreateListItemWithAttachmentResultsPrivate(string fileName, byte[] fileContents, string listUrl, string[] metaData, string itemID)
        {
            // Both are declared outside the try so the catch block can add failure elements to the
            // same document. If the exception comes before the results element exists, the catch
            // returns xmlDoc unchanged, which may still be null.
            XmlDocument xmlDoc = null;
            XmlNode results = null;
            try
            {
                // The request's site and web are SharePoint's, which disposes them.
                SPSite site = SPControl.GetContextSite(this.Context);
                {
                    // Like the site, the context web is owned by SharePoint, so it is not wrapped
                    // in a using block here.
                    SPWeb web = SPControl.GetContextWeb(this.Context);
                    {
                        // The folder's Item property is used below to tell whether listUrl points
                        // at the list's root or at a subfolder.
                        SPFolder folder = web.GetFolder(listUrl);
                        // When the list is missing it still returns a folder, but has a null item property
                        SPList myList = web.GetList(listUrl); 
                        // The document is created only after the list lookups, so a failure in
                        // GetFolder or GetList leaves xmlDoc null and the method returns null.
                        xmlDoc = new XmlDocument();
                        SPListItem listItem;

                        //prepare results xml
                        XmlNode xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                        xmlDoc.AppendChild(xmlDeclaration);
                        results = xmlDoc.CreateElement("results"); xmlDoc.AppendChild(results);

                        // The name is repaired one character at a time, rescanning from the start
                        // after each replacement until the utility reports -1. For example,
                        // "a?b*.txt" becomes "a_b*.txt" and then "a_b_.txt".
                        int charPosition = SPUrlUtility.IndexOfIllegalCharInUrlLeafName(fileName);
                        while (charPosition > -1)
                        {
                            // Remove followed by Insert at the same index keeps the length
                            // unchanged, so the next scan sees a string of the same length with
                            // one fewer flagged character.
                            fileName = fileName.Remove(charPosition, 1);
                            fileName = fileName.Insert(charPosition, "_");

                            charPosition = SPUrlUtility.IndexOfIllegalCharInUrlLeafName(fileName);
                        }
                        // '+' and ',' are replaced regardless of what the utility reports, so
                        // "a+b,c.txt" ends as "a_b_c.txt".
                        fileName = fileName.Replace("+", "_");
                        fileName = fileName.Replace(",", "_");

                        // A null list skips everything below and falls through to return null, so
                        // the caller receives no results document and no Failed status.
                        if (myList != null)
                        {
                            // Only the exact empty string means "create a new item". A null itemID
                            // goes to the else branch, where Convert.ToInt32(null) yields 0 and
                            // item 0 is looked up.
                            if (itemID == "")
                            {
                                if (folder.Item == null)
                                { // this is the blank string which appears as the folder.URL when a library is on the root    
                                    listItem = myList.Items.Add();
                                }
                                else
                                {
                                    // Adding through the folder's list with the folder's
                                    // server-relative URL places the new item inside that
                                    // subfolder rather than at the list root.
                                    listItem = folder.Item.ListItems.Add(folder.ServerRelativeUrl, SPFileSystemObjectType.File);
                                }
                            }
                            else
                            {
                                // A non-numeric itemID throws here. The catch block then reports
                                // it as Failed with the exception message.
                                listItem = myList.GetItemById(Convert.ToInt32(itemID));
                            }

                            // An existing item only gains the attachment; its column values are
                            // left as they were.
                            if (itemID == "") //only apply metdata for new uploads
                            {
                                // Metadata is written to the in-memory item before the attachment
                                // is added, so the single SystemUpdate below saves both.
                                this.ApplyMetadataToListItem(site, listItem, metaData);
                            }
                            listItem.Attachments.Add(fileName, fileContents);

                            // SystemUpdate(false) saves without changing the Modified and Editor
                            // values and without creating a new version.
                            listItem.SystemUpdate(false);

                            // Both URLs are built as web URL + "/" + form URL + "?ID=" + item ID,
                            // for example {web}/Lists/Tasks/DispForm.aspx?ID=7. The edit URL uses
                            // the edit form instead of the display form.
                            string itemUrl = listItem.Web.Url + "/" + listItem.ParentList.Forms[PAGETYPE.PAGE_DISPLAYFORM].Url + "?ID=" + listItem.ID;
                            string itemEditUrl = listItem.Web.Url + "/" + listItem.ParentList.Forms[PAGETYPE.PAGE_EDITFORM].Url + "?ID=" + listItem.ID;

                            XmlNode resultsViewUrl = xmlDoc.CreateElement("viewUrl");
                            resultsViewUrl.InnerText = itemUrl;
                            results.AppendChild(resultsViewUrl);

                            XmlNode resultsEditUrl = xmlDoc.CreateElement("editUrl");
                            resultsEditUrl.InnerText = itemEditUrl;
                            results.AppendChild(resultsEditUrl);

                            XmlNode resultsStatus = xmlDoc.CreateElement("status");
                            resultsStatus.InnerText = "Success";
                            results.AppendChild(resultsStatus);

                            XmlNode resultsMessage = xmlDoc.CreateElement("resultsMessage");
                            // The message embeds the item ID between '|' and '^', for example
                            // "Success|12^File a_b.txt uploaded successfully.". Callers parsing
                            // this string depend on that layout.
                            resultsMessage.InnerText = "Success" + "|" + listItem.ID.ToString() + "^" +"File " + fileName + " uploaded successfully."; 
                            results.AppendChild(resultsMessage);

                            XmlNode fileUrl = xmlDoc.CreateElement("fileUrl");
                            // Attachments have no library path of their own here, so fileUrl is
                            // always empty in this method.
                            fileUrl.InnerText = "";
                            results.AppendChild(fileUrl);

                            XmlNode fileNameNode = xmlDoc.CreateElement("fileName");
                            fileNameNode.InnerText = fileName;
                            results.AppendChild(fileNameNode);

                            return xmlDoc;

                        }
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                // When results is null, the exception came before the results element was built,
                // and no failure details can be added.
                if (results != null)
                {
                    // Each element is looked up first so the failure path adds only what is
                    // missing. An element already written keeps its value, so the document never
                    // holds two status elements.
                    XmlNode resultsStatus = xmlDoc.SelectSingleNode("//status");
                    XmlNode resultsMessage = xmlDoc.SelectSingleNode("//resultsMessage");
                    XmlNode resultsFileName = xmlDoc.SelectSingleNode("//fileName");

                    if (resultsStatus == null)
                    {
                        resultsStatus = xmlDoc.CreateElement("status");
                        resultsStatus.InnerText = "Failed";
                        results.AppendChild(resultsStatus);
                    }
                    if (resultsMessage == null)
                    {
                        resultsMessage = xmlDoc.CreateElement("resultsMessage");
                        // Failure messages follow "Failed|<exception message>::<exception
                        // source>", mirroring the "Success|..." layout.
                        resultsMessage.InnerText = "Failed" + "|" + ex.Message + "::" + ex.Source;
                        results.AppendChild(resultsMessage);
                    }
                    if (resultsFileName == null)
                    {
                        resultsFileName = xmlDoc.CreateElement("fileName");
                        // fileName holds the sanitised name if sanitising finished before the
                        // failure; otherwise it holds the name as received.
                        resultsFileName.InnerText = fileName;
                        results.AppendChild(resultsFileName);
                    }
                }

                return xmlDoc;

            }

        }

        [WebMethod]
        public XmlDocument UploadDocumentWithResults(string fileName, byte[] fileContents, string pathFolder, string[] metaData, bool overwrite, bool autoCheckin)
        {
            // Thin SOAP entry point; all work and error handling happen in the private method.
            return UploadDocumentWithResultsPrivate(fileName, fileContents, pathFolder, metaData, overwrite, autoCheckin);
        }

        /// <summary>
        /// Uploads fileContents into the folder at pathFolder, optionally overwriting an existing
        /// file. It then applies metadata, optionally checks the file in, and returns a results
        /// document. The status is "Success-CheckedOut" when the file is still checked out at the
        /// end, and "Success" otherwise.
        /// </summary>
        private XmlDocument UploadDocumentWithResultsPrivate(string fileName, byte[] fileContents, string pathFolder, string[] metaData, bool overwrite, bool autoCheckin)
        {
            // A null payload returns null straight away, with no results document and no Failed
            // status.
            if (fileContents == null)
                return null;

            XmlDocument xmlDoc = null;
            XmlNode results = null;
            try
            {

                // The request's site and web are SharePoint's, which disposes them.
                SPSite site = SPControl.GetContextSite(this.Context);
                {
                    // Like the site, the context web is owned by SharePoint and is not disposed
                    // here.
                    SPWeb web = SPControl.GetContextWeb(this.Context);
                    {
                        // pathFolder is used twice: to resolve the folder, and as a plain string
                        // prefix for the file lookup and the returned fileUrl.
                        SPFolder folder = web.GetFolder(pathFolder);

                        xmlDoc = new XmlDocument();

                        //prepare results xml
                        XmlNode xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                        xmlDoc.AppendChild(xmlDeclaration);
                        results = xmlDoc.CreateElement("results");
                        xmlDoc.AppendChild(results);

                        // Same sanitising loop as in the attachment upload, so both entry points
                        // produce the same stored name for the same input.
                        int charPosition = SPUrlUtility.IndexOfIllegalCharInUrlLeafName(fileName);
                        while (charPosition > -1)
                        {
                            fileName = fileName.Remove(charPosition, 1);
                            fileName = fileName.Insert(charPosition, "_");

                            charPosition = SPUrlUtility.IndexOfIllegalCharInUrlLeafName(fileName);
                        }
                        fileName = fileName.Replace("+", "_");
                        fileName = fileName.Replace(",", "_");

                        string newFileName = fileName;
                        // GetFile returns an object even when nothing exists at that URL, so
                        // Exists is checked before any check-out is attempted.
                        SPFile existingFile = web.GetFile(pathFolder + "/" + newFileName);
                        // The check-out only happens when the caller asked to overwrite, the file
                        // exists, the library forces check-out, and nobody holds the file yet.
                        // Otherwise the file is left as it is.
                        if (existingFile.Exists && overwrite)
                        {
                            if (folder.DocumentLibrary != null &&
                                folder.DocumentLibrary.ForceCheckout &&
                                existingFile.CheckOutType == SPFile.SPCheckOutType.None)
                            {
                                existingFile.CheckOut();
                            }
                        }

                        // AutoCheckoutOnInvalidData makes SharePoint leave the new file checked
                        // out, instead of failing, when required column data is invalid or
                        // missing.
                        SPFileCollectionAddParameters parameters = new SPFileCollectionAddParameters();
                        parameters.AutoCheckoutOnInvalidData = true;
                        // With Overwrite false and an existing file of the same name, Files.Add
                        // throws. The catch block then reports Failed with the exception message.
                        parameters.Overwrite = overwrite;

                        SPFile newFile = folder.Files.Add(newFileName, fileContents, parameters);

                        // When the caller does not want an automatic check-in, the file is checked
                        // out before metadata is applied. It then stays checked out, and the
                        // status reports Success-CheckedOut.
                        if (!autoCheckin)
                        {
                            if (newFile.CheckOutType == SPFile.SPCheckOutType.None)
                            {
                                newFile.CheckOut();
                            }
                        }
                        SPListItem item = newFile.Item;
                        // Metadata is applied after the file exists, because the library item
                        // behind the file is created only by Files.Add.
                        ApplyMetadataToListItem(site, item, metaData);

                        // SystemUpdate(false) saves the column values without changing Modified or
                        // Editor and without creating a new version.
                        item.SystemUpdate(false);

                        // The check-in happens after the metadata save, so the checked-in version
                        // includes the new column values. It runs only if the file is actually
                        // checked out, whether by the forced check-out above or by
                        // AutoCheckoutOnInvalidData.
                        if (autoCheckin)
                        {
                            if (newFile.CheckOutType != SPFile.SPCheckOutType.None)
                            {
                                newFile.CheckIn("");
                            }
                        }
                        string itemUrl = item.Web.Url + "/" + item.ParentList.Forms[PAGETYPE.PAGE_DISPLAYFORM].Url + "?ID=" + item.ID;
                        string itemEditUrl = item.Web.Url + "/" + item.ParentList.Forms[PAGETYPE.PAGE_EDITFORM].Url + "?ID=" + item.ID;

                        // The Source value is the scheme-and-host part of the web URL, followed by
                        // the list's default view URL and "?rootfolder=" plus the folder URL. It
                        // is URL-encoded and appended only to the edit URL, so the edit form
                        // returns to that folder's view after saving.
                        string sourceTemp = new Uri(item.Web.Url).GetLeftPart(UriPartial.Authority) + item.ParentList.DefaultViewUrl + "?rootfolder=" + folder.Url;
                        string sourceEncoded = SPEncode.UrlEncode(sourceTemp);
                        string sourceString = "&Source=" + sourceEncoded;

                        XmlNode resultsViewUrl = xmlDoc.CreateElement("viewUrl");
                        resultsViewUrl.InnerText = itemUrl;
                        results.AppendChild(resultsViewUrl);

                        XmlNode resultsEditUrl = xmlDoc.CreateElement("editUrl");
                        resultsEditUrl.InnerText = itemEditUrl + sourceString;
                        results.AppendChild(resultsEditUrl);

                        XmlNode resultsStatus = xmlDoc.CreateElement("status");

                        // The check-out state is read after the optional check-in. A file that
                        // failed to check in, or that was deliberately left checked out, reports
                        // Success-CheckedOut.
                        if (newFile.CheckOutType != SPFile.SPCheckOutType.None)
                            resultsStatus.InnerText = "Success-CheckedOut";
                        else
                            resultsStatus.InnerText = "Success";

                        results.AppendChild(resultsStatus);

                        XmlNode resultsMessage = xmlDoc.CreateElement("resultsMessage");
                        // Unlike the attachment upload, this message carries no item ID; callers
                        // get the ID only through the viewUrl and editUrl query strings.
                        resultsMessage.InnerText = "Success" + "|" + "File " + fileName + " uploaded successfully.";
                        results.AppendChild(resultsMessage);

                        XmlNode fileUrl = xmlDoc.CreateElement("fileUrl");
                        // fileUrl is pathFolder exactly as passed plus "/" and the stored name,
                        // not a URL rebuilt from the folder object.
                        fileUrl.InnerText = pathFolder + "/" + newFileName;
                        results.AppendChild(fileUrl);

                        XmlNode fileNameNode = xmlDoc.CreateElement("fileName");
                        fileNameNode.InnerText = newFileName;
                        results.AppendChild(fileNameNode);

                        return xmlDoc;
                    }
                }
            }
            catch (Exception ex)
            {
                // Same failure handling as in the attachment upload: only missing status,
                // resultsMessage and fileName elements are added.
                if (results != null)
                {
                    XmlNode resultsStatus = xmlDoc.SelectSingleNode("//status");
                    XmlNode resultsMessage = xmlDoc.SelectSingleNode("//resultsMessage");
                    XmlNode resultsFileName = xmlDoc.SelectSingleNode("//fileName");

                    if (resultsStatus == null)
                    {
                        resultsStatus = xmlDoc.CreateElement("status");
                        resultsStatus.InnerText = "Failed";
                        results.AppendChild(resultsStatus);
                    }
                    if (resultsMessage == null)
                    {
                        resultsMessage = xmlDoc.CreateElement("resultsMessage");
                        // Same "Failed|message::source" layout as the other upload method.
                        resultsMessage.InnerText = "Failed" + "|" + ex.Message + "::" + ex.Source;
                        results.AppendChild(resultsMessage);
                    }
                    if (resultsFileName == null)
                    {
                        resultsFileName = xmlDoc.CreateElement("fileName");
                        resultsFileName.InnerText = fileName;
                        results.AppendChild(resultsFileName);
                    }
                }

                return xmlDoc;
            }

        }

        /**********************************************
         * METADATA FOR EXISTING ITEM ROUTINE
         * *******************************************/

        [WebMethod]
        public XmlDocument SetColumnsUsingWebService(string listUrl, string[] metaData, string itemID, XmlDocument parametersXml)
        {
            // Thin SOAP entry point; the private method receives parametersXml but never reads it.
            return SetColumnsUsingWebServicePrivate(listUrl, metaData, itemID, parametersXml);
        }
        /// <summary>
        /// Updates business-data columns on an existing item identified by list URL and numeric
        /// itemID. Only metadata entries with exactly three '^'-separated parts and the
        /// business-data marker are applied; all other entries are ignored. Returns a results
        /// document with status and resultsMessage.
        /// </summary>
        private XmlDocument SetColumnsUsingWebServicePrivate(string listUrl, string[] metaData, string itemID, XmlDocument parametersXml)
        {
            XmlDocument xmlDoc = null;
            XmlNode statusNode = null;

            try
            {
                // A separate SPSite is opened from the current site URL and disposed by the using
                // block. The list itself is resolved through the context web below.
                using (SPSite site = new SPSite(Microsoft.SharePoint.SPContext.Current.Site.Url))
                {

                    // The request's web is SharePoint's, which disposes it.
                    SPWeb web = SPControl.GetContextWeb(this.Context);
                    {
                        // The list is resolved against the web of the current request, so listUrl
                        // must belong to that web.
                        SPList myList = web.GetList(listUrl);

                        xmlDoc = new XmlDocument();

                        SPListItem listItem;

                        //prepare results xml
                        XmlNode xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                        xmlDoc.AppendChild(xmlDeclaration);
                        statusNode = xmlDoc.CreateElement("results");
                        xmlDoc.AppendChild(statusNode);

                        // A non-numeric itemID throws in Convert.ToInt32, and the catch block
                        // reports it as Failed.
                        listItem = myList.GetItemById(Convert.ToInt32(itemID));

                        if (listItem != null)
                        {
                            // A null metaData array throws when enumerated, which the outer catch
                            // reports as Failed. Individual null entries are simply skipped.
                            foreach (string meta in metaData)
                            {
                                if (meta != null)
                                {
                                    // For example, "Customer^ABC;#Label^<marker>" splits into
                                    // three parts, so GetUpperBound(0) is 2. A two-part entry like
                                    // "Title^x" is ignored by this method.
                                    string[] split = meta.Split('^');
                                    if (split.GetUpperBound(0) == 2)
                                    {
                                        // RENNEVOBusinessDataColumn - update all bdc related columns with relevant value.
                                        if (split[2] == "RENNEVOBusinessDataColumn")
                                        {
                                            // Each column's failure is swallowed, so a bad entry
                                            // does not stop the remaining entries or the save
                                            // below.
                                            try
                                            {
                                                this.SetBCSColumn(listItem, split);
                                            }
                                            catch (Exception)
                                            {

                                            }
                                        }
                                    }
                                }
                            }

                            // One save after all columns are set; as elsewhere,
                            // SystemUpdate(false) keeps Modified, Editor and the version
                            // unchanged.
                            listItem.SystemUpdate(false);

                            XmlNode resultsStatus = xmlDoc.CreateElement("status");
                            resultsStatus.InnerText = "Success";
                            statusNode.AppendChild(resultsStatus);

                            XmlNode resultsMessage = xmlDoc.CreateElement("resultsMessage");
                            resultsMessage.InnerText = "Success" + "|" + "Item properties set successfully.";
                            statusNode.AppendChild(resultsMessage);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // statusNode is null only when the failure came before the results element was
                // built; then xmlDoc is returned without failure details.
                if (statusNode != null)
                {
                    XmlNode resultsStatus = xmlDoc.SelectSingleNode("//status");
                    XmlNode resultsMessage = xmlDoc.SelectSingleNode("//resultsMessage");

                    if (resultsStatus == null)
                    {
                        resultsStatus = xmlDoc.CreateElement("status");
                        resultsStatus.InnerText = "Failed";
                        statusNode.AppendChild(resultsStatus);
                    }
                    if (resultsMessage == null)
                    {
                        resultsMessage = xmlDoc.CreateElement("resultsMessage");
                        resultsMessage.InnerText = "Failed" + "|" + ex.Message + "::" + ex.Source;
                        statusNode.AppendChild(resultsMessage);
                    }
                }
            }
            // Returns a document with no status element when the item lookup returns null; in
            // every other case the document carries Success or Failed.
            return xmlDoc;
        }

        /*************************************************
         * CREATE LIST ITEM ROUTINES - WITH XML RETURN
         * **********************************************/

        [WebMethod]
        public XmlDocument CreateListItemXml(string listID, string[] metaData, string columnValue)
        {
            // Thin SOAP entry point; all work and error handling happen in the private method.
            return CreateListItemPrivateXml(listID, metaData, columnValue);
        }

        /// <summary>
        /// Creates a plain list item, a folder, or a document set, depending on a
        /// "ContentTypeId^..." entry in metaData. It then applies all metadata, saves, and returns
        /// a ListInformation document with the new item's ID, title, a lookup value and a result
        /// message. Every failure is reported as text in ListItemCreateResult inside a
        /// ListInformation document.
        /// </summary>
        private XmlDocument CreateListItemPrivateXml(string listID, string[] metaData, string columnValue)
        {
            try
            {
                // Unlike the upload methods, this method opens its own site and web and disposes
                // them through using blocks.
                using (SPSite site = new SPSite(Microsoft.SharePoint.SPContext.Current.Site.Url))
                {
                    using (SPWeb web = site.OpenWeb())
                    {
                        SPList tempList = null;
                        // listID must parse as a GUID; otherwise the constructor throws, and the
                        // outer catch reports the message.
                        Guid listID_AsGuid = new Guid(listID);
                        try
                        {
                            // OpenWeb on a site opened from its own URL gives the root web, so the
                            // list is looked for there first. A failure is swallowed, and the
                            // context web is tried next.
                            tempList = web.Lists[listID_AsGuid];
                        }
                        catch (Exception)
                        { }

                        // The fallback uses the current request's web; if the list is missing
                        // there too, the exception reaches the outer catch.
                        if (tempList == null)
                        {
                            // e.g. if called from File Plan
                            // The request's web is SharePoint's, which disposes it, so its list
                            // stays usable below.
                            SPWeb contextWeb = SPControl.GetContextWeb(this.Context);
                            {
                                tempList = contextWeb.Lists[listID_AsGuid];
                            }
                        }

                        bool isContentTypeSet = false;
                        bool isDocumentSetContentTypeSet = false;

                        string itemName = string.Empty;

                        SPContentTypeId contentTypeId = default(SPContentTypeId);

                        foreach (string meta in metaData)
                        {
                            // Matching is case-insensitive, so "ContentTypeId^0x0120D5..." sets
                            // both flags. Any ID starting with 0x0120 marks a folder-style item,
                            // and one starting with 0x0120d5 selects the document-set branch. A
                            // null entry in metaData throws in ToLower here and is reported by the
                            // outer catch, unlike ApplyMetadataToListItem, which skips null
                            // entries.
                            if (meta.ToLower().StartsWith("contenttypeid^0x0120"))
                            {
                                isContentTypeSet = true;
                                if (meta.ToLower().StartsWith("contenttypeid^0x0120d5"))
                                {
                                    isDocumentSetContentTypeSet = true;
                                    // Only document-set IDs are parsed. When several qualifying
                                    // entries are present, the last one wins.
                                    contentTypeId = new SPContentTypeId(meta.Split('^')[1]);
                                }
                            }
                            else if (meta.ToLower().StartsWith("title^"))
                            {
                                // The last "Title^" entry wins, and only the second part is kept:
                                // "title^Report^x" gives "Report", and "Title^" gives "".
                                itemName = meta.Split('^')[1];
                            }
                        }

                        SPListItem listItem = null;
                        // The branches differ only in how the item is created. All three then go
                        // through the same metadata step and save.
                        if (isDocumentSetContentTypeSet)
                        {
                            SPFolder parentFolder = null;
                            // columnValue doubles as the parent folder URL for document sets and
                            // folders, and as a column name for the LookupValue element further
                            // down.
                            if (string.IsNullOrEmpty(columnValue))
                            {
                                parentFolder = tempList.RootFolder;
                            }
                            else
                            {
                                parentFolder = web.GetFolder(columnValue);
                            }

                            System.Collections.Hashtable documentSetProperties = new System.Collections.Hashtable();

                            // The document set is created with an empty property table; its column
                            // values come later from ApplyMetadataToListItem. The final true asks
                            // for the content type's default content to be provisioned.
                            DocumentSet documentSet = DocumentSet.Create(parentFolder, itemName, contentTypeId, documentSetProperties, true);

                            // The item is re-read by ID from tempList, so the metadata step and
                            // the save below work on an item of that list.
                            listItem = tempList.GetItemById(documentSet.Item.ID);
                        }
                        else if (isContentTypeSet)
                        {
                            // columnValue is the parent folder URL and itemName the new folder's
                            // name. The content type is set afterwards, because the
                            // "ContentTypeId^..." entry also passes through
                            // ApplyMetadataToListItem as an ordinary two-part column assignment.
                            listItem = tempList.Items.Add(columnValue, SPFileSystemObjectType.Folder, itemName);
                        }
                        else
                        {
                            listItem = tempList.Items.Add();
                        }

                        // The metadata step never throws, so SystemUpdate(false) always runs. It
                        // saves whatever values could be set, without changing Modified or Editor
                        // and without a new version.
                        ApplyMetadataToListItem(site, listItem, metaData);
                        listItem.SystemUpdate(false);

                        // By this point the item is already saved, so a failure while building the
                        // reply returns error text even though the item exists.
                        try
                        {
                            XmlDocument xmlDoc = new XmlDocument();

                            //prepare results xml
                            XmlNode xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                            xmlDoc.AppendChild(xmlDeclaration);
                            XmlNode packageNode = xmlDoc.CreateElement("ListInformation");
                            xmlDoc.AppendChild(packageNode);

                            XmlNode listNode = xmlDoc.CreateElement("ListItemID");
                            listNode.InnerText = listItem.ID.ToString();
                            packageNode.AppendChild(listNode);

                            listNode = xmlDoc.CreateElement("ListItemTitle");
                            listNode.InnerText = listItem.Title.ToString();
                            packageNode.AppendChild(listNode);

                            // Reads the column named by columnValue. When that column is missing,
                            // empty or null, the catch leaves the element empty instead of failing
                            // the reply.
                            listNode = xmlDoc.CreateElement("LookupValue");
                            try
                            {
                                listNode.InnerText = listItem[columnValue].ToString();
                            }
                            catch (Exception)
                            {
                                listNode.InnerText = "";
                            }

                            packageNode.AppendChild(listNode);
                            
                            listNode = xmlDoc.CreateElement("ListItemCreateResult");
                            listNode.InnerText = "List Item uploaded successfully.";
                            packageNode.AppendChild(listNode);

                            return xmlDoc;
                        }
                        catch (Exception ex)
                        {
                            // Same shape as the success reply, but with only a
                            // ListItemCreateResult element holding "message::source".
                            XmlDocument xmlDoc = new XmlDocument();

                            //prepare results xml
                            XmlNode xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                            xmlDoc.AppendChild(xmlDeclaration);
                            XmlNode packageNode = xmlDoc.CreateElement("ListInformation");
                            xmlDoc.AppendChild(packageNode);

                            XmlNode listNode = xmlDoc.CreateElement("ListItemCreateResult");
                            listNode.InnerText = ex.Message + "::" + ex.Source;
                            packageNode.AppendChild(listNode);

                            return xmlDoc;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Reached for GUID parsing, list lookup, item creation and save failures. No item
                // ID is reported, although an item may already have been created before the
                // failure.
                XmlDocument xmlDoc = new XmlDocument();

                //prepare results xml
                XmlNode xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                xmlDoc.AppendChild(xmlDeclaration);
                XmlNode packageNode = xmlDoc.CreateElement("ListInformation");
                xmlDoc.AppendChild(packageNode);

                XmlNode listNode = xmlDoc.CreateElement("ListItemCreateResult");
                listNode.InnerText = ex.Message + "::" + ex.Source;
                packageNode.AppendChild(listNode);

                return xmlDoc;
            }
        }

        /// <summary>
        /// Applies each "Name^Value" or "Name^Value^Marker" entry to the item in memory without
        /// saving; the caller must call SystemUpdate. Three-part entries go to the taxonomy or
        /// business-data setter by marker, and three-part entries with any other marker are
        /// ignored. Entries with two parts, or four or more, assign split[1] to the column named
        /// split[0]. A one-part entry throws on split[1] and is skipped.
        /// </summary>
        private void ApplyMetadataToListItem(SPSite site, SPListItem item, string[] metaData)
        {
            try
            {
                // A null metaData array throws here and is swallowed by the outer catch, so no
                // column changes and no error reaches the caller.
                foreach (string meta in metaData)
                {
                    if (meta != null)
                    {
                        string[] split = meta.Split('^');
                        try
                        {
                            // GetUpperBound(0) == 2 means exactly three parts. "A^B^C^D" has an
                            // upper bound of 3 and is treated as a plain "A = B" assignment.
                            if (split.GetUpperBound(0) == 2)
                            {
                                // RENNEVOTaxonomyColumn
                                if (split[2] == "RENNEVOTaxonomyColumn")
                                {
                                    try
                                    {
                                        // The site is passed through so the taxonomy setter can
                                        // open a TaxonomySession for it.
                                        SetTaxonomyColumn(site, item, split);
                                    }
                                    catch (Exception)
                                    {

                                    }

                                }
                                // RENNEVOBusinessDataColumn - update all bdc related columns with relevant value.
                                else if (split[2] == "RENNEVOBusinessDataColumn")
                                {
                                    try
                                    {
                                        this.SetBCSColumn(item, split);
                                    }
                                    catch (Exception)
                                    {

                                    }
                                }
                                // no processing needed
                            }
                            else
                            {
                                // The value is assigned as a string through the indexer by name,
                                // so "Title^Quarterly report" sets Title. SharePoint converts the
                                // value for the column's type; a failed conversion or an unknown
                                // name is caught below.
                                item[split[0]] = split[1]; // standard text column, or complex column types like content type where we just update select controls hidden serialised input behind the scenes.
                            }
                        }
                        catch (Exception)
                        {
                            // e.g. if user is given permission to change but not to read...
                            // e.g. trying to set a column that doesn't exist
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Sets a managed-metadata column from term GUIDs in split[1], separated by ';' when the
        /// field allows multiple values. Terms that the session cannot find are skipped. A
        /// malformed GUID throws and is caught, so one bad GUID in a multi-value list leaves the
        /// whole column untouched.
        /// </summary>
        private void SetTaxonomyColumn(SPSite site, SPListItem item, string[] split) 
        {
            try
            {
                
                // A new session is opened for each column set, from the site the caller passed in.
                TaxonomySession session = new TaxonomySession(site);
                
                TaxonomyField taxField = null;

                try
                {
                    // The internal name is tried first. Failure, or a field that is not a taxonomy
                    // field, yields null through the catch or the 'as' cast.
                    taxField = item.Fields.GetFieldByInternalName(split[0]) as TaxonomyField;
                }
                catch (Exception)
                { }

                if (taxField == null)
                {
                    // The fallback is the collection's string indexer; a name that matches nothing
                    // there throws, and the outer catch swallows it.
                    taxField = item.Fields[split[0]] as TaxonomyField;
                }

                if (taxField != null)
                {
                    if (taxField.AllowMultipleValues)
                    {
                        // For example, "guid1;guid2" gives two lookups, and each found term is
                        // added in order.
                        string[] terms = split[1].Split(';');

                        System.Collections.ObjectModel.Collection<Microsoft.SharePoint.Taxonomy.Term> selectedTerms = new System.Collections.ObjectModel.Collection<Microsoft.SharePoint.Taxonomy.Term>();

                        foreach (string termId in terms)
                        {
                            Guid termGUID = new Guid(termId);
                            Term gTerm = session.GetTerm(termGUID);

                            if (gTerm != null)
                            {
                                selectedTerms.Add(gTerm);
                            }
                        }

                        // The field is written only when at least one term resolved, so a list of
                        // unknown GUIDs leaves the existing value in place.
                        if (selectedTerms.Count > 0)
                        {
                            taxField.SetFieldValue(item, selectedTerms);
                        }

                    }
                    else
                    {
                        // For single-value fields the whole of split[1] must be one GUID; a
                        // ';'-separated list fails to parse and is swallowed.
                        Guid termGUID = new Guid(split[1]);
                        Term gTerm = session.GetTerm(termGUID);

                        if (gTerm != null)
                        {
                            taxField.SetFieldValue(item, gTerm);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // in case of invalid Term Id or Field name  
            }
        }

        /// <summary>
        /// Sets a business-data column from split[1], which is read as "&lt;encoded entity instance
        /// id&gt;;#&lt;label&gt;". The text before the first ";#" is the ID; when it is empty, or
        /// ";#" is absent, the column and its secondary fields are cleared instead. Otherwise the
        /// entity is looked up through its SpecificFinder, and the display field, the related ID
        /// field and the secondary fields are written from the returned row. It does not save the
        /// item, and a non-business-data field throws here for callers to catch.
        /// </summary>
        private void SetBCSColumn(SPListItem itemVal, string[] split)
        {
            SPBusinessDataField bdcField = itemVal.Fields[split[0]] as SPBusinessDataField;

            string entityNamespace = bdcField.EntityNamespace;
            string entityName = bdcField.EntityName;

            // For example, "ABC;#Label" gives the ID "ABC". "Label" alone has no ";#", so the ID
            // stays empty and the column is cleared.
            int instanceDelimiterIndex = split[1].IndexOf(";#");
            string entityInstanceId = string.Empty;

            if (instanceDelimiterIndex != -1)
            {
                entityInstanceId = split[1].Substring(0, instanceDelimiterIndex);
            }

            if (!string.IsNullOrEmpty(entityInstanceId))
            {
                // The scope makes SPServiceContext.Current refer to this site's service context,
                // which the catalog lookup on the next line relies on.
                using (SPSite site = new SPSite(Microsoft.SharePoint.SPContext.Current.Site.Url))
                {
                    using (SPServiceContextScope scope = new SPServiceContextScope(SPServiceContext.GetContext(site)))
                    {
                        // Get the entity Id
                        IEntity entity = SPFarm.Local.Services.GetValue<BdcService>(String.Empty).GetDatabaseBackedMetadataCatalog(SPServiceContext.Current).GetEntity(entityNamespace, entityName);

                        // Get the LOB system instance
                        KeyValuePair<string, ILobSystemInstance> lobSystemInstancePair = entity.GetLobSystem().GetLobSystemInstances()[0];
                        // Only the first LOB system instance is used; FindSpecific below fetches
                        // the same first instance again.
                        ILobSystemInstance lobSystemInstance = lobSystemInstancePair.Value;

                        string methodName = string.Empty;
                        // For each method, the instance whose name equals the method's name is
                        // checked. The write below runs once for every such instance that is a
                        // SpecificFinder.
                        foreach (KeyValuePair<string, IMethod> methodPair in entity.GetMethods())
                        {
                            methodName += methodPair.Key + ",";
                            IMethodInstance specificMethodInstance = methodPair.Value.GetMethodInstances()[methodPair.Key];
                            if (specificMethodInstance.MethodInstanceType == MethodInstanceType.SpecificFinder)
                            {
                                //Parse the instance id
                                object[] bdcIdValues = EntityInstanceIdEncoder.DecodeEntityInstanceId(entityInstanceId);
                                // Decoded values are matched to identifiers by position, so the
                                // encoded ID must hold one value per identifier, in the same order
                                // as GetIdentifiers returns them.
                                int i = 0;
                                foreach (IIdentifier id in entity.GetIdentifiers())
                                {
                                    Type type = id.IdentifierType;
                                    // Decoded values are converted to each identifier's declared
                                    // type. An unsupported or unparseable type leaves null in that
                                    // position.
                                    object value = this.ConvertStringValueToRequiredBCSType(type, bdcIdValues[i].ToString());
                                    bdcIdValues[i] = value;
                                    i++;
                                }

                                Identity bdcId = new Identity(bdcIdValues);

                                //Find the enity with the parsed Id
                                System.Data.DataTable custTable = entity.FindSpecific(bdcId, entity.GetLobSystem().GetLobSystemInstances()[0].Value).EntityAsFormattedDataTable;

                                // The ID is re-encoded from the typed values, so the related field
                                // stores the encoding of the identity actually looked up rather
                                // than the text sent by the caller.
                                string newEntityInstanceId = EntityInstanceIdEncoder.EncodeEntityInstanceId(bdcIdValues);

                                // The display column takes the value of the field's BdcFieldName
                                // from the first row of the result; an empty result throws, and
                                // the caller swallows it.
                                itemVal[bdcField.Id] = custTable.Rows[0][bdcField.BdcFieldName].ToString();
                                itemVal[bdcField.RelatedField] = newEntityInstanceId;

                                // Only the table's captions change here, and only for columns
                                // already present in the table, so the lookups by property name
                                // further down still work.
                                foreach (ITypeDescriptor td in specificMethodInstance.GetReturnTypeDescriptor().GetChildTypeDescriptors()[0].GetChildTypeDescriptors())
                                {
                                    if (td.ContainsLocalizedDisplayName())
                                    {
                                        //We need to localize the names of the columns that match with the properties.
                                        //They go into the captions, so the columns are still found by property name below.
                                        if (custTable.Columns.Contains(td.Name))
                                        {
                                            custTable.Columns[td.Name].Caption = td.GetLocalizedDisplayName();
                                        }
                                    }
                                }

                                // A secondary field is found by three tests: its title starts with
                                // the business-data field's title, differs from it, and has a
                                // BdcField property equal to the secondary name. For a field
                                // titled "Customer" and secondary name "City", a field titled
                                // "Customer: City" with BdcField "City" qualifies.
                                IList<string> fieldsToSync = bdcField.GetSecondaryFieldsNames();
                                foreach (string fieldName in fieldsToSync)
                                {
                                    foreach (SPField fieldToSync in itemVal.Fields)
                                    {
                                        // if its a field generated by sharepoint
                                        if ((fieldToSync.Title.ToLower().StartsWith(bdcField.Title.ToLower())) && (fieldToSync.Title.ToLower() != bdcField.Title.ToLower()) && fieldToSync.GetProperty("BdcField") == fieldName)
                                        {
                                            // set the value to a value from the bdc response row
                                            try
                                            {
                                                // The ID is fetched again through the title indexer.
                                                // Only the first qualifying field per secondary name
                                                // is written, because of the break.
                                                Guid fieldToSyncId = itemVal.Fields[fieldToSync.Title].Id;
                                                itemVal[fieldToSyncId] = custTable.Rows[0][fieldName].ToString();
                                                break;
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            else
            {
                // An empty or missing ID clears the column rather than leaving an earlier value
                // behind.
                ClearBCSColumn(bdcField, itemVal);
            }
        }

        /// <summary>
        /// Blanks the display field, the related ID field and each secondary field matched by the
        /// same title-prefix and BdcField test as SetBCSColumn, writing "" to each. The item is not
        /// saved here.
        /// </summary>
        private void ClearBCSColumn(SPBusinessDataField bdcField, SPListItem itemVal)
        {
            itemVal[bdcField.Id] = "";
            itemVal[bdcField.RelatedField] = "";
           
            IList<string> fieldsToSync = bdcField.GetSecondaryFieldsNames();
            foreach (string fieldName in fieldsToSync)
            {
                foreach (SPField fieldToSync in itemVal.Fields)
                {
                    // if its a field generated by sharepoint
                    if ((fieldToSync.Title.ToLower().StartsWith(bdcField.Title.ToLower())) && (fieldToSync.Title.ToLower() != bdcField.Title.ToLower()) && fieldToSync.GetProperty("BdcField") == fieldName)
                    {
                        try
                        {
                            Guid fieldToSyncId = itemVal.Fields[fieldToSync.Title].Id;
                            itemVal[fieldToSyncId] = "";
                            break;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
           
        }

        /************************************************
         * CREATE AND POPULATE BCS RECORDS RUN TIME
         * 
         * *******************************************/

        [WebMethod]
        public XmlDocument GetBCSRecords(XmlDocument parametersDoc)
        {
            // Thin SOAP entry point; all work and error handling happen in the private method.
            return GetBCSRecordsPrivate(parametersDoc);
        }

        /// <summary>
        /// Expects entityNamespace, entityName, filterDefaultDisplayName, filterKeywords and
        /// bdcFieldName elements anywhere in parametersDoc; a missing one throws and becomes an
        /// error reply. The keyword is set on the chosen filter of the entity's default finder, and
        /// FindFiltered runs. The result is a GetBCSRecords document with a Filters list and a
        /// BCSTable holding the rows and their schema. Any failure replaces the whole document with
        /// a single error element.
        /// </summary>
        private XmlDocument GetBCSRecordsPrivate(XmlDocument parametersDoc)
        {
            XmlDocument xmlDoc = null;

            try
            {
                xmlDoc = new XmlDocument();

                //prepare results xml
                XmlNode xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                xmlDoc.AppendChild(xmlDeclaration);
                XmlNode packageNode = xmlDoc.CreateElement("GetBCSRecords");
                xmlDoc.AppendChild(packageNode);

                string entityNamespace = parametersDoc.SelectSingleNode("//entityNamespace").InnerText;
                string entityName = parametersDoc.SelectSingleNode("//entityName").InnerText;

                string filterDefaultDisplayName = parametersDoc.SelectSingleNode("//filterDefaultDisplayName").InnerText;
                string filterKeywords = parametersDoc.SelectSingleNode("//filterKeywords").InnerText;
                string bdcFieldName = parametersDoc.SelectSingleNode("//bdcFieldName").InnerText;

                bool setFilterToFirstFilterIfNoMatchIsFoundFromConfig = false;
                // "all_filter" in any letter case makes the keyword apply to every supported
                // filter, not only the one whose display name matches.
                if (filterDefaultDisplayName.ToLower() == "all_filter")
                {
                    setFilterToFirstFilterIfNoMatchIsFoundFromConfig = true;
                }

                using (SPSite site = new SPSite(Microsoft.SharePoint.SPContext.Current.Site.Url))
                {
                    using (SPServiceContextScope scope = new SPServiceContextScope(SPServiceContext.GetContext(site)))
                    {
                        // Get the entity Id
                        IEntity entity = SPFarm.Local.Services.GetValue<BdcService>(String.Empty).GetDatabaseBackedMetadataCatalog(SPServiceContext.Current).GetEntity(entityNamespace, entityName);

                        // Get the LOB system instance
                        KeyValuePair<string, ILobSystemInstance> lobSystemInstancePair = entity.GetLobSystem().GetLobSystemInstances()[0];
                        ILobSystemInstance lobSystemInstance = lobSystemInstancePair.Value;

                        IFilterCollection selectedFilterConditions = null;
                        
                        string finderMethodInstanceName = string.Empty;

                        XmlElement filtersNode = xmlDoc.CreateElement("Filters");
                        packageNode.AppendChild(filtersNode);
                            
                        // The filter objects from this collection are changed in place below, and
                        // the same collection is passed to FindFiltered, so the values set here
                        // decide the query.
                        selectedFilterConditions = entity.GetDefaultFinderFilters();
                        if (selectedFilterConditions.Count > 0)
                        {
                            if (filterDefaultDisplayName.ToLower() == "")
                            {
                                // use the filter flagged as default, if any
                                foreach (IFilter selectedFilter in selectedFilterConditions)
                                {
                                    // When several supported filters are flagged as default, the
                                    // last one in the collection wins.
                                    if (this.IsSupportedFilterType(selectedFilter.FilterDescriptor) && this.IsFilterDefault(selectedFilter.FilterDescriptor))
                                    {
                                        filterDefaultDisplayName = selectedFilter.FilterDescriptor.GetDefaultDisplayName();
                                    }
                                }
                            }

                            // Every supported filter is reported in the Filters element, even
                            // though only the matching filter, or all of them with "all_filter",
                            // receives the keyword.
                            foreach (IFilter selectedFilter in selectedFilterConditions)
                            {
                                string defaultDisplayName = selectedFilter.FilterDescriptor.GetDefaultDisplayName();
                                if (this.IsSupportedFilterType(selectedFilter.FilterDescriptor))
                                {
                                    switch (selectedFilter.FilterDescriptor.Type)
                                    {
                                        case FilterType.Comparison:
                                            XmlElement filterNode = xmlDoc.CreateElement("Filter");
                                            filterNode.SetAttribute("DefaultDisplayName", defaultDisplayName);
                                            filterNode.SetAttribute("FilterType", "Comparison");
                                            // IsDefault is written as "True" or "False", following
                                            // bool.ToString.
                                            filterNode.SetAttribute("IsDefault", this.IsFilterDefault(selectedFilter.FilterDescriptor).ToString());
                                            filtersNode.AppendChild(filterNode);

                                            ComparisonFilter cf = (ComparisonFilter)selectedFilter;
                                            if (defaultDisplayName.ToLower() == filterDefaultDisplayName.ToLower() || setFilterToFirstFilterIfNoMatchIsFoundFromConfig)
                                            {
                                                Type myType = cf.GetValueType();
                                                // If the keywords cannot be parsed into the filter's
                                                // type, for example "abc" for an Int32 filter, the
                                                // filter keeps its existing value.
                                                object value = this.ConvertStringValueToRequiredBCSType(myType, filterKeywords);
                                                if (value != null)
                                                {
                                                    cf.Value = value;
                                                }
                                            }

                                            break;
                                        case FilterType.Wildcard:
                                            XmlElement filterElement = xmlDoc.CreateElement("Filter");
                                            filterElement.SetAttribute("DefaultDisplayName", defaultDisplayName);
                                            filterElement.SetAttribute("FilterType", "Wildcard");
                                            filterElement.SetAttribute("IsDefault", this.IsFilterDefault(selectedFilter.FilterDescriptor).ToString());
                                            filtersNode.AppendChild(filterElement);

                                            WildcardFilter wf = (WildcardFilter)selectedFilter;
                                            if (defaultDisplayName.ToLower() == filterDefaultDisplayName.ToLower() || setFilterToFirstFilterIfNoMatchIsFoundFromConfig)
                                            {
                                                // Empty keywords become "*", and "smith" becomes
                                                // "*smith*", so a wildcard search always matches
                                                // anywhere in the value.
                                                if (string.IsNullOrEmpty(filterKeywords))
                                                {
                                                    wf.SystemIndependentValue = "*";
                                                }
                                                else
                                                {
                                                    wf.SystemIndependentValue = "*" + filterKeywords + "*";
                                                }
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                        }

                        int FindCount = 0;

                        IEntityInstanceEnumerator myEnum = entity.FindFiltered(selectedFilterConditions, lobSystemInstance);

                        DataTable dtb = new DataTable("BDCData");

                        // Identifier names are collected here only to size the per-row array that
                        // feeds the ID encoder.
                        IIdentifierCollection tempIdentifierCollection = entity.GetIdentifiers();
                        string[] identifierFieldNames = new string[tempIdentifierCollection.Count];
                        int identifierIndex = 0;
                        foreach (IIdentifier eachIdentifier in tempIdentifierCollection)
                        {
                            identifierFieldNames[identifierIndex] = eachIdentifier.Name;
                            identifierIndex++;
                        }

                        // The finder view is taken from the default Finder instance. When several
                        // are flagged default, the last one found wins.
                        foreach (KeyValuePair<string, IMethod> methodPair in entity.GetMethods())
                        {
                            IMethodInstance specificMethodInstance = methodPair.Value.GetMethodInstances()[methodPair.Key];
                            if (specificMethodInstance.MethodInstanceType == MethodInstanceType.Finder && specificMethodInstance.IsDefault == true)
                            {
                                finderMethodInstanceName = methodPair.Key;
                            }
                        }

                        // If at least one field is flagged ShowInPicker, only flagged fields are
                        // shown; otherwise every field is shown.
                        bool atLeastOneHasBeenFlaggedAsShowInPicker = false;
                        foreach (IField f in entity.GetFinderView(finderMethodInstanceName).Fields)
                        {
                            if (f.TypeDescriptor.GetProperties().ContainsKey("ShowInPicker"))
                            {
                                if ((bool)f.TypeDescriptor.GetProperties()["ShowInPicker"] == true)
                                {
                                    atLeastOneHasBeenFlaggedAsShowInPicker = true;
                                }
                            }
                        }

                        DataColumn column = null;
                        bool addThisColumn = false;

                        foreach (IField fieldItem in entity.GetFinderView(finderMethodInstanceName).Fields)
                        {
                            // A column is kept when the field is an identifier, when its name
                            // equals bdcFieldName case-insensitively, when it is flagged
                            // ShowInPicker, or when no field is flagged at all. With Id as
                            // identifier, Name flagged, City unflagged and bdcFieldName "Name",
                            // the table gets Id and Name but not City.
                            addThisColumn = false;
                            
                            column = new DataColumn(fieldItem.Name);

                            if (atLeastOneHasBeenFlaggedAsShowInPicker == false)
                            {
                                // if none have been configured with ShowInPicker=true, default to each field to show to make it backwards compatible with old installs.
                                addThisColumn = true;   
                            }

                            // The display name goes into the caption, so the column name stays the
                            // field name and rows can be filled by field name below.
                            if (fieldItem.DefaultDisplayName != "")
                            {
                                column.Caption = fieldItem.DefaultDisplayName;
                            }

                            if (fieldItem.TypeDescriptor.ContainsIdentifier == true)
                            {
                                // IsIdentifier and ShowInPicker travel as extended properties, so
                                // they are written into the table schema.
                                column.ExtendedProperties.Add("IsIdentifier", "TRUE");
                                addThisColumn = true;
                            }
                            else
                            {
                                column.ExtendedProperties.Add("IsIdentifier", "FALSE");
                            }

                            // ensures any fields we need in the returned dataset are included (e.g. bdcFieldName would be set to CustomerKey for Custom Picker case)
                            if (bdcFieldName.ToLower() == fieldItem.Name.ToLower())
                            {
                                // Including this field ensures callers can read the display value
                                // from the returned rows even when it is not shown in the picker.
                                addThisColumn = true;
                            }

                            if (atLeastOneHasBeenFlaggedAsShowInPicker)
                            {
                                if (fieldItem.TypeDescriptor.GetProperties().ContainsKey("ShowInPicker"))
                                {
                                    if ((bool)fieldItem.TypeDescriptor.GetProperties()["ShowInPicker"] == true)
                                    {
                                        column.ExtendedProperties.Add("ShowInPicker", "TRUE");
                                        addThisColumn = true;
                                    }
                                    else
                                    {
                                        column.ExtendedProperties.Add("ShowInPicker", "FALSE");
                                    }
                                }
                                else
                                {
                                    column.ExtendedProperties.Add("ShowInPicker", "FALSE");
                                }
                            }
                            else
                            {
                                // If none have been configured with ShowInPicker=true, default to each field to show to make it backwards compatible with old installs.
                                column.ExtendedProperties.Add("ShowInPicker", "TRUE");
                            }

                            if (addThisColumn)
                            {
                                dtb.Columns.Add(column);
                            }
                        }

                        // -Needed for adding sort columns to files.
                        column = dtb.Columns.Add("BDCIdentifier"); 
                        // This column holds each row's encoded entity instance ID and is flagged
                        // so the picker does not show it.
                        column.ExtendedProperties.Add("ShowInPicker", "FALSE");
    
                        // Rows are added in the order the enumerator returns them; no sorting
                        // happens here.
                        while (myEnum.MoveNext())
                        {
                            try
                            {
                                IEntityInstance eachItem = myEnum.Current;
                                DataRow dtr = dtb.NewRow();

                                // Identity values are turned into strings before encoding;
                                // SetBCSColumn later decodes them and converts them back to the
                                // identifier types.
                                IList<object> temp = eachItem.GetIdentity().GetIdentifierValues();
                                object[] tempArray = new object[identifierFieldNames.Length];
                                for (int i = 0; i < temp.Count; i++)
                                {
                                    tempArray[i] = temp[i].ToString();
                                }
                                string newEntityInstanceId = EntityInstanceIdEncoder.EncodeEntityInstanceId(tempArray);

                                dtr["BDCIdentifier"] = newEntityInstanceId;

                                foreach (IField fieldItem in entity.GetFinderView(finderMethodInstanceName).Fields)
                                {
                                    // Only non-null values for columns that were kept are copied,
                                    // so other cells stay DBNull.
                                    if ((eachItem[fieldItem] != null) && (dtb.Columns.Contains(fieldItem.Name)))
                                    {
                                        dtr[fieldItem.Name] = eachItem[fieldItem];
                                    }
                                }

                                dtb.Rows.Add(dtr);
                            }
                            catch (Exception ex)
                            {
                                // possible column mismatch (in XML), or null field reference (in code) error
                                xmlDoc.RemoveAll();

                                // One bad row discards the whole result. RemoveAll also removes
                                // the declaration, so the reply holds only the error element with
                                // returncode 0 and the full exception text.
                                XmlNode returnNode = xmlDoc.CreateElement("error");
                                addDetailElementToXml(returnNode, "returncode", "0");
                                addDetailElementToXml(returnNode, "returnmessage", "The following error occured in the web service: " + ex.ToString());
                                xmlDoc.AppendChild(returnNode);
                                return xmlDoc;
                            }

                            FindCount++;
                        }

                        ConvertBCSDataTableToXML(packageNode, dtb);
                    }

                }
            }
            catch (ExceededLimitException)
            {
                // likely from adequateLimitFilter not being configured on the default read list operation
                xmlDoc.RemoveAll();

                // Uses the same error shape as the other failures, but with a fixed message in
                // place of the exception text.
                XmlNode returnNode = xmlDoc.CreateElement("error");
                addDetailElementToXml(returnNode, "returncode", "0");
                addDetailElementToXml(returnNode, "returnmessage", "BCS records could not be returned due to SharePoint throttling. Please contact your Administrator to ensure you have a limit filter configured on the default read list operation for this external content type.");
                xmlDoc.AppendChild(returnNode);

                return xmlDoc;
            }
            catch (Exception ex)
            {
                xmlDoc.RemoveAll();

                // Same error shape as the per-row failure: the document is emptied and only an
                // error element remains.
                XmlNode returnNode = xmlDoc.CreateElement("error");
                addDetailElementToXml(returnNode, "returncode", "0");
                addDetailElementToXml(returnNode, "returnmessage", "The following error occured in the web service: " + ex.ToString());
                xmlDoc.AppendChild(returnNode);

                return xmlDoc;
            }

            // Reached only after a successful build; every catch returns earlier.
            return xmlDoc;
        }

        /// <summary>
        /// Wildcard filters are always supported, and comparison filters only when their Comparator
        /// is equals. Every other filter type is left unset by GetBCSRecordsPrivate and
        /// GetResolvedBCSRecordPrivate.
        /// </summary>
        private bool IsSupportedFilterType(IFilterDescriptor f)
        {
            bool result = false;
            if (f.Type == FilterType.Wildcard)
            {
                result = true;
            }
            else if (f.Type == FilterType.Comparison && this.IsEqualsCompareFilter(f))
            {
                // only support equal type comparison filters
                result = true;
            }
            return result;
        }

        private bool IsEqualsCompareFilter(IFilterDescriptor f)
        {
            bool result = false;
            // The Comparator property is compared case-insensitively, so "Equals" and "equals"
            // both pass; a missing property means not supported.
            if (f.GetProperties().ContainsKey("Comparator") && ((string)f.GetProperties()["Comparator"]).ToLower() == "equals")
            {
                result = true;
            }
            return result;
        }

        private bool IsFilterDefault(IFilterDescriptor f)
        {
            bool result = false;
            // Only the presence of the IsDefault property is checked; its value is not read.
            if (f.GetProperties().ContainsKey("IsDefault"))
            {
                result = true;
            }
            return result;
        }

        private bool IsFilterUsedForDisambiguation(IFilterDescriptor f)
        {
            bool result = false;
            // As with IsFilterDefault, only the presence of the property counts, not its value.
            if (f.GetProperties().ContainsKey("UsedForDisambiguation"))
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Writes the table with its inline schema into a new BCSTable element under parentNode.
        /// The schema carries column names, captions and the IsIdentifier and ShowInPicker extended
        /// properties along with the row data.
        /// </summary>
        private void ConvertBCSDataTableToXML(XmlNode parentNode, DataTable table)
        {

            XmlNode bcsTable = parentNode.OwnerDocument.CreateElement("BCSTable");
            parentNode.AppendChild(bcsTable);

            string text;
            using (var myWriter = new System.IO.StringWriter())
            {
                table.WriteXml(myWriter, System.Data.XmlWriteMode.WriteSchema);
                text = myWriter.ToString();

                // Use of DocumentFragment (instead of XMLDocument.LoadXML) to insert well formed xml into the XML element
                XmlDocumentFragment fragment = parentNode.OwnerDocument.CreateDocumentFragment();
                // Assigning InnerXml parses the text as nodes owned by the reply document, so the
                // table arrives as XML elements rather than as escaped text.
                fragment.InnerXml = text;
                bcsTable.AppendChild(fragment);
            }
        }

        /**********************************************
         * MATCH USING BCS WEB SERVICE FROM CLIENT CODE
         * *******************************************/

        [WebMethod]
        public XmlDocument GetResolvedBCSRecord(XmlDocument parametersDoc)
        {
            // Thin SOAP entry point; all work and error handling happen in the private method.
            return GetResolvedBCSRecordPrivate(parametersDoc);
        }

        /// <summary>
        /// Resolves free text to one external item in three stages, stopping at the first that
        /// reports a match. The stages are a lookup by identifier, then the supported filters
        /// flagged UsedForDisambiguation with the raw text, then the flagged wildcard filters with
        /// the text wrapped in '*'. A single matchedResult element records count "one", "many" or
        /// "zero", with the display value and encoded ID filled only for "one".
        /// </summary>
        private XmlDocument GetResolvedBCSRecordPrivate(XmlDocument parametersDoc)
        {
            XmlDocument xmlDoc = null;

            try
            {
                xmlDoc = new XmlDocument();

                //prepare results xml
                XmlNode xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                xmlDoc.AppendChild(xmlDeclaration);
                XmlNode packageNode = xmlDoc.CreateElement("ExternalItemResolutionResults");
                xmlDoc.AppendChild(packageNode);

                string entityNamespace = parametersDoc.SelectSingleNode("//entityNamespace").InnerText;
                XmlNode entityNameNode = parametersDoc.SelectSingleNode("//entityName");
                XmlNode bdcFieldNameNode = parametersDoc.SelectSingleNode("//bdcFieldName");
                XmlNode searchStringNode = parametersDoc.SelectSingleNode("//searchString");

                // A missing entityName element throws here; the outer catch turns it into an error
                // reply.
                string entityName = entityNameNode.InnerText;

                bool foundMatch = false;
                IEntityInstance foundInstance = null;

                object[] requiredIdentityObject = null;

                using (SPSite site = new SPSite(Microsoft.SharePoint.SPContext.Current.Site.Url))
                {
                    using (SPServiceContextScope scope = new SPServiceContextScope(SPServiceContext.GetContext(site)))
                    {
                        // Get the entity Id
                        IEntity entity = SPFarm.Local.Services.GetValue<BdcService>(String.Empty).GetDatabaseBackedMetadataCatalog(SPServiceContext.Current).GetEntity(entityNamespace, entityName);

                        // Get the LOB system instance
                        KeyValuePair<string, ILobSystemInstance> lobSystemInstancePair = entity.GetLobSystem().GetLobSystemInstances()[0];
                        // Only the first LOB system instance is used for all three stages.
                        ILobSystemInstance lobSystemInstance = lobSystemInstancePair.Value;

                        // attempt to match using identifier filter type
                        try
                        {
                            // Only the first identifier's type is used, so for example "42"
                            // against an Int32 identifier looks up identity 42. Entities with
                            // compound identifiers, or text that does not convert, fail this stage
                            // and move on to the filters.
                            Type idType = entity.GetIdentifiers()[0].IdentifierType;
                            object idValue = this.ConvertStringValueToRequiredBCSType(idType, searchStringNode.InnerText);

                            requiredIdentityObject = new object[1];
                            requiredIdentityObject[0] = idValue;

                            Identity bdcId = new Identity(requiredIdentityObject);

                            // throws exception if item not found
                            foundInstance = entity.FindSpecific(bdcId, entity.GetLobSystem().GetLobSystemInstances()[0].Value);

                            // The display value is read from the field named by bdcFieldName. If
                            // that field is missing or null, the exception is swallowed by the
                            // catch below before a match is noted, and the filter-based search
                            // runs instead.
                            this.AddMatchedResultBCSRecordToXmlDocument(xmlDoc, packageNode, foundInstance[bdcFieldNameNode.InnerText].ToString (), EntityInstanceIdEncoder.EncodeEntityInstanceId(requiredIdentityObject), "one", string.Empty);
                            // A match is recorded only after the display value was read and the
                            // result element appended, so a failure part-way leaves foundMatch
                            // false.
                            foundMatch = true;
                        }
                        catch(Exception)
                        {
                            // no match by identifier - continue with the filter based matching
                        }
                        

                        // attempt to match using filter keywords
                        if (!foundMatch)
                        {
                            IFilterCollection selectedFilterConditions = null;

                            selectedFilterConditions = entity.GetDefaultFinderFilters();
                            if (selectedFilterConditions.Count > 0)
                            {
                                // Filters are collected by name and found again by name inside
                                // GetBCSMatchUsingFilters, which sets their values itself.
                                List<string> usedForDisambiguationFilters = new List<string>();
                                foreach (IFilter selectedFilter in selectedFilterConditions)
                                {
                                    if (this.IsSupportedFilterType(selectedFilter.FilterDescriptor) && this.IsFilterUsedForDisambiguation(selectedFilter.FilterDescriptor))
                                    {
                                        usedForDisambiguationFilters.Add(selectedFilter.FilterDescriptor.Name);
                                    }
                                }

                                string filterNameUsedToFindMatch;
                                // In this stage the text is passed unchanged, so a flagged
                                // wildcard filter gets it with no added asterisks.
                                int matchTotal = this.GetBCSMatchUsingFilters(lobSystemInstance, entity, usedForDisambiguationFilters, searchStringNode.InnerText, out foundInstance, out filterNameUsedToFindMatch);

                                // A total of one with no instance cannot occur here, because the
                                // helper sets the instance whenever it counts a single hit; the
                                // null check only guards the read.
                                if (matchTotal == 1)
                                {
                                    if (foundInstance != null)
                                    {
                                        foundMatch = true;
                                        string displayValue = foundInstance[bdcFieldNameNode.InnerText].ToString();
                                        string bdcIdentifier = EntityInstanceIdEncoder.EncodeEntityInstanceId(foundInstance.GetIdentity().GetIdentifierValues());
                                        this.AddMatchedResultBCSRecordToXmlDocument(xmlDoc, packageNode, displayValue, bdcIdentifier, "one", filterNameUsedToFindMatch);
                                    }
                                }
                                else if (matchTotal > 1)
                                {
                                    // For "many", the display value and ID are left empty and only
                                    // the filter that caused the ambiguity is reported.
                                    foundMatch = true;
                                    this.AddMatchedResultBCSRecordToXmlDocument(xmlDoc, packageNode, string.Empty, string.Empty, "many", filterNameUsedToFindMatch);
                                }
                            }
                        }

                        // attempt to match using wildcard search
                        if (!foundMatch)
                        {
                            IFilterCollection selectedFilterConditions = null;

                            selectedFilterConditions = entity.GetDefaultFinderFilters();
                            if (selectedFilterConditions.Count > 0)
                            {
                                // Only wildcard filters flagged UsedForDisambiguation take part,
                                // and the text is wrapped, so "smi" is sent as "*smi*".
                                List<string> wildCardFilters = new List<string>();
                                foreach (IFilter selectedFilter in selectedFilterConditions)
                                {
                                    if (selectedFilter.FilterDescriptor.Type == FilterType.Wildcard && this.IsFilterUsedForDisambiguation(selectedFilter.FilterDescriptor))
                                    {
                                        wildCardFilters.Add(selectedFilter.FilterDescriptor.Name);
                                    }
                                }

                                string filterNameUsedToFindMatch;
                                string searchString = "*" + searchStringNode.InnerText + "*"; 
                                int matchTotal = this.GetBCSMatchUsingFilters(lobSystemInstance, entity, wildCardFilters, searchString, out foundInstance, out filterNameUsedToFindMatch);

                                if (matchTotal == 1)
                                {
                                    if (foundInstance != null)
                                    {
                                        foundMatch = true;
                                        string displayValue = foundInstance[bdcFieldNameNode.InnerText].ToString();
                                        string bdcIdentifier = EntityInstanceIdEncoder.EncodeEntityInstanceId(foundInstance.GetIdentity().GetIdentifierValues());
                                        this.AddMatchedResultBCSRecordToXmlDocument(xmlDoc, packageNode, displayValue, bdcIdentifier, "one", filterNameUsedToFindMatch);
                                    }
                                }
                                else if (matchTotal > 1)
                                {
                                    foundMatch = true;
                                    this.AddMatchedResultBCSRecordToXmlDocument(xmlDoc, packageNode, string.Empty, string.Empty, "many", filterNameUsedToFindMatch);
                                }
                            }
                        }

                        if (!foundMatch)
                        {
                            // Reached when all three stages found nothing, so a reply always holds
                            // exactly one matchedResult unless an error replaced it.
                            this.AddMatchedResultBCSRecordToXmlDocument(xmlDoc, packageNode, string.Empty, string.Empty, "zero", string.Empty);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // As in GetBCSRecordsPrivate, any failure empties the document and returns only an
                // error element.
                xmlDoc.RemoveAll();

                XmlNode returnNode = xmlDoc.CreateElement("error");
                addDetailElementToXml(returnNode, "returncode", "0");
                addDetailElementToXml(returnNode, "returnmessage", "The following error occured in the web service: " + ex.ToString());
                xmlDoc.AppendChild(returnNode);
                return xmlDoc;
            }

            return xmlDoc;
        }

        /// <summary>
        /// Tries each named filter in list order, setting only that filter's value and running the
        /// default finder, then counting the results. A count above one adds that count and stops.
        /// A single hit is stored on first sight and ignored when it repeats the same identity. A
        /// single hit with a different identity adds one and stops. With filters A and B: A finds X
        /// and B finds X gives 1; A finds X and B finds Y gives 2, named B; B finding three gives
        /// 4, named B.
        /// </summary>
        private int GetBCSMatchUsingFilters(ILobSystemInstance LobSysteminstance, IEntity entity, List<string> validFiltersList, string searchString, out IEntityInstance foundInstance, out string foundUsingFilterName)
        {
            int matchTotal = 0;
            foundInstance = null;
            foundUsingFilterName = string.Empty;


            foreach (string validFilter in validFiltersList)
            {
                // The filter collection is fetched again for each name, and only the filter with
                // that name is given a value before FindFiltered runs.
                IFilterCollection filters = entity.GetDefaultFinderFilters();
                foreach (IFilter filter in filters)
                {
                    if (filter.FilterDescriptor.Name == validFilter)
                    {
                        switch (filter.FilterDescriptor.Type)
                        {
                            case (FilterType.Comparison):
                                ComparisonFilter comparisonFilter = (ComparisonFilter)filter;
                                Type myType = comparisonFilter.GetValueType();
                                object value = this.ConvertStringValueToRequiredBCSType(myType, searchString);
                                // Unconvertible text leaves the comparison filter's existing value
                                // in place.
                                if (value != null)
                                {
                                    comparisonFilter.Value = value;
                                }
                                break;
                            case (FilterType.Wildcard):
                                WildcardFilter wildFilter = (WildcardFilter)filter;
                                wildFilter.SystemIndependentValue = searchString;
                                break;
                        }
                        int FindCount = 0;
                        // The query runs inside the match loop, so it only happens for a filter
                        // whose name is in the list.
                        IEntityInstanceEnumerator myEnum = entity.FindFiltered(filters, LobSysteminstance);
                        IEntityInstance matchingInstance = null;

                        // check for duplicates
                        while (myEnum.MoveNext())
                        {
                            // Every result is enumerated just to count it; only the first is kept
                            // for the single-hit case.
                            FindCount++;
                            if (matchingInstance == null)
                            {
                                matchingInstance = myEnum.Current;
                            }
                        }

                        // if were are enumerating more than one response from a single filter, we have a potential disambiguation results page
                        if (FindCount > 1)
                        {
                            // More than one result from a single filter makes the outcome
                            // ambiguous at once, so the remaining filters are not tried.
                            foundUsingFilterName = validFilter;
                            matchTotal = matchTotal + FindCount;
                            break;
                        }
                        // were are adding it as a single result
                        else if (FindCount == 1)
                        {
                            if (foundInstance != null)
                            {
                                // already found by another filter - ensure its the same match in all instances
                                string previousMatchIdInstance = EntityInstanceIdEncoder.EncodeEntityInstanceId(foundInstance.GetIdentity().GetIdentifierValues());
                                // Identities are compared through their encoded form, so two
                                // instances count as the same record when all identifier values
                                // encode identically.
                                string currentIdInstance = EntityInstanceIdEncoder.EncodeEntityInstanceId(matchingInstance.GetIdentity().GetIdentifierValues());
                                if (previousMatchIdInstance != currentIdInstance)
                                {
                                    foundUsingFilterName = validFilter;
                                    matchTotal = matchTotal + FindCount;
                                    break;
                                }
                            }
                            else
                            {
                                // first hit:
                                matchTotal++;
                                // The name of the first filter that found a single hit is
                                // reported, even if later filters confirm the same record.
                                foundUsingFilterName = validFilter;
                                foundInstance = matchingInstance;
                            }
                        }
                    }
                }
                // This stops the outer loop once the total exceeds one; the inner break only
                // leaves the filter loop.
                if (matchTotal > 1)
                {
                    // if matchTotal is 0 or 1, continue on to the next filter
                    break;
                }
            }
            return matchTotal;
        }

        /// <summary>
        /// Picks a parse by checking whether the lower-cased type full name contains a known type
        /// name, tried in the order string, Int64, Int32, Int16, decimal, then bool ("system.bool"
        /// matches System.Boolean). Because the test is on the text, Nullable&lt;Int32&gt;, whose
        /// full name contains "system.int32", is parsed as int. Any other type, such as DateTime or
        /// Guid, and any failed parse return null. The numeric parses use the current culture, so
        /// "1,5" and "1.5" may be read differently for decimals.
        /// </summary>
        private object ConvertStringValueToRequiredBCSType(Type fieldType, string stringValue)
        {
            object parsedValue = null;
            if (fieldType.FullName.ToLower().Contains("system.string"))
            {
                parsedValue = stringValue;
            }
            else if (fieldType.FullName.ToLower().Contains("system.int64"))
            {
                long l;
                if (long.TryParse(stringValue, out l))
                {
                    parsedValue = l;
                }
            }
            else if (fieldType.FullName.ToLower().Contains("system.int32"))
            {
                int i;
                if (int.TryParse(stringValue, out i))
                {
                    parsedValue = i;
                }
            }
            else if (fieldType.FullName.ToLower().Contains("system.int16"))
            {
                short s;
                if (short.TryParse(stringValue, out s))
                {
                    parsedValue = s;
                }
            }
            else if (fieldType.FullName.ToLower().Contains("system.decimal"))
            {
                decimal d;
                if (decimal.TryParse(stringValue, out d))
                {
                    parsedValue = d;
                }
            }
            else
            {
                if (fieldType.FullName.ToLower().Contains("system.bool"))
                {
                    bool b;
                    if (bool.TryParse(stringValue, out b))
                    {
                        parsedValue = b;
                    }
                }
            }
            return parsedValue;
        }

        private void AddMatchedResultBCSRecordToXmlDocument(XmlDocument xmlDoc, XmlNode parentNode, string displayValue, string bdcIdentifier, string count, string filterUsedToFindMatch)
        {
            XmlElement newNode = xmlDoc.CreateElement("matchedResult");
            parentNode.AppendChild(newNode);

            // zero, one or many
            newNode.SetAttribute("count", count);
            // Empty strings are written as empty attributes, so all four attributes are always
            // present whatever the count.
            newNode.SetAttribute("displayValue", displayValue);
            newNode.SetAttribute("bdcIdentifier", bdcIdentifier);
            newNode.SetAttribute("filterNameUsedForMatch", filterUsedToFindMatch);
        }

        /*****************************************
         * TAXONOMY ROUTINES
         * ***************************************/

        [WebMethod]
        public string GetAnchorIdChildTerms(string termStoreId, string termSetId, string anchorGuidStr, string searchStr, int currentLCID)
        {
            // Thin SOAP entry point; all work and error handling happen in the private method.
            return GetAnchorIdChildTermsPrivate(termStoreId, termSetId, anchorGuidStr, searchStr, currentLCID);
        }
        /// <summary>
        /// Returns up to ten terms whose labels start with searchStr in the given language. It
        /// searches under the anchor term when anchorGuidStr is given, and otherwise in the whole
        /// term set. The result is an XML string declared as UTF-16. Null is returned when nothing
        /// matches, when the term set or anchor is not found, or on any exception, including a
        /// malformed GUID.
        /// </summary>
        private string GetAnchorIdChildTermsPrivate(string termStoreId, string termSetId, string anchorGuidStr, string searchStr, int currentLCID)
        {
            try
            {
                // The request's site and web are SharePoint's, which disposes them.
                SPSite site = SPControl.GetContextSite(this.Context);
                {
                    // The context web is taken but not used; the taxonomy session below is built
                    // from the site alone.
                    SPWeb web = SPControl.GetContextWeb(this.Context);
                    {
                    TermCollection terms = null;

                    TaxonomySession composedTaxSession = new TaxonomySession(site);

                    Guid termStore_Guid = new Guid(termStoreId);
                    Guid termSet_Guid = new Guid(termSetId);

                    TermStore specificComposedStore = composedTaxSession.TermStores[termStore_Guid];
                    // The working language is set before any lookup, so the returned term names
                    // and paths below are in currentLCID.
                    specificComposedStore.WorkingLanguage = currentLCID;

                    TermSet specificComposedTermSet = specificComposedStore.GetTermSet(termSet_Guid);

                    if (!string.IsNullOrEmpty(anchorGuidStr))
                    {
                        Guid anchorGuid = new Guid(anchorGuidStr);
                        if (specificComposedTermSet != null)
                        {
                            Term parentTerm = specificComposedTermSet.GetTerm(anchorGuid);

                            if (parentTerm != null)
                            {
                                // The arguments are: label prefix, language, not only default
                                // labels, match at the start, at most 10 results, and trim
                                // unavailable terms.
                                terms = parentTerm.GetTerms(searchStr, currentLCID, false, StringMatchOption.StartsWith, 10, true);
                            }
                        }
                    }
                    else
                    {
                        if (specificComposedTermSet != null)
                        {
                            terms = specificComposedTermSet.GetTerms(searchStr, currentLCID, false, StringMatchOption.StartsWith, 10, true);
                        }
                    }

                    // A null collection, when no term set or anchor term was found, and an empty
                    // one both fall through to return null.
                    if (terms?.Count > 0)
                    {
                        //prepare results xml
                        XmlDocument xmlDoc = new XmlDocument();
                        // The declaration says UTF-16 because the document is written to a
                        // StringWriter, whose encoding is UTF-16, giving a .NET string.
                        XmlNode xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "UTF-16", null);
                        xmlDoc.AppendChild(xmlDeclaration);
                        XmlNode packageNode = xmlDoc.CreateElement("TermStore");
                        xmlDoc.AppendChild(packageNode);

                        XmlNode node = null;
                        XmlNode childNode = null;
                        XmlNode grandChildNode = null;
                        XmlNode childNode2 = null;
                        XmlNode grandChildNode2 = null;

                        foreach (Term existingTerm in terms)
                        {
                            // Each term becomes a T element with attribute a9 holding the term ID.
                            // It has an LS/TL child with a32 for the term name, and a TMS/TM child
                            // with a12 for the term set name and a40 for the path.
                            node = xmlDoc.CreateElement("T");
                            XmlAttribute idAttribute = xmlDoc.CreateAttribute("a9");
                            idAttribute.Value = existingTerm.Id.ToString();
                            node.Attributes.Append(idAttribute);

                            packageNode.AppendChild(node);

                            childNode = xmlDoc.CreateElement("LS");
                            node.AppendChild(childNode);
                            grandChildNode = xmlDoc.CreateElement("TL");

                            XmlAttribute labelAttribute = xmlDoc.CreateAttribute("a32");
                            labelAttribute.Value = existingTerm.Name;
                            grandChildNode.Attributes.Append(labelAttribute);

                            childNode.AppendChild(grandChildNode);

                            childNode2 = xmlDoc.CreateElement("TMS");
                            node.AppendChild(childNode2);
                            grandChildNode2 = xmlDoc.CreateElement("TM");

                            XmlAttribute termSetAttribute = xmlDoc.CreateAttribute("a12");
                            termSetAttribute.Value = existingTerm.TermSet.Name;
                            XmlAttribute pathAttribute = xmlDoc.CreateAttribute("a40");
                            // Everything after the last ';' is dropped, so "Europe;France;Paris"
                            // yields "Europe;France". A top-level term with no ';' keeps its full
                            // path.
                            string tempResult = existingTerm.GetPath(currentLCID);
                            if (tempResult.LastIndexOf(";") != -1)
                            {
                                pathAttribute.Value = tempResult.Substring(0, tempResult.LastIndexOf(";"));
                            }
                            else
                            {
                                pathAttribute.Value = tempResult;
                            }

                            grandChildNode2.Attributes.Append(termSetAttribute);
                            grandChildNode2.Attributes.Append(pathAttribute);

                            childNode2.AppendChild(grandChildNode2);
                        }

                        // WriteTo writes the whole document, declaration included, into the string
                        // returned to the caller.
                        StringWriter writer = new StringWriter();
                        XmlTextWriter xmlWriter = new XmlTextWriter(writer);
                        xmlDoc.WriteTo(xmlWriter);

                        return writer.ToString();
                    }
                        // Reached when no terms matched.
                        return null;
                    }
                }
            }
            catch (Exception)
            { 
            
            }
            // Reached only after an exception, which the empty catch swallowed; callers cannot
            // tell a failure from an empty result.
            return null;
        }

    }

}
