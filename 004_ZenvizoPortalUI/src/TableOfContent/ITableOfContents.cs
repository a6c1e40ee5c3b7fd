/*
 * Declares a table of contents held as an XmlDocument that maps each Guid to a URI, content and
 * name, and content back to a Guid.
 */
using System.Collections.Specialized;
using System.Xml;

namespace Zenvizo.Portal.UI.TableOfContent {
	/// <summary>
	/// Interface for PCM document class
	/// </summary>
	public interface ITableOfContents {
		XmlDocument Document { get; }
		string GetUri(System.Guid guid);
		string GetContent(System.Guid guid);
		string GetName(System.Guid guid);
		System.Guid GetGuid(string content);
		void SetParameters(StringDictionary parameters);
	}
}
