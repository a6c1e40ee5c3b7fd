/*
 * Names the theme parts whose paths the site configuration resolves, such as the footer
 * background.
 */
namespace Zenvizo.Portal.UI.Configuration {
	public enum ThemePartType {
		ThemeFolder,
		GlobalTag,
		GlobalEnlightments,
		GlobalBackground,
		SiteBannerLogo,
		SiteBannerBackground,
		SiteFooterBackground,
		SubBannerLogo,
		SubBannerBackground,
		BodyTopBackground,
		CssStyleSheet,
	}
}
