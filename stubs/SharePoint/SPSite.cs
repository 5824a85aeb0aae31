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

        public void Dispose()
        {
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
    }
}
