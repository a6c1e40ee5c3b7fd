/*
 * Each property passes a fixed XPath under the site root to the XmlDocumentReader on every get, so
 * nothing is held here apart from the reader. GetThemePartPath combines the Brand value with
 * GlobalConfiguration.ApplicationPath, and with the file named under site/theme, to build theme
 * addresses.
 */
using Zenvizo.Portal.UI.Configuration;
using Zenvizo.Xml;

namespace Zenvizo.Portal.UI.VisualIdentity
{
    /// <summary>
    /// The site's visual identity and menu groups, read from site.config (root element site).
    /// </summary>
    public class SiteConfiguration
    {
        private XmlDocumentReader reader;

        public SiteConfiguration(string path)
        {
            reader = new XmlDocumentReader(path, "SiteConfigFileXml");
        }

        public string Brand { get { return reader.GetValue("/site/brand"); } }
        public string MenuLocation { get { return reader.GetValue("/site/menuLocation"); } }
        public string ToolBarLocation { get { return reader.GetValue("/site/toolbarLocation"); } }
        /// <summary>
        /// Read through GetBooleanValue rather than GetValue, unlike the other settings.
        /// </summary>
        public bool QuickSearch { get { return reader.GetBooleanValue("/site/quickSearch"); } }
        public string TopUri { get { return reader.GetValue("/site/topUri"); } }
        public string BrandUri { get { return reader.GetValue("/site/brandUri"); } }
        public string SiteUri { get { return reader.GetValue("/site/siteUri"); } }
        /// <summary>
        /// The group properties read attributes of the single site/groups element, not child
        /// elements.
        /// </summary>
        public string TopGroup { get { return reader.GetValue("/site/groups/@top"); } }
        public string ToolbarGroup { get { return reader.GetValue("/site/groups/@toolbar"); } }
        public string MenuGroup { get { return reader.GetValue("/site/groups/@menu"); } }
        public string FooterGroup { get { return reader.GetValue("/site/groups/@footer"); } }
        public string BottomFooterGroup { get { return reader.GetValue("/site/groups/@bottomFooter"); } }

        /// <summary>
        /// The brand's theme folder, or the file that site/theme names for the part inside it
        /// (empty when none is named).
        /// </summary>
        public string GetThemePartPath(ThemePartType part)
        {
            // For example, ApplicationPath "/portal" and Brand "blue" give
            // "/portal/library/themes/brand/blue"; an empty Brand leaves the path ending in
            // "brand/".
            string folder = GlobalConfiguration.ApplicationPath + "/library/themes/brand/" + Brand;
            if (part == ThemePartType.ThemeFolder)
                return folder;
            // The enum member's name becomes the element name, so the element under site/theme
            // must be spelled exactly like the ThemePartType member.
            string file = reader.GetValue("/site/theme/" + part);
            // Returning empty here, rather than the folder plus "/", lets callers test for a
            // missing part.
            return file == string.Empty ? string.Empty : folder + "/" + file;
        }
    }
}
