using System.Web;
using Zenvizo.Portal.UI.Configuration;

namespace Zenvizo.Portal.UI.Framework
{
    /// <summary>
    /// Extension object handed to every transform as "xsl-utils".
    /// </summary>
    public class XslUtils
    {
        private string contentPath;

        /// <summary>
        /// The content key of the document being transformed; null outside a content page.
        /// </summary>
        public XslUtils(string contentPath)
        {
            this.contentPath = contentPath;
        }

        /// <summary>
        /// The address of the media page for a media file named beside the content, e.g.
        /// "logo.png" in "file:pages/home.xml" gives .../Media.aspx?content=file:pages/logo.png.
        /// </summary>
        public string MediaUri(string media)
        {
            string key = contentPath.Substring(0, contentPath.LastIndexOf('/') + 1) + media;
            return GlobalConfiguration.ApplicationPath + "/" + GlobalConfiguration.MediaManagementPage + "?" +
                GlobalConfiguration.ContentManagementPageParameter + "=" + HttpUtility.UrlEncode(key);
        }
    }
}
