// Stand-in for SharePoint (not SharePoint itself): site collections and webs over the content file.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// A site collection: the Site element whose Url begins the URL it is opened with.
    /// </summary>
    public class SPSite : IDisposable
    {
        internal readonly XElement Element;
        private readonly string path;

        public SPSite(string requestUrl)
        {
            this.Element = ContentDatabase.Farm.Elements("Site")
                .Where(s => requestUrl.StartsWith(s.Get("Url"), StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(s => s.Get("Url").Length)
                .FirstOrDefault();
            if (this.Element == null)
            {
                throw new FileNotFoundException("The site " + requestUrl + " could not be found.");
            }
            this.path = "/" + requestUrl.Substring(this.Url.Length).Trim('/');
        }

        public string Url
        {
            get { return this.Element.Get("Url"); }
        }

        /// <summary>
        /// The web whose server-relative URL is the longest prefix of the URL the site was opened
        /// with, before any /_vti_bin part.
        /// </summary>
        public SPWeb OpenWeb()
        {
            string webPath = this.path;
            int service = webPath.IndexOf("/_vti_bin", StringComparison.OrdinalIgnoreCase);
            if (service >= 0)
            {
                webPath = webPath.Substring(0, service);
            }
            XElement web = this.Element.Elements("Web")
                .Where(w => IsUnder(webPath, w.Get("Url")))
                .OrderByDescending(w => w.Get("Url").Length)
                .First();
            return new SPWeb(this, web);
        }

        /// <summary>
        /// One of the root web's galleries, the list whose Catalog names the type.
        /// </summary>
        public SPList GetCatalog(SPListTemplateType typeCatalog)
        {
            SPWeb rootWeb = new SPWeb(this, this.Element.Elements("Web").First(w => w.Get("Url") == "/"));
            XElement list = rootWeb.Element.Elements("List").FirstOrDefault(l => l.Get("Catalog") == typeCatalog.ToString());
            if (list == null)
            {
                throw new SPException("The site has no " + typeCatalog + ".");
            }
            return SPList.Open(rootWeb, list);
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Whether a server-relative URL is the folder or lies under it, ignoring case.
        /// </summary>
        internal static bool IsUnder(string url, string folder)
        {
            folder = folder.TrimEnd('/');
            return url.Equals(folder, StringComparison.OrdinalIgnoreCase)
                || url.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// A web: a Web element whose Url is its server-relative URL.
    /// </summary>
    public class SPWeb : IDisposable
    {
        internal readonly SPSite Site;
        internal readonly XElement Element;

        internal SPWeb(SPSite site, XElement element)
        {
            this.Site = site;
            this.Element = element;
        }

        public string Url
        {
            get { return this.Site.Url + this.ServerRelativeUrl.TrimEnd('/'); }
        }

        internal string ServerRelativeUrl
        {
            get { return this.Element.Get("Url"); }
        }

        public SPListCollection Lists
        {
            get { return new SPListCollection(this); }
        }

        public SPFolder GetFolder(string strUrl)
        {
            return new SPFolder(this, this.ToServerRelative(strUrl));
        }

        /// <summary>
        /// The list that holds the URL, such as its root folder, a folder or a form of it; an
        /// unknown list throws.
        /// </summary>
        public SPList GetList(string strUrl)
        {
            SPList list = this.GetFolder(strUrl).List;
            if (list == null)
            {
                throw new FileNotFoundException("The list " + strUrl + " does not exist.");
            }
            return list;
        }

        /// <summary>
        /// The file at the URL; it does not exist when no library holds it.
        /// </summary>
        public SPFile GetFile(string strUrl)
        {
            string url = this.ToServerRelative(strUrl);
            SPList list = this.GetFolder(url).List;
            SPListItem item = list?.Items.FirstOrDefault(i => i.Element.Get("Type") == "File" && i.Url == url);
            return new SPFile(this, url, item);
        }

        /// <summary>
        /// Turns an absolute, server-relative or web-relative URL into a server-relative one.
        /// </summary>
        internal string ToServerRelative(string url)
        {
            url = Uri.UnescapeDataString(url ?? "").TrimEnd('/');
            if (url.StartsWith(this.Site.Url, StringComparison.OrdinalIgnoreCase))
            {
                url = url.Substring(this.Site.Url.Length);
            }
            if (!url.StartsWith("/"))
            {
                url = this.ServerRelativeUrl.TrimEnd('/') + "/" + url;
            }
            return url.TrimEnd('/');
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A web's lists, found by id.
    /// </summary>
    public class SPListCollection
    {
        private readonly SPWeb web;

        internal SPListCollection(SPWeb web)
        {
            this.web = web;
        }

        public SPList this[Guid id]
        {
            get
            {
                XElement list = this.web.Element.Elements("List").FirstOrDefault(l => new Guid(l.Get("Id")) == id);
                if (list == null)
                {
                    throw new SPException("List does not exist.");
                }
                return SPList.Open(this.web, list);
            }
        }
    }

    /// <summary>
    /// The error SharePoint raises for a refused operation.
    /// </summary>
    public class SPException : Exception
    {
        public SPException(string message) : base(message)
        {
        }

        public SPException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
