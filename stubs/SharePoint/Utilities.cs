// Stand-in for SharePoint (not SharePoint itself): URL helpers.
using System;

namespace Microsoft.SharePoint.Utilities
{
    /// <summary>
    /// Checks a file or folder name against the characters SharePoint refuses in it.
    /// </summary>
    public static class SPUrlUtility
    {
        private static readonly char[] IllegalLeafNameChars = "~\"#%&*:<>?/\\{|}".ToCharArray();

        /// <summary>
        /// The index of the first character SharePoint refuses in a leaf name, else -1.
        /// </summary>
        public static int IndexOfIllegalCharInUrlLeafName(string strLeafName)
        {
            for (int i = 0; i < strLeafName.Length; i++)
            {
                if (char.IsControl(strLeafName[i]) || Array.IndexOf(IllegalLeafNameChars, strLeafName[i]) >= 0)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// Encodes text for a URL.
    /// </summary>
    public static class SPEncode
    {
        public static string UrlEncode(string urlToEncode)
        {
            return Uri.EscapeDataString(urlToEncode);
        }
    }
}
