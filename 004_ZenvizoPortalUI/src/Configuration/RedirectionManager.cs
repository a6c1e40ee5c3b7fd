/*
 * Finds a redirect target for a request URI in an optional XML file under the application path.
 * The constructor loads the file only when it exists. GetNewUri scans the /configuration/redirect
 * elements in document order and prefixes root-relative uri and to attributes with the site base
 * URI. It returns the target of the first source that prefixes the given URI, or an empty string.
 */
using System;
using System.Web;
using System.Configuration;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace Zenvizo.Portal.UI.Configuration {
	/// <summary>
	/// Manages url redirection information
	/// </summary>
	public class RedirectionManager {
		private Zenvizo.Xml.XmlDocumentReader reader = null;
		public RedirectionManager(string path) {
			string pathRedirectConfig = HttpContext.Current.Request.MapPath(GlobalConfiguration.ApplicationPath + "/" + path);
			if (File.Exists(pathRedirectConfig))
				reader = new Zenvizo.Xml.XmlDocumentReader(pathRedirectConfig, "RedirectConfigFileXml");
		}
		public string GetNewUri(string oldUri) {
			if (reader != null) {
				XmlDocument doc = reader.Document;
				XPathNavigator nav = doc.CreateNavigator();
				XPathNodeIterator redirects = nav.Select("/configuration/redirect");
				while (redirects.MoveNext()) {
					string from = redirects.Current.GetAttribute("uri", "");
					if (!String.IsNullOrEmpty(from) && from.StartsWith("/")) {
						from = GlobalConfiguration.SiteBaseUri + from;
					}

					string to = redirects.Current.GetAttribute("to", "");
					if (!String.IsNullOrEmpty(to) && to.StartsWith("/")) {
						to = GlobalConfiguration.SiteBaseUri + to;
					}

					// The first prefix match wins, so an entry with no uri attribute, which gives
					// an empty source, matches every URI.
					if (oldUri.StartsWith(from)) {
						return to;
					}

				}
			}
			return String.Empty;
		}
	}

}
