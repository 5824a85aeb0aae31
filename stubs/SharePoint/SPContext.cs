// Stand-in for SharePoint (not SharePoint itself): the site and web of the current request.
using System.Web;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// The request's SharePoint context: the site whose URL begins the request's URL.
    /// </summary>
    public class SPContext
    {
        public static SPContext Current
        {
            get { return HttpContext.Current == null ? null : new SPContext(); }
        }

        public SPSite Site
        {
            get { return WebControls.SPControl.GetContextSite(HttpContext.Current); }
        }
    }
}

namespace Microsoft.SharePoint.WebControls
{
    /// <summary>
    /// Opens the site and web that a request addresses.
    /// </summary>
    public static class SPControl
    {
        public static SPSite GetContextSite(HttpContext context)
        {
            return new SPSite(context.Request.Url.GetLeftPart(System.UriPartial.Path));
        }

        /// <summary>
        /// The web whose path is the longest prefix of the request's path before /_vti_bin.
        /// </summary>
        public static SPWeb GetContextWeb(HttpContext context)
        {
            return GetContextSite(context).OpenWeb();
        }
    }
}
