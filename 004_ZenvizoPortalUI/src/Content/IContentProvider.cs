using System.Collections.Specialized;
using System.Xml;

namespace Zenvizo.Portal.UI.Content {
	/// <summary>
	/// Provider for content data using XmlReader interface
	/// </summary>
	public interface IContentProvider {
		/// <summary>
		/// Each item is looked up by a string key: text content comes back as an XmlReader and
		/// media as raw bytes.
		/// </summary>
		XmlReader Content(string key);
		byte[] Media(string key);
		void SetParameters(StringDictionary parameters);

	}
}
