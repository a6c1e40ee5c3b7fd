using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml.XPath;
using Zenvizo.Portal.UI.Configuration;
using Zenvizo.Portal.UI.Globalization;

namespace Zenvizo.Portal.UI.Controls {
	/// <summary>
	/// Footer.LoadSection maps the names of footer template sections to QuickSearch through
	/// BottomFooterMenu.
	/// </summary>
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

	/// <summary>
	/// Lists the menu kinds that also appear as menu values in SectionType.
	/// </summary>
	public enum MenuType {
		TopMenu,
		ToolbarMenu,
		NavigationMenu,
		FooterMenu,
		BottomFooterMenu
	}
}
