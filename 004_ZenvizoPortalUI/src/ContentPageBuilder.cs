/*
 * Builds a whole ASP.NET page from one XML content document. The document comes from a
 * table-of-contents lookup by page identifier, from a content path, or is passed in ready along
 * with the address the form should post to; DocumentContent loads it lazily. LoadContent then
 * clears the page and adds, in order: literal html and head markup with encoded title and meta
 * tags, the Head, Body and template form controls, and the Footer. The form's text is the content
 * transformed by an XSLT chosen from the document's type, with each component element in it
 * replaced by a loaded user control.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.XPath;
using Zenvizo.Portal.UI.Configuration;
using System.Reflection;
using Zenvizo.Portal.UI.Controls;
using Zenvizo.Portal.UI.Framework;
namespace Zenvizo.Portal.UI
{
	public class ContentPageBuilder
	{
		private XmlDocument xmlContent;
		private string postUrl;
		private Page page;
		private string contentPath;
		private Guid pageGuid;
		private bool previewMode;
		/// <summary>
		/// Looks up the content path for the identifier; an empty result means the identifier is
		/// not in the table of contents.
		/// </summary>
		public ContentPageBuilder(Page page, Guid guid)
		{
			this.xmlContent = null;
			this.postUrl = null;
			this.page = page;
			this.pageGuid = guid;
			this.previewMode = false;
			this.contentPath = GlobalConfiguration.TableOfContents.GetContent(guid);
			if (this.contentPath == string.Empty)
			{
				throw new Exception(string.Format("Page identifier was not found in Table Of Content : {0}", guid));
			}
		}
		public ContentPageBuilder(Page page, string contentPath)
		{
			this.xmlContent = null;
			this.postUrl = null;
			this.page = page;
			this.previewMode = false;
			this.contentPath = contentPath;
			if (this.contentPath == string.Empty)
			{
				throw new Exception("Page contentPath could not be empty");
			}
		}
		/// <summary>
		/// Uses the given document directly, so DocumentContent never loads anything; postUrl
		/// becomes the base of the form's post address.
		/// </summary>
		public ContentPageBuilder(Page page, XmlDocument xmlContent, string postUrl)
		{
			if (xmlContent == null)
			{
				throw new Exception("Xml content could not be null");
			}
			if (xmlContent.OuterXml == string.Empty)
			{
				throw new Exception("Xml content could not be empty");
			}
			this.page = page;
			this.contentPath = string.Empty;
			this.xmlContent = xmlContent;
			this.postUrl = postUrl;
			this.previewMode = false;
		}
		public bool PreviewMode
		{
			get
			{
				return this.previewMode;
			}
			set
			{
				this.previewMode = value;
			}
		}
		/// <summary>
		/// Loads the content on first read and keeps it for later calls.
		/// </summary>
		public XmlDocument DocumentContent
		{
			get
			{
				if (this.xmlContent == null)
					this.xmlContent = GlobalConfiguration.LoadContent(this.contentPath);
				return this.xmlContent;
			}
		}
		private XmlDocument CreatePageLayoutConfiguration()
		{
			StringBuilder xmlBuilder = new StringBuilder();
			bool printMode = HttpContext.Current.Request[GlobalConfiguration.ContentManagementPrintParameter] == "1";
			xmlBuilder.AppendFormat("<page print-mode=\"{0}\">", printMode.ToString().ToLower());
			xmlBuilder.AppendFormat("<navigation-menu location=\"{0}\"/>", GlobalConfiguration.SiteConfiguration.MenuLocation);
			xmlBuilder.Append("<visual-identity>");
			xmlBuilder.AppendFormat("<GlobalTag>{0}</GlobalTag>", GlobalConfiguration.SiteConfiguration.GetThemePartPath(ThemePartType.GlobalTag));
			xmlBuilder.AppendFormat("<GlobalEnlightments>{0}</GlobalEnlightments>", GlobalConfiguration.SiteConfiguration.GetThemePartPath(ThemePartType.GlobalEnlightments));
			xmlBuilder.AppendFormat("<GlobalBackground>{0}</GlobalBackground>", GlobalConfiguration.SiteConfiguration.GetThemePartPath(ThemePartType.GlobalBackground));
			xmlBuilder.AppendFormat("<top-uri>{0}</top-uri>", GlobalConfiguration.SiteConfiguration.TopUri);
			xmlBuilder.AppendFormat("<SiteBannerLogo>{0}</SiteBannerLogo>", GlobalConfiguration.SiteConfiguration.GetThemePartPath(ThemePartType.SiteBannerLogo));
			xmlBuilder.AppendFormat("<SiteBannerBackground>{0}</SiteBannerBackground>", GlobalConfiguration.SiteConfiguration.GetThemePartPath(ThemePartType.SiteBannerBackground));
			xmlBuilder.AppendFormat("<SiteFooterBackground>{0}</SiteFooterBackground>", GlobalConfiguration.SiteConfiguration.GetThemePartPath(ThemePartType.SiteFooterBackground));
			xmlBuilder.AppendFormat("<brand-uri>{0}</brand-uri>", GlobalConfiguration.SiteConfiguration.BrandUri);
			xmlBuilder.AppendFormat("<SubBannerLogo>{0}</SubBannerLogo>", GlobalConfiguration.SiteConfiguration.GetThemePartPath(ThemePartType.SubBannerLogo));
			xmlBuilder.AppendFormat("<SubBannerBackground>{0}</SubBannerBackground>", GlobalConfiguration.SiteConfiguration.GetThemePartPath(ThemePartType.SubBannerBackground));
			xmlBuilder.AppendFormat("<CssStyleSheet>{0}</CssStyleSheet>", GlobalConfiguration.SiteConfiguration.GetThemePartPath(ThemePartType.CssStyleSheet));
			xmlBuilder.AppendFormat("<site-uri>{0}</site-uri>", GlobalConfiguration.SiteConfiguration.SiteUri);
			xmlBuilder.Append("</visual-identity>");
			xmlBuilder.Append("</page>");
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(xmlBuilder.ToString());
			return xmlDoc;
		}
		public void LoadContent()
		{
			XmlDocument xd = this.DocumentContent;
			// Returns before clearing, so with no content the page keeps whatever controls it had.
			if (xd == null)
				return;
			XPathNavigator xp = xd.CreateNavigator();
			page.Controls.Clear();
			XPathNodeIterator xi;
			Literal l = new Literal();
			l.Text = "<html>";
			page.Controls.Add(l);
			l = new Literal();
			l.Text = "<head>";
			// The meta named title also becomes the title element, and the following loop emits it
			// again as an ordinary meta tag; both values are HTML-encoded.
			xi = xp.Select("content/head/meta[@name='title']");
			if (xi.MoveNext())
			{
				string title = xi.Current.GetAttribute("content", "");
				l.Text += string.Format("<title>{0}</title>", HttpUtility.HtmlEncode(title));
			}
			xi = xp.Select("content/head/meta");
			while (xi.MoveNext())
			{
				string name = xi.Current.GetAttribute("name", "");
				string content = xi.Current.GetAttribute("content", "");
				l.Text += string.Format("<meta name=\"{0}\" content=\"{1}\"/>", HttpUtility.HtmlAttributeEncode(name), HttpUtility.HtmlAttributeEncode(content));
			}
			page.Controls.Add(l);
			PlaceHolder phHead = new PlaceHolder();
			phHead.ID = GlobalConfiguration.MasterHeadControlName;
			phHead.Controls.Add(new Head());
			page.Controls.Add(phHead);
			l = new Literal();
			l.Text = "</head>";
			page.Controls.Add(l);
			PlaceHolder phBody = new PlaceHolder();
			phBody.ID = GlobalConfiguration.MasterBodyControlName;
			phBody.Controls.Add(new Body());
			page.Controls.Add(phBody);
			// templatename (xslt)
			string templateName = string.Empty;
			// The root's type attribute picks the page template; GetAttribute returns an empty
			// string when it is absent, so such content uses GenericContent.
			xi = xp.Select("/content");
			if (xi.MoveNext())
				templateName = xi.Current.GetAttribute("type", "");
			if (templateName == string.Empty)
				templateName = "GenericContent";
			HtmlForm f = CreateTemplateContent(xd, templateName);
			page.Controls.Add(f);
			PlaceHolder phFooter = new PlaceHolder();
			phFooter.ID = GlobalConfiguration.MasterFooterControlName;
			phFooter.Controls.Add(new Footer());
			page.Controls.Add(phFooter);
			l = new Literal();
			l.Text = "</html>";
			page.Controls.Add(l);
		}
		private HtmlForm CreateTemplateContent(XmlDocument xd, string templateName)
		{
			HtmlForm f;
			string querystring = string.Empty;
			Literal l;
			// Rebuilds the query string without the page parameter, so a postback keeps the other
			// arguments; for example a=1 and b=2 give "?a=1&b=2", and a repeated key keeps each value.
			foreach (string key in HttpContext.Current.Request.QueryString.AllKeys)
				if (key != GlobalConfiguration.ContentManagementPageParameter)
					foreach (string value in HttpContext.Current.Request.QueryString.GetValues(key))
						querystring += key + "=" + HttpUtility.UrlEncode(value) + "&";
			// Drops the loop's trailing ampersand and adds the question mark; with no other
			// parameters the string stays empty and the address gets no '?'.
			if (querystring.Length > 0)
				querystring = "?" + querystring.Remove(querystring.Length - 1);
			// Without a post URL the form posts back to the table-of-contents address of the page
			// identifier.
			if (this.postUrl == null)
				f = new ContentHtmlForm(GlobalConfiguration.TableOfContents.GetUri(pageGuid) + querystring);
			else
				f = new ContentHtmlForm(postUrl + querystring);
			string result = "";
			PrepareTemplateContent(xd, templateName, out result);
			// Splits the transformed markup at each component element: text before it becomes a
			// literal, the element becomes a control, and the rest is scanned again.
			int startIndex = result.IndexOf("<component ");
			while (startIndex >= 0)
			{
				l = new Literal();
				l.Text = result.Substring(0, startIndex);
				f.Controls.Add(l);
				string component = result.Substring(startIndex);
				// Assumes a self-closing element first; if the cut text holds another '<' after
				// its first character, the '/>' found closed a child, so the cut is extended to
				// '</component>'. For '<component cname="x"><property name="a"
				// value="1"/></component>' the first cut ends after the property element, contains
				// '<property', and is widened.
				component = component.Substring(0, component.IndexOf("/>") + 2);
				if (component.Substring(1).Contains("<"))
				{
					component = result.Substring(startIndex);
					component = component.Substring(0, component.IndexOf("</component>")) + "</component>";
				}
				XmlDocument componentXml = new XmlDocument();
				componentXml.LoadXml(component);

				XPathNodeIterator xpi = componentXml.CreateNavigator().Select("/component");
				xpi.MoveNext();
				string value = xpi.Current.GetAttribute("cname", "");
				// In normal mode a cname missing from the configured components adds nothing;
				// preview mode shows a ComponentPreview for the name whether or not it is
				// registered.
				Component ci = GlobalConfiguration.Components[value];
				if (!this.previewMode)
				{
					if (ci != null)
					{
						string userControlPath = GlobalConfiguration.ApplicationPath + "/" + ci.Source;
						Control c = page.LoadControl(userControlPath);
						// Each property child sets the public property of that name from its
						// string value through Convert.ChangeType, so value '42' on an int
						// property gives 42. Unknown names are skipped, and failed conversions or
						// setters are ignored, leaving the control's default.
						XPathNodeIterator xpList = xpi.Current.Select("property");
						while (xpList.MoveNext())
						{
							string name = xpList.Current.GetAttribute("name", "");
							string propvalue = xpList.Current.GetAttribute("value", "");
							Type type = c.GetType();
							PropertyInfo pInfo = type.GetProperty(name);
							if (pInfo != null)
							{
								try
								{
									object propertyValue = Convert.ChangeType(propvalue, pInfo.PropertyType);
									type.InvokeMember(name, BindingFlags.SetProperty, null, c, new object[] { propertyValue });
								}
								catch
								{
								}
							}
						}
						f.Controls.Add(c);
					}
				}
				else
				{
					f.Controls.Add(new ComponentPreview(value));
				}
				// Advances past the component just handled; once none remain, the leftover text,
				// or all of it when there were none, becomes the final literal.
				result = result.Substring(startIndex + component.Length);
				startIndex = result.IndexOf("<component ");
			}
			l = new Literal();
			l.Text = result;
			f.Controls.Add(l);
			return f;
		}
		private void PrepareTemplateContent(XmlDocument xd, string templateName, out string result)
		{
			// The template file name is built from the type, for example 'page.News.xslt' for type
			// News.
			string path = GlobalConfiguration.GetTemplatePath("page." + templateName + ".xslt");
			Zenvizo.Portal.UI.Framework.XslTransformReader.TransformDocument(xd, path, out result, contentPath, true);
		}
		private void PreparePageLayout(XmlDocument xd, string layoutName, out string result)
		{
			string path = GlobalConfiguration.GetTemplatePath("layout." + layoutName + ".xslt");
			Zenvizo.Portal.UI.Framework.XslTransformReader.TransformDocument(xd, path, out result, false);
		}
	}
}
