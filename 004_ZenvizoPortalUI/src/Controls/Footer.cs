/*
 * Builds the page footer as a user control from the part of the page layout template that follows
 * the content section. CreateChildControls reads the "default" layout as one XML string and
 * streams it through an XmlTextReader. Each later section element goes to LoadSection, which maps
 * its name to a SectionBuilder section and adds the resulting control; other elements, end tags
 * and text are copied through PageLayoutHelper. The rating and menu properties set by the page
 * flow into the section arguments. _CreateChildControls builds a similar footer from fixed HTML
 * literals without the template.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web;
using System.Xml;
using System.Xml.XPath;
using Zenvizo.Portal.UI.Configuration;

namespace Zenvizo.Portal.UI.Controls {
	public class Footer : UserControl {
		/// <summary>
		/// Each use flag records whether the page set the matching property, so an explicit false
		/// can be told apart from the default when RatingControlArguments is built.
		/// </summary>
		private bool useEnableRatingControl = false;
		private bool enableRatingControl = false;
		private bool useEnableRatingToolbarOnly = false;
		private bool enableRatingToolbarOnly = false;
		private string navMenuDocumentContent = string.Empty;
		private string footerMenuDocumentContent = string.Empty;
		private string bottomfooterMenuDocumentContent = string.Empty;
		/// <summary>
		/// Setting this marks the value as explicit, and SectionBuilder then uses it instead of
		/// showing the control only on content pages.
		/// </summary>
		public bool EnableRatingControl {
			get { return this.enableRatingControl; }
			set {
				this.enableRatingControl = value;
				this.useEnableRatingControl = true;
			}
		}
		/// <summary>
		/// Setting this marks the value as explicit; left unset, the rating control is never
		/// toolbar-only.
		/// </summary>
		public bool EnableRatingToolbarOnly {
			get { return this.enableRatingToolbarOnly; }
			set {
				this.enableRatingToolbarOnly = value;
				this.useEnableRatingToolbarOnly = true;
			}
		}
		public string NavigationMenuDocumentContent {
			get { return this.navMenuDocumentContent; }
			set { this.navMenuDocumentContent = value; }
		}
		public string FooterMenuDocumentContent {
			get { return this.footerMenuDocumentContent; }
			set { this.footerMenuDocumentContent = value; }
		}
		public string BottomfooterMenuDocumentContent {
			get { return this.bottomfooterMenuDocumentContent; }
			set { this.bottomfooterMenuDocumentContent = value; }
		}

		protected override void CreateChildControls() {
			base.CreateChildControls();

			// software compliant with old versions may have not specified a page layout template, use the "default" one
			string pageLayout = "";
			// The footer is always built from the "default" layout, which comes back in
			// pageLayout.
			PageLayoutHelper.PreparePageLayout(PageLayoutHelper.CreatePageLayoutConfiguration(), "default", out pageLayout);

			// Processing starts at the first end tag read after the content section, and that end
			// tag itself is not copied; everything before it is skipped here.
			bool processingSections = false; // processing section=footer phase
			bool processingSectionsPassedContent = false; // processing sections after section=content

			XmlTextReader templateReader = new XmlTextReader(pageLayout, XmlNodeType.Element, null);
			while (templateReader.Read()) {
				switch (templateReader.NodeType) {
				case XmlNodeType.Element:
					if (templateReader.Name == "section") {
						string attribValue = templateReader.GetAttribute("sname", "");
						if (attribValue == "content") {
							processingSectionsPassedContent = true;
							// continue moves on to the next node, so the content section element
							// itself is neither loaded nor copied.
							continue;
						} else if (processingSections) {
							LoadSection(attribValue);
						}

					} else if (processingSections) PageLayoutHelper.AddElement(templateReader, this);
					break;
				case XmlNodeType.EndElement:
					if (processingSections) {
						PageLayoutHelper.AddEndElement(templateReader, this);
					} else {
						if (processingSectionsPassedContent) processingSections = true;
					}
					break;
				case XmlNodeType.Text:
					if (processingSections) PageLayoutHelper.AddTextElement(templateReader, this);
					break;
				case XmlNodeType.Attribute:
					break;
				}
			}

		}

		private void LoadSection(string sectionName) {
			// Trimmed and lowercased, so " NavMenu" matches "navmenu". A section without an sname
			// attribute passes null and fails at Trim.
			sectionName = sectionName.Trim().ToLower();
			Control control = null;
			switch (sectionName) {
				case "quicksearch":
					control = SectionBuilder.CreateControl(SectionType.QuickSearch, null);
					break;
				case "navmenu":
					SectionBuilder.MenuArguments menuArgs = new SectionBuilder.MenuArguments(this.navMenuDocumentContent);
					control = SectionBuilder.CreateControl(SectionType.NavigationMenu, menuArgs);
					break;
				case "adpanel":
					control = SectionBuilder.CreateControl(SectionType.AdPanel, null);
					break;
				case "ratingcontrol":
					// Print format means the print parameter equals "1". SectionBuilder then
					// returns an empty placeholder instead of the rating control.
					bool printFormat = Request[GlobalConfiguration.ContentManagementPrintParameter] == "1";
					SectionBuilder.RatingControlArguments ratingArgs = new SectionBuilder.RatingControlArguments(printFormat, this.useEnableRatingControl, this.enableRatingControl, this.useEnableRatingToolbarOnly, this.EnableRatingToolbarOnly, this.Page is ContentPage);
					control = SectionBuilder.CreateControl(SectionType.RatingControl, ratingArgs);
					break;
				case "footermenu":
					SectionBuilder.MenuArguments footerMenuArgs = new SectionBuilder.MenuArguments(this.footerMenuDocumentContent);
					control = SectionBuilder.CreateControl(SectionType.FooterMenu, footerMenuArgs);
					break;
				case "bottomfootermenu":
					SectionBuilder.MenuArguments bottomfooterMenuArgs = new SectionBuilder.MenuArguments(this.bottomfooterMenuDocumentContent);
					control = SectionBuilder.CreateControl(SectionType.BottomFooterMenu, bottomfooterMenuArgs);
					break;
				default:
					// Any section name put after the content section in the layout template needs
					// a case here, or building the footer throws.
					throw new Exception("unrecognized section name in page footer layout template : \"" + sectionName + "\"");
			}

			Controls.Add(control);
		}

		/// <summary>
		/// Its literals carry unbalanced tags, from a leading &lt;/td&gt; to a closing
		/// &lt;/body&gt;, so its output only forms valid HTML inside the markup rendered around
		/// this control.
		/// </summary>
		protected void _CreateChildControls() {
			base.CreateChildControls();

			bool printFormat = Request[GlobalConfiguration.ContentManagementPrintParameter] == "1";

			Literal lit;

			StringBuilder html = new StringBuilder();
			html.Append("</td> ");
			lit = new Literal();
			lit.Text = html.ToString();
			Controls.Add(lit);

			// The side column, with optional quick search, the navigation menu and the ad panel,
			// is emitted only for a right-hand menu outside print format.
			if (!printFormat && GlobalConfiguration.SiteConfiguration.MenuLocation == "right") {
				lit = new Literal();
				lit.Text = "<td valign=\"top\" class=\"toc\" rowspan=\"2\">";
				Controls.Add(lit);

				// add menu
				if (GlobalConfiguration.SiteConfiguration.QuickSearch) Controls.Add(SectionBuilder.CreateControl(SectionType.QuickSearch, null));
				SectionBuilder.MenuArguments menuArgs = new SectionBuilder.MenuArguments(this.navMenuDocumentContent);
				Controls.Add(SectionBuilder.CreateControl(SectionType.NavigationMenu, menuArgs));

				//add advertisment
				Controls.Add(SectionBuilder.CreateControl(SectionType.AdPanel, null));

				lit = new Literal();
				lit.Text = "</td>";
				Controls.Add(lit);
			}

			html = new StringBuilder();
			html.Append("</tr>");
			html.Append("<tr>");
			html.Append("<td valign=\"bottom\">");
			html.Append("<table cellspacing=\"0\" cellpadding=\"0\" width=\"100%\">");
			html.Append("<tr>");
			html.Append("<td>");
			lit = new Literal();
			lit.Text = html.ToString();
			Controls.Add(lit);

			//gestionevalutazione
			SectionBuilder.RatingControlArguments ratingArgs = new SectionBuilder.RatingControlArguments(printFormat, this.useEnableRatingControl, this.enableRatingControl, this.useEnableRatingToolbarOnly, this.EnableRatingToolbarOnly, this.Page is ContentPage);
			Controls.Add(SectionBuilder.CreateControl(SectionType.RatingControl, ratingArgs));

			html = new StringBuilder();
			html.Append("</td>");
			html.Append("</tr>");
			html.Append("</table>");
			html.Append("</td>");
			html.Append("</tr>");
			html.Append("</table> ");
			html.Append("</td> ");
			html.Append("</tr> ");
			html.Append("</table>");
			// The footer table takes its background image from the theme's SiteFooterBackground
			// part.
			html.AppendFormat("<table class=\"footer\" style=\"background-image:url({0})\" >",
				GlobalConfiguration.SiteConfiguration.GetThemePartPath(ThemePartType.SiteFooterBackground));
			html.Append("<tr>");
			html.Append("<td>");
			html.Append("<br />");
			html.Append("<span >");
			lit = new Literal();
			lit.Text = html.ToString();
			Controls.Add(lit);

			//footer menu
			SectionBuilder.MenuArguments footerMenuArgs = new SectionBuilder.MenuArguments(this.footerMenuDocumentContent);
			Controls.Add(SectionBuilder.CreateControl(SectionType.FooterMenu, footerMenuArgs));
			
			html = new StringBuilder();
			html.Append("</span>");
			html.Append("<br />");
			html.Append("<br />");
			html.Append("<span >");
			lit = new Literal();
			lit.Text = html.ToString();
			Controls.Add(lit);

			//bottom footer menu
			SectionBuilder.MenuArguments bottomfooterMenuArgs = new SectionBuilder.MenuArguments(this.bottomfooterMenuDocumentContent);
			Controls.Add(SectionBuilder.CreateControl(SectionType.BottomFooterMenu, bottomfooterMenuArgs));
			
			html = new StringBuilder();
			html.Append("<br/>");
			html.Append("</td>");
			html.Append("</tr>");
			html.Append("</table>");
			html.Append("</body>");
			lit = new Literal();
			lit.Text = html.ToString();
			Controls.Add(lit);

		}
	}
}
