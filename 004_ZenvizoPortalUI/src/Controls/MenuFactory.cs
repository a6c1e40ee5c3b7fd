/*
 * Builds one menu for a chosen MenuType by running an XSLT template over table-of-contents XML and
 * wrapping the produced markup in a Literal inside a PlaceHolder. Callers must set
 * TableOfContentOuterXml before CreateMenu; setting it to an empty string makes CreateMenu use the
 * global table of contents. Each menu kind names its own template file and takes its page-group id
 * from the site configuration, which is passed to the template as menuRoot. The toolbar menu first
 * extracts and orders the toolbar's pages before its transform runs. Transforms are cached by
 * XslTransformReader, keyed partly on this XML.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zenvizo.Portal.UI.Configuration;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.XPath;
using Zenvizo.Portal.UI.Framework;

namespace Zenvizo.Portal.UI.Controls
{
    public class MenuFactory
    {
        MenuType menuType;
        string outerXml;
        bool outerXmlEnabled;

        public MenuFactory(MenuType menuType)
        {
            this.menuType = menuType;
            // This placeholder is only what the getter returns; CreateMenu refuses to run until
            // the setter has been called.
            outerXml = "<pageGroup/>";
            outerXmlEnabled = false;
        }

        /// <summary>
        /// Gets or sets the OutXml
        /// </summary>
        public string TableOfContentOuterXml
        {
            get { return outerXml; }
            set
            {
                outerXml = value;
                // Any assignment, including an empty string, counts as setting the XML.
                outerXmlEnabled = true;
            }
        }

        public PlaceHolder CreateMenu()
        {
            if (!outerXmlEnabled) throw new Exception("You must define TableOfContentOuterXml property.");
            // The global document's XML is stored back into the field, so later calls on this
            // factory reuse that copy.
            if (outerXml == string.Empty) outerXml = GlobalConfiguration.TableOfContents.Document.OuterXml;
            
            PlaceHolder ph = new PlaceHolder();

            System.Web.UI.Control c;
            switch (menuType)
            {
                case MenuType.TopMenu:
                    c = CreateXmlTopMenu();
                    break;
                case MenuType.ToolbarMenu:
                    c = CreateXmlToolbarMenu();
                    break;
                case MenuType.NavigationMenu:
                    c = CreateXmlNavigationMenu();
                    break;
                case MenuType.FooterMenu:
                    c = CreateXmlFooterMenu();
                    break;
                case MenuType.BottomFooterMenu:
                    c = CreateXmlBottomFooterMenu();
                    break;
                default:
                    c = null;
                    break;
            }

            // The single menu control is wrapped so callers always receive a PlaceHolder.
            ph.Controls.Add(c);

            return ph;
        }

        private System.Web.UI.Control CreateXmlMenu(string templateFileName, string menuGroup)
        {
            return CreateXmlMenu(templateFileName, menuGroup, null, outerXml);
        }

        /// <summary>
        /// When a list is supplied it is changed in place: menuRoot and applicationPath are
        /// appended to the caller's list.
        /// </summary>
        private System.Web.UI.Control CreateXmlMenu(string templateFileName, string menuGroup, List<XslTransformReader.TransformParameter> parameters, string tableOfContentXml)
        {
            XmlDocument xd = new XmlDocument();
            xd.LoadXml(tableOfContentXml);

            if (parameters == null) parameters = new List<XslTransformReader.TransformParameter>();
            parameters.Add(new XslTransformReader.TransformParameter("menuRoot", menuGroup));
            parameters.Add(new XslTransformReader.TransformParameter("applicationPath", GlobalConfiguration.ApplicationPath));
            string result = string.Empty;
            // Caching is on, and the cache key includes a hash of the XML, so a changed table of
            // contents gets its own cache entry.
            XslTransformReader.TransformDocument(xd, GlobalConfiguration.GetTemplatePath(templateFileName), out result, parameters, true);

            Literal l = new Literal();
            l.ID = "XmlMenu";
            l.Text = result;
            return l;
        }


        private System.Web.UI.Control CreateXmlTopMenu()
        {
            return CreateXmlMenu(@"master.toc.topmenu.xslt", GlobalConfiguration.SiteConfiguration.TopGroup);
        }

        private System.Web.UI.Control CreateXmlToolbarMenu()
        {
            XmlDocument xd = new XmlDocument();
            xd.LoadXml(outerXml);
            // Selects the pages in every section of the page group whose guid matches the toolbar
            // group.
            XmlNodeList pages = xd.SelectNodes(String.Format(@"/toc/pageGroup[@guid='{0}']/section/page", GlobalConfiguration.SiteConfiguration.ToolbarGroup));
            System.Text.StringBuilder sb = new StringBuilder();
            // Only "right" and "left" produce pages for the template; any other location produces
            // an empty <toc/>.
            if (GlobalConfiguration.SiteConfiguration.ToolBarLocation == "right" || GlobalConfiguration.SiteConfiguration.ToolBarLocation == "left")
            {
                sb.AppendFormat("<toc><pageGroup guid=\"{0}\"><section>", GlobalConfiguration.SiteConfiguration.ToolbarGroup);
                if (GlobalConfiguration.SiteConfiguration.ToolBarLocation == "right")
                {
                    // For "right" the pages are written in reverse, so pages A, B, C become C, B,
                    // A; for "left" document order is kept.
                    for (int i = 0; i < pages.Count; i++) sb.Append(pages[pages.Count - 1 - i].OuterXml);
                }
                else if (GlobalConfiguration.SiteConfiguration.ToolBarLocation == "left")
                {
                    for (int i = 0; i < pages.Count; i++) sb.Append(pages[i].OuterXml);
                }
                sb.Append("</section></pageGroup></toc>");
            }
            else sb.Append("<toc/>");
            List<XslTransformReader.TransformParameter> parameters = new List<XslTransformReader.TransformParameter>();
            // The location is passed as a template parameter next to menuRoot and applicationPath.
            parameters.Add(new XslTransformReader.TransformParameter("location", GlobalConfiguration.SiteConfiguration.ToolBarLocation));
            // The toolbar transform runs on the reordered XML built above in sb.
            return CreateXmlMenu(@"master.toc.toolbar.xslt", GlobalConfiguration.SiteConfiguration.ToolbarGroup, parameters, sb.ToString());
        }

        private System.Web.UI.Control CreateXmlNavigationMenu()
        {
            return CreateXmlMenu(@"master.toc.menu.xslt", GlobalConfiguration.SiteConfiguration.MenuGroup); 
        }

        private System.Web.UI.Control CreateXmlFooterMenu()
        {
            return CreateXmlMenu(@"master.toc.footermenu.xslt", GlobalConfiguration.SiteConfiguration.FooterGroup);
        }

        private System.Web.UI.Control CreateXmlBottomFooterMenu()
        {
            return CreateXmlMenu(@"master.toc.bottomfootermenu.xslt", GlobalConfiguration.SiteConfiguration.BottomFooterGroup);
        }
    }
}
