/*
 * Helpers used while building page output. Three methods copy the XmlTextReader's current node
 * (start tag, end tag or text) into a new Literal under a parent control, so a caller walking the
 * reader can rebuild markup piece by piece. Two methods run the page or layout XSLT chosen by name
 * through GetTemplatePath and XslTransformReader. CreatePageLayoutConfiguration builds a small XML
 * document describing print mode, menu location and visual-identity settings.
 */
using System;
using System.Text;
using System.Xml;
using Zenvizo.Portal.UI.Framework;
using System.Xml.Xsl;
using System.Web.UI.WebControls;
using Zenvizo.Portal.UI.Configuration;
using Zenvizo.Portal.UI.Content;
using System.Web;
using System.Security;

namespace Zenvizo.Portal.UI.Controls
{
    public class PageLayoutHelper
    {
        public static void AddElement(XmlTextReader reader, System.Web.UI.Control parent)
        {
            // Rebuilds the start tag from the reader's current element; attribute values are
            // escaped again, as the reader reports them decoded.
            string result = "<" + reader.Name;
            // MoveToNextAttribute leaves the reader on the element's last attribute; the caller's
            // next Read moves on from there.
            while (reader.MoveToNextAttribute()){
                result += String.Format(" {0}=\"{1}\"", reader.Name, HttpUtility.HtmlAttributeEncode(reader.Value));
            }
            // The tag is always closed with ">", so an empty element such as <br/> is written as
            // "<br>"; XmlTextReader reports no end element for it, so no closing tag follows.
            result += ">";
            
            Literal l = new Literal();
            l.Text = result;
            parent.Controls.Add(l);
        }

        public static void AddEndElement(XmlTextReader reader, System.Web.UI.Control parent)
        {
            string result = "</" + reader.Name + ">";

            Literal l = new Literal();
            l.Text = result;
            parent.Controls.Add(l);
        }

        public static void AddTextElement(XmlTextReader reader, System.Web.UI.Control parent)
        {
            // The reader decodes the node value, so it is encoded again to reach the page as text.
            string result = HttpUtility.HtmlEncode(reader.Value);

            Literal l = new Literal();
            l.Text = result;
            parent.Controls.Add(l);
        }

        public static void PrepareTemplateContent(XmlDocument xd, string templateName, out string result)
        {
            string xsltFilePath = GlobalConfiguration.GetTemplatePath("page." + templateName + ".xslt");
            // Page templates are transformed with caching on, so repeated identical inputs reuse
            // the stored output.
            XslTransformReader.TransformDocument(xd, xsltFilePath, out result, true);
        }

        public static void PreparePageLayout(XmlDocument xd, string layoutName, out string result)
        {
            string xsltFilePath = GlobalConfiguration.GetTemplatePath("layout." + layoutName + ".xslt");
            // Layouts are transformed with caching off, so every call runs the transform again.
            XslTransformReader.TransformDocument(xd, xsltFilePath, out result, false);
        }

        public static XmlDocument CreatePageLayoutConfiguration()
        {
            StringBuilder sb = new StringBuilder();
            
            // Only the exact value "1" turns print mode on; with ?print=1 the root becomes <page
            // print-mode="true">, since the bool's "True" is lowercased.
            bool isPrint = HttpContext.Current.Request[GlobalConfiguration.ContentManagementPrintParameter] == "1";
            sb.AppendFormat("<page print-mode=\"{0}\">", isPrint.ToString().ToLower());
            sb.AppendFormat("<navigation-menu location=\"{0}\"/>", GlobalConfiguration.SiteConfiguration.MenuLocation);
            sb.Append("<visual-identity>");
            // Setting values are escaped, as a value holding "<" or "&" would make LoadXml below
            // throw.
            sb.AppendFormat("<GlobalTag>{0}</GlobalTag>",SecurityElement.Escape(GlobalConfiguration.SiteConfiguration.GetThemePartPath(ThemePartType.GlobalTag)));
            sb.AppendFormat("<GlobalEnlightments>{0}</GlobalEnlightments>",SecurityElement.Escape(GlobalConfiguration.SiteConfiguration.GetThemePartPath(ThemePartType.GlobalEnlightments)));
            sb.AppendFormat("<GlobalBackground>{0}</GlobalBackground>", SecurityElement.Escape(GlobalConfiguration.SiteConfiguration.GetThemePartPath(ThemePartType.GlobalBackground)));
            sb.AppendFormat("<top-uri>{0}</top-uri>",SecurityElement.Escape(GlobalConfiguration.SiteConfiguration.TopUri));
            sb.AppendFormat("<SiteBannerLogo>{0}</SiteBannerLogo>", SecurityElement.Escape(GlobalConfiguration.SiteConfiguration.GetThemePartPath(ThemePartType.SiteBannerLogo)));
            sb.AppendFormat("<SiteBannerBackground>{0}</SiteBannerBackground>", SecurityElement.Escape(GlobalConfiguration.SiteConfiguration.GetThemePartPath(ThemePartType.SiteBannerBackground)));
            sb.AppendFormat("<SiteFooterBackground>{0}</SiteFooterBackground>", SecurityElement.Escape(GlobalConfiguration.SiteConfiguration.GetThemePartPath(ThemePartType.SiteFooterBackground)));
            sb.AppendFormat("<brand-uri>{0}</brand-uri>",SecurityElement.Escape(GlobalConfiguration.SiteConfiguration.BrandUri));
            sb.AppendFormat("<SubBannerLogo>{0}</SubBannerLogo>",SecurityElement.Escape(GlobalConfiguration.SiteConfiguration.GetThemePartPath(ThemePartType.SubBannerLogo)));
            sb.AppendFormat("<SubBannerBackground>{0}</SubBannerBackground>",SecurityElement.Escape(GlobalConfiguration.SiteConfiguration.GetThemePartPath(ThemePartType.SubBannerBackground)));
            sb.AppendFormat("<CssStyleSheet>{0}</CssStyleSheet>", SecurityElement.Escape(GlobalConfiguration.SiteConfiguration.GetThemePartPath(ThemePartType.CssStyleSheet)));
            sb.AppendFormat("<site-uri>{0}</site-uri>",SecurityElement.Escape(GlobalConfiguration.SiteConfiguration.SiteUri));
            sb.Append("</visual-identity>");
            sb.Append("</page>");
            XmlDocument xd = new XmlDocument();
            // LoadXml throws if the built string is not well-formed XML.
            xd.LoadXml(sb.ToString());
            return xd;
        }
    }
}
