/*
 * Gives the portal's pages one static access point to their configuration. On first use the static
 * constructor maps framework.config and site.config to physical paths through the current HTTP
 * request, loads the framework file into an XmlDocumentReader, and builds from it the
 * table-of-contents, site, component, content-provider and redirection objects that the properties
 * below hand out. Most remaining properties read the framework XML by XPath on every call, some
 * falling back to fixed defaults when the value comes back empty. The constructor,
 * ApplicationPath, SiteBaseUri and GetTemplatePath all use HttpContext.Current, so first access
 * must happen while a request is being served.
 */
using System;
using System.Xml;
using System.Web;
using System.Xml.XPath;
using Zenvizo.Portal.UI.Configuration;
using Zenvizo.Data;
using Zenvizo.Portal.UI.TableOfContent;
using System.Web.UI.WebControls;
using Zenvizo.Portal.UI.VisualIdentity;
using Zenvizo.Portal.UI.Content;
using Zenvizo.Xml;
using System.IO;

namespace Zenvizo.Portal.UI.Configuration
{
    public class GlobalConfiguration
    {
        #region Singleton

        /// <summary>
        /// The framework and site file names are joined to ApplicationPath and mapped to physical
        /// paths; the redirect file name is passed to RedirectionManager unmapped.
        /// </summary>
        private static string frameworkConfigFile = "framework.config";
        private static string siteConfigFile = "site.config";
        private static string redirectConfigFile = "redirect.config";
        private static bool defaultCacheEnabled = false;
        /// <summary>
        /// Evaluates to 120; ContentCacheDuration returns it when the cacheDuration attribute comes
        /// back empty.
        /// </summary>
        private static int defaultCacheDuration = 2 * 60;
        private static string defaultTemplatesDirectory = @"library/templates";
        private static string defaultContentPagePath = @"library/aspx/Content.aspx";
        private static string defaultMediaPagePath = @"library/aspx/Media.aspx";
        private static string defaultPagePreviewServicePath = @"library/asmx/Preview.asmx";
        private static string contentPageParam = @"content";
        private static string contentPagePrintParameter = @"print";
        private static string masterHeadControlName = "masterHead";
        private static string masterBodyControlName = "masterBody";
        private static string masterFooterControlName = "masterFooter";
        private static string masterControlNamePrefix = "master";

        private static ContentProviderManager providerManager = null;
        private static RedirectionManager redirectionManager = null;
        private static XmlDocumentReader reader = null;
        private static TableOfContentManager tocManager = null;
        private static SiteConfiguration siteConfiguration;
        private static Components components;

        /// <summary>
        /// Guards the one-time load in the static constructor.
        /// </summary>
        private static object lockObject = "forLocking";

        static GlobalConfiguration()
        {
            if (reader == null)
            {
                // The check, the lock and the second check let only one thread build the shared
                // objects, and leave them alone once reader is set.
                lock (lockObject)
                {
                    if (reader == null)
                    {
                        string path;
                        // For an application at the site root ApplicationPath is "", so this maps
                        // "/framework.config"; under "/Portal" it maps "/portal/framework.config".
                        path = HttpContext.Current.Request.MapPath(ApplicationPath + @"/" + frameworkConfigFile);
                        reader = new XmlDocumentReader(path, "FrameworkConfigFileXml");
                        // The table of contents and the content providers read different sections
                        // of the same framework document, while Components is given the file path
                        // instead of the reader.
                        tocManager = new TableOfContentManager(reader, "/configuration/tableOfContents");
                        string siteConfigFilePath = HttpContext.Current.Request.MapPath(ApplicationPath + @"/" + siteConfigFile);
                        siteConfiguration = new SiteConfiguration(siteConfigFilePath);
                        components = new Components(path);
                        providerManager = new ContentProviderManager(reader, "/configuration/content");
                        redirectionManager = new RedirectionManager(redirectConfigFile);
                    }
                }
            }
        }
        #endregion
        #region Configuration Properties

        #region Master Controls Properties

        public static string MasterHeadControlName
        {
            get { return masterHeadControlName; }
        }

        public static string MasterBodyControlName
        {
            get { return masterBodyControlName; }
        }

        public static string MasterFooterControlName
        {
            get { return masterFooterControlName; }
        }

        public static string MasterControlNamePrefix
        {
            get { return masterControlNamePrefix; }
        }

        #endregion

        #region Templates Properties

        /// <summary>
        /// Tries to find the matching template file that will be used to render the site pages,
        /// looking first in the configured templates directory, then in the brand theme directory.
        /// </summary>
        /// <param name="name">Template name that will search to render site pages.</param>
        /// <returns>Path to the matching content page template.</returns>
        public static string GetTemplatePath(string name)
        {
            // The template is searched for in three places in a fixed order: the folder named in
            // framework.config, the current brand's theme folder, then library/templates. With
            // brand "blue" and the application at the root, "page.x.xslt" is tried as
            // <folder>/page.x.xslt, then library/themes/brand/blue/page.x.xslt, then
            // library/templates/page.x.xslt.
            HttpRequest request = HttpContext.Current.Request;
            string physicalConfiguredPath = request.MapPath(ApplicationPath + "/" + TemplatesDirectory + "/" + name);
            string physicalPath = request.MapPath(ApplicationPath + @"/library/themes/brand/" + SiteConfiguration.Brand + @"/" + name);
            string physicalDefaultPath = request.MapPath(ApplicationPath + @"/" + defaultTemplatesDirectory + "/" + name);

            if (File.Exists(physicalConfiguredPath)) return physicalConfiguredPath;
            else if (File.Exists(physicalPath)) return physicalPath;

            else return physicalDefaultPath;
        }

        #endregion

        #region Content Properties

        /// <summary>
        /// Gets if the caching is enabled for the content handling system.
        /// </summary>
        public static bool ContentCacheEnabled
        {
            get
            {
                string enableCaching = reader.GetValue(@"/configuration/content/@enableCaching");
                // Only the exact lowercase string "true" enables caching, so "True" yields false;
                // an empty value falls back to defaultCacheEnabled.
                return enableCaching != string.Empty ? enableCaching == "true": defaultCacheEnabled;
            }
        }

        /// <summary>
        /// Gets the cache duration for content management system.
        /// </summary>
        public static int ContentCacheDuration
        {
            get
            {
                string duration = reader.GetValue(@"/configuration/content/@cacheDuration");
                // A non-numeric attribute makes Convert.ToInt32 throw FormatException; an empty
                // one gives 120.
                return duration != string.Empty ? Convert.ToInt32(duration) : defaultCacheDuration;
            }
        }

        /// <summary>
        /// Gets the content management system's relative path.
        /// </summary>
        public static string ContentManagementPage
        {
            get
            {
                string pageName = reader.GetValue(@"/configuration/content/page/@name");
                return pageName != string.Empty ? pageName : defaultContentPagePath;
            }
        }

        public static string MediaManagementPage
        {
            get
            {
                // Not read from configuration; always the fixed default path.
                return defaultMediaPagePath;
            }
        }

        public static string PagePreviewServicePath
        {
            get
            {
                return defaultPagePreviewServicePath;
            }
        }

        #endregion

        #region Table of Contents
        /// <summary>
        /// Gets the final <see cref="ITableOfContents"/> compiled according to the
        /// current configuration.
        /// </summary>
        public static ITableOfContents TableOfContents
        {
            get
            {
                // Asks the manager on every access instead of holding a table of contents here.
                return tocManager.GetTableOfContent();
            }
        }

        #endregion

        #region Content Provider
        /// <summary>
        /// Gets the content XML from the corresponding contentProvider instance.
        /// </summary>
        public static XmlReader GetContentXml(string contentPath)
        {
            // The three content members only delegate to the provider manager built from the
            // /configuration/content section.
            return providerManager.GetContentXml(contentPath);
        }

        public static XmlDocument LoadContent(string contentPath)
        {
            return providerManager.LoadContent(contentPath);
        }

        public static byte[] GetMedia(string contentPath)
        {
            return providerManager.GetMedia(contentPath);
        }

        #endregion

        #region ParameterSettings

        public static string ContentManagementPageParameter
        {
            get
            {
                return contentPageParam;
            }
        }

        public static string ContentManagementPrintParameter
        {
            get
            {
                return contentPagePrintParameter;
            }
        }

        #endregion

        #region Site Settings

        /// <summary>
        /// Gets the application path to which framework is installed.
        /// </summary>
        public static string ApplicationPath 
        {
            get
            {
                // A root application ("/") becomes "" so that joining it with "/" + file gives no
                // double slash; any other path is lowercased, e.g. "/Portal" becomes "/portal".
                return HttpContext.Current.Request.ApplicationPath == "/" ? "" : HttpContext.Current.Request.ApplicationPath.ToLower();
            }
        }

        /// <summary>
        /// Gets the Site Base Part Uri made of the request's scheme, host and port.
        /// </summary>
        public static string SiteBaseUri
        {
            get
            {
                return String.Format("{0}://{1}{2}", HttpContext.Current.Request.Url.Scheme, HttpContext.Current.Request.Url.DnsSafeHost,
                   (HttpContext.Current.Request.Url.Port == 80 ? "" : ":" + HttpContext.Current.Request.Url.Port)); 
            }
        }

        /// <summary>
        /// Gets the site configuration instance.
        /// </summary>
        public static SiteConfiguration SiteConfiguration
        {
            get
            {
                return siteConfiguration;
            }
        }
        /// <summary>
        /// Gets the templates directory.
        /// </summary>
        public static string TemplatesDirectory
        {
            get
            {
                // No default is applied here; GetTemplatePath falls through to the brand and
                // default folders when files are not found under this folder.
                return reader.GetValue(@"/configuration/templates/folder");
            }
        }

        public static string AuthenticationSignInUrl
        {
            get
            {
                // The authentication and rating-control values are returned as read from
                // framework.config, with no default when the element is missing.
                return reader.GetValue(@"/configuration/authentication/signInUrl");
            }
        }
        public static string AuthenticationSignOutUrl
        {
            get
            {
                return reader.GetValue(@"/configuration/authentication/signOutUrl");
            }
        }
        public static string AuthenticationProfileUrl
        {
            get
            {
                return reader.GetValue(@"/configuration/authentication/profileUrl");
            }
        }
        public static string AuthenticationWizardParam
        {
            get
            {
                return reader.GetValue(@"/configuration/authentication/wizard-param");
            }
        }

        #endregion

        #region Feedback Control Properties

        public static string RatingControlUri
        {
            get
            {
                return reader.GetValue(@"/configuration/ratingControl/uri");
            }
        }

        public static string RatingControlPageParam
        {
            get
            {
                return reader.GetValue(@"/configuration/ratingControl/page-param");
            }
        }
        public static string RatingControlTitleParam
        {
            get
            {
                return reader.GetValue(@"/configuration/ratingControl/title-param");
            }
        }

        public static string RatingControlToolbarOnlyParam
        {
            get
            {
                return reader.GetValue(@"/configuration/ratingControl/toolbaronly-param");
            }
        }

        public static string RatingControlShowFeedbackParam
        {
            get
            {
                return reader.GetValue(@"/configuration/ratingControl/showfeedback-param");
            }
        }
        #endregion

        #region Components AppInterface

        public static Components Components
        {
            get { return components; }
        }

        #endregion

        #region Redirection Properties
        public static RedirectionManager RedirectionManager
        {
            get
            {
                return redirectionManager;
            }
        }

        #endregion

        #endregion
    }
}
