/*
 * Serves content XML and media bytes from files under the web application's physical root folder.
 * A slash-separated key is turned into a Windows-style path under that root, and any path that
 * resolves outside the root is rejected. Both methods catch every exception and return null, so
 * callers cannot tell a rejected path, a bad key or a failed read apart.
 */
using System;
using System.Xml;
using System.Web;
using System.IO;
using Zenvizo.Portal.UI.Configuration;
using System.Collections.Specialized;

namespace Zenvizo.Portal.UI.Content
{
    public class LocalContentProvider : IContentProvider
    {
        #region IContentProvider Members

        public XmlReader Content(string key)
        {
            try
            {
                string path = GlobalConfiguration.ApplicationPath + "/";
                // The key "/docs/page.xml" becomes "<root>\docs\page.xml"; leading and trailing
                // slashes are trimmed first so the join adds exactly one separator.
                string contentPath = HttpContext.Current.Request.MapPath(path) + "\\"
                    + key.Trim('/').Replace("/", "\\");
                contentPath = EnsureInsideSite(HttpContext.Current.Request.MapPath(path), contentPath);
                XmlTextReader contentReader = new XmlTextReader(contentPath);
                // With no resolver the reader fetches no external DTDs or entities referenced by
                // the content file.
                contentReader.XmlResolver = null;
                return contentReader;
            }
            catch               
            {
                return null;  
            }
        }

        public byte[] Media(string key)
        {
            try
            {
                string path = GlobalConfiguration.ApplicationPath + "/";
                string mediaPath = HttpContext.Current.Request.MapPath(path) + "\\"
                    + key.Trim('/').Replace("/", "\\");
                mediaPath = EnsureInsideSite(HttpContext.Current.Request.MapPath(path), mediaPath);
                // Reads the whole file into memory in one call.
                return File.ReadAllBytes(mediaPath);
            }
            catch               
            {
                return null;  
            }

        }

        /// <summary>
        /// Takes no parameters; anything passed is ignored.
        /// </summary>
        public void SetParameters(StringDictionary parameters)
        {
        }

        private static string EnsureInsideSite(string siteFolder, string filePath)
        {
            // The trailing separator (the platform's, as GetFullPath gives it) stops a sibling
            // folder such as "site2" from passing the prefix check for "site".
            string basePath = Path.GetFullPath(siteFolder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(filePath);
            // GetFullPath collapses ".." segments first, so a key like "../web.config" resolves
            // above the root, fails this ordinal case-insensitive prefix test and throws, which
            // the callers turn into null.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("The requested path is outside the site folder.");
            }
            return fullPath;
        }
        #endregion
    }
}
