/*
 * Renders the page layout that precedes the content: the default layout template's output is read
 * node by node and turned into controls, with each section element replaced by a built section
 * control. Reading stops at the section named content, and a layout without one throws. The three
 * menu properties feed the menu sections, so they must be set before child controls are created.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using Zenvizo.Portal.UI.Configuration;
using Zenvizo.Portal.UI.Controls;
using Zenvizo.Portal.UI.Framework;
namespace Zenvizo.Portal.UI.Controls
{
	public class Body : UserControl
	{
		string navMenuDocumentContent = string.Empty;
		public string NavigationMenuDocumentContent
		{
			get
			{
				return this.navMenuDocumentContent;
			}
			set
			{
				this.navMenuDocumentContent = value;
			}
		}
		string topMenuDocumentContent = string.Empty;
		public string TopMenuDocumentContent
		{
			get
			{
				return this.topMenuDocumentContent;
			}
			set
			{
				this.topMenuDocumentContent = value;
			}
		}
		string toolbarMenuDocumentContent = string.Empty;
		public string ToolbarMenuDocumentContent
		{
			get
			{
				return this.toolbarMenuDocumentContent;
			}
			set
			{
				this.toolbarMenuDocumentContent = value;
			}
		}
		protected override void CreateChildControls()
		{
			base.CreateChildControls();
			string result = "";
			PageLayoutHelper.PreparePageLayout(PageLayoutHelper.CreatePageLayoutConfiguration(), "default", out result);
			bool end = false;
			// Fragment mode lets the transformed output have several top-level elements.
			XmlTextReader tr = new XmlTextReader(result, XmlNodeType.Element, null);
			while (tr.Read() && !end)
			{
				switch (tr.NodeType)
				{
					case XmlNodeType.Element:
						if (tr.Name == "section")
						{
							string sectionName = tr.GetAttribute("sname", "");
							if (sectionName == "content")
							{
								end = true;
								// This break only leaves the switch; the end flag then stops the
								// while loop, so nothing after the content marker is added here.
								break;
							}
							else
								LoadSection(sectionName);
						}
						else
							PageLayoutHelper.AddElement(tr, this);
						break;
					case XmlNodeType.EndElement:
						PageLayoutHelper.AddEndElement(tr, this);
						break;
					case XmlNodeType.Text:
						PageLayoutHelper.AddTextElement(tr, this);
						break;
					case XmlNodeType.Attribute:
						break;
				}

			}
			if (!end)
				throw new Exception("content not found in layout template");
		}
		private void LoadSection(string sectionName)
		{
			// Names are trimmed and lower-cased before matching, so ' TopMenu' selects the topmenu
			// section.
			sectionName = sectionName.Trim().ToLower();
			Control ctrl = null;
			switch (sectionName)
			{
				case "noscript":
					ctrl = SectionBuilder.CreateControl(SectionType.NoScript, null);
					break;
				case "printinfos":
					ctrl = SectionBuilder.CreateControl(SectionType.PrintInfos, null);
					break;
				case "topmenu":
					// Menu sections get the stored document strings, which stay empty unless the
					// properties were set.
					SectionBuilder.MenuArguments menuTop = new SectionBuilder.MenuArguments(this.topMenuDocumentContent);
					ctrl = SectionBuilder.CreateControl(SectionType.TopMenu, menuTop);
					break;
				case "toolbarmenu":
					SectionBuilder.MenuArguments menuTool = new SectionBuilder.MenuArguments(this.toolbarMenuDocumentContent);
					ctrl = SectionBuilder.CreateControl(SectionType.ToolbarMenu, menuTool);
					break;
				case "quicksearch":
					ctrl = SectionBuilder.CreateControl(SectionType.QuickSearch, null);
					break;
				case "navmenu":
					SectionBuilder.MenuArguments menuNav = new SectionBuilder.MenuArguments(this.navMenuDocumentContent);
					ctrl = SectionBuilder.CreateControl(SectionType.NavigationMenu, menuNav);
					break;
				case "adpanel":
					ctrl = SectionBuilder.CreateControl(SectionType.AdPanel, null);
					break;
				default:
					// Any unknown section name aborts building the body.
					throw new Exception("unrecognized section name in page body layout template : \"" + sectionName + "\"");
			}
			this.Controls.Add(ctrl);
		}
	}
}
