/*
 * Turns a section type and an untyped argument object into a web control. Menu sections are mapped
 * by name onto MenuType and built by MenuFactory from the arguments' document content. The rating
 * control is suppressed or rendered with its request and configuration parameters. Every other
 * section type renders a template named after it. Callers must pass the argument class that
 * matches the section type.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml.XPath;
using Zenvizo.Portal.UI.Configuration;
using Zenvizo.Portal.UI.Framework;

namespace Zenvizo.Portal.UI.Controls {
	/// <summary>
	/// Creates the control of a layout section: menus through MenuFactory, the other sections from
	/// their own master.*.xslt template.
	/// </summary>
	public class SectionBuilder {
		public class MenuArguments {
			private string documentContent;

			/// <summary>
			/// An empty document content means the global table of contents.
			/// </summary>
			public MenuArguments(string documentContent) {
				this.documentContent = documentContent;
			}

			public string DocumentContent {
				get { return documentContent; }
			}
		}

		/// <summary>
		/// Each use flag tells whether the value beside it was set; an unset rating control is shown
		/// on content pages only, and in full, not as a toolbar only.
		/// </summary>
		public class RatingControlArguments {
			public readonly bool PrintFormat;
			public readonly bool Enabled;
			public readonly bool ToolbarOnly;

			public RatingControlArguments(bool printFormat, bool useEnableRatingControl, bool enableRatingControl, bool useEnableRatingToolbarOnly, bool enableRatingToolbarOnly, bool isContentPage) {
				PrintFormat = printFormat;
				// An unset flag falls back to the page type: useEnableRatingControl false on a
				// content page gives Enabled true, and on any other page gives false.
				Enabled = useEnableRatingControl ? enableRatingControl : isContentPage;
				// Only an explicitly set true gives a toolbar-only control.
				ToolbarOnly = useEnableRatingToolbarOnly && enableRatingToolbarOnly;
			}
		}

		public static Control CreateControl(SectionType sectionType, object arguments) {
			switch (sectionType) {
				case SectionType.TopMenu:
				case SectionType.ToolbarMenu:
				case SectionType.NavigationMenu:
				case SectionType.FooterMenu:
				case SectionType.BottomFooterMenu:
					// The conversion goes by member name, so SectionType.FooterMenu becomes
					// MenuType.FooterMenu; a name missing from MenuType makes Enum.Parse throw.
					MenuFactory factory = new MenuFactory((MenuType)Enum.Parse(typeof(MenuType), sectionType.ToString()));
					// The cast requires a MenuArguments instance; any other object throws here.
					factory.TableOfContentOuterXml = ((MenuArguments)arguments).DocumentContent;
					return factory.CreateMenu();
				case SectionType.RatingControl:
					RatingControlArguments rating = (RatingControlArguments)arguments;
					// An empty PlaceHolder still lets the caller add a control unconditionally.
					if (rating.PrintFormat || !rating.Enabled)
						return new PlaceHolder();
					List<XslTransformReader.TransformParameter> parameters = new List<XslTransformReader.TransformParameter>();
					parameters.Add(new XslTransformReader.TransformParameter("uri", GlobalConfiguration.RatingControlUri));
					parameters.Add(new XslTransformReader.TransformParameter("pageParam", GlobalConfiguration.RatingControlPageParam));
					parameters.Add(new XslTransformReader.TransformParameter("titleParam", GlobalConfiguration.RatingControlTitleParam));
					parameters.Add(new XslTransformReader.TransformParameter("toolbarOnlyParam", GlobalConfiguration.RatingControlToolbarOnlyParam));
					parameters.Add(new XslTransformReader.TransformParameter("showFeedbackParam", GlobalConfiguration.RatingControlShowFeedbackParam));
					// The current request's path and query go URL-encoded, so they can be embedded
					// in a link.
					parameters.Add(new XslTransformReader.TransformParameter("page", HttpUtility.UrlEncode(HttpContext.Current.Request.Url.PathAndQuery)));
					// ToLower turns "True" into "true" for the template.
					parameters.Add(new XslTransformReader.TransformParameter("toolbarOnly", rating.ToolbarOnly.ToString().ToLower()));
					return Render("master.ratingcontrol.xslt", parameters);
				default:
					// For example, AdPanel renders "master.adpanel.xslt" with no parameters.
					return Render("master." + sectionType.ToString().ToLower() + ".xslt", null);
			}
		}

		private static Control Render(string templateName, List<XslTransformReader.TransformParameter> parameters) {
			XmlDocument xd = new XmlDocument();
			// The transform needs an input document; this one carries no data.
			xd.LoadXml("<dumy/>");
			string result = string.Empty;
			XslTransformReader.TransformDocument(xd, GlobalConfiguration.GetTemplatePath(templateName), out result, parameters, true);
			Literal l = new Literal();
			l.Text = result;
			return l;
		}
	}

	public enum SectionType {
		NoScript,
		PrintInfos,
		TopMenu,
		ToolbarMenu,
		QuickSearch,
		NavigationMenu,
		AdPanel,
		RatingControl,
		FooterMenu,
		BottomFooterMenu
	}

	public enum MenuType {
		TopMenu,
		ToolbarMenu,
		NavigationMenu,
		FooterMenu,
		BottomFooterMenu
	}
}
