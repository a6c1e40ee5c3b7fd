/*
 * Parses XML text and either rewrites it indented, rewrites it on one line without indentation, or
 * reads the string value of the first node an XPath expression matches. Each method builds its own
 * XmlDocument, so calls share no state. Malformed input makes LoadXml throw before any output is
 * written.
 */
using System.Xml;
using System.Text;
using System.IO;
using System.Xml.XPath;
namespace Zenvizo.ContentManagement.CMSManager.Framework {
    class XmlUtils {
        public static string FormatXml(string xml) {
            XmlDocument document = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the input are not fetched
            // while loading.
            document.XmlResolver = null;
            document.LoadXml(xml);
            StringBuilder builder = new StringBuilder();
            StringWriter writer = new StringWriter(builder);
            XmlTextWriter textWriter = null;
            try {
                textWriter = new XmlTextWriter(writer);
                textWriter.Formatting = Formatting.Indented;
                document.WriteTo(textWriter);
            } finally {
                // Closing flushes buffered output into the StringBuilder, which is only read after
                // this block.
                if (textWriter != null) textWriter.Close();
            }
            return builder.ToString();
        }

        public static string UnindentXml(string xml) {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(xml);
            StringBuilder builder = new StringBuilder();
            StringWriter writer = new StringWriter(builder);
            XmlTextWriter textWriter = null;
            try {
                textWriter = new XmlTextWriter(writer);
                textWriter.Formatting = Formatting.None;
                document.WriteTo(textWriter);
            } finally {
                if (textWriter != null) textWriter.Close();
            }
            return builder.ToString();
        }

        /// <summary>
        /// For an element, Value is the concatenated text of it and its descendants.
        /// </summary>
        public static string GetValue(string xml, string xpath) {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(xml);
            XPathNavigator navigator = document.CreateNavigator();
            XPathNodeIterator iterator = navigator.Select(xpath);
            // Only the first match is used; no match returns an empty string rather than null.
            if (iterator.MoveNext()) return iterator.Current.Value;
            else return string.Empty;
        }
    }
}
