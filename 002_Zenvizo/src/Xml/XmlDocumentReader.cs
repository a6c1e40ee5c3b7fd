using System;
using System.Xml;
using System.IO;
using System.Web;
using System.Web.Caching;
using System.Xml.XPath;

namespace Zenvizo.Xml
{
    /// <summary>
    /// Reads an Xml document and provides it thru the Document property.
    /// </summary>
    /// <remarks>
    /// The <see cref="XmlDocumentReader">XmlDocumentReader</see> class
    /// is used to wrap an XmlDocument in ASP.NET cache so that it can be read
    /// only once and then be access at each request.
    /// </remarks>
    public class XmlDocumentReader
    {
        private string path = "";
        private string cacheKey = "";

        public delegate void UpdatedDelegate(object sender, EventArgs args);
        public event UpdatedDelegate DocumentUpdated;

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlDocumentReader">XmlDocumentReader</see> class
        /// </summary>
        /// <param name="path">Path to the Xml document the reader reads.</param>
        /// <param name="cacheKey">Key in ASP.NET cache to identify the XmlDocument. This should be different from any other cache keys to avoid conflicts.</param>
        public XmlDocumentReader(string path, string cacheKey)
        {
            this.path = path;
            this.cacheKey = cacheKey;
            DocumentUpdated = null;
        }

        /// <summary>
        /// Gets the XML document that is read and cached.
        /// </summary>
        /// <value>An XmlDocument object.</value>
        public XmlDocument Document
        {
            get
            {
                // The cache is looked up once, into a local, as other requests share this reader;
                // a miss loads the file again.
                XmlDocument xd = HttpContext.Current.Cache[cacheKey] as XmlDocument;
                if (xd == null)
                {
                    xd = new XmlDocument();
                    // Null resolver stops external DTDs and entities from being fetched while
                    // loading.
                    xd.XmlResolver = null;
                    xd.Load(path);

                    // Fires on every load, including the first, before the document is put into
                    // the cache.
                    if (DocumentUpdated != null) DocumentUpdated(this, new EventArgs());                    
                    double cacheMinutes = 10; //Default is 10 minutes
                    // Entry leaves the cache after ten minutes absolute or when the file changes,
                    // whichever comes first; sliding expiration is off.
                    HttpContext.Current.Cache.Insert(cacheKey, xd, new CacheDependency(path), DateTime.Now.AddMinutes(cacheMinutes), System.TimeSpan.Zero);                    
                }

                return xd;
            }
        }

        /// <summary>
        /// Check if the node exist.
        /// </summary>
        /// <param name="elementPath">The XPath of the element for which we want the value.</param>
        /// <returns>True if the element is found, otherwise, false.</returns>
        public bool NodeExist(string elementPath)
        {
            // Each query goes through Document, so it may reload the file if the cache entry was
            // dropped.
            XPathNavigator docNav = Document.CreateNavigator();
            XPathNodeIterator node = docNav.Select(elementPath);

            return node.MoveNext();
        }

        /// <summary>
        /// Gets the value of the element at the path specified.
        /// </summary>
        /// <param name="elementPath">The XPath of the element for which we want the value.</param>
        /// <returns>The element element value if found; otherwise, symply returns an empty string.</returns>
        public string GetValue(string elementPath)
        {
            string output =  "";            
            XPathNavigator docNav = Document.CreateNavigator();
            XPathNodeIterator node = docNav.Select(elementPath);

            // Only the first matching node is used; no match yields an empty string.
            if (node.MoveNext()) output = node.Current.Value;

            return output;
        }


        /// <summary>
        /// Gets the value of the Boolean element at the path specified.
        /// </summary>
        /// <param name="elementPath">The XPath of the element for which we want the value.</param>
        /// <returns>
        /// True if the element value is found and can be parsed as a boolean; otherwise,
        /// symply returns False.
        /// </returns>
        public bool GetBooleanValue(string elementPath)
        {
            string value = GetValue(elementPath);
            bool output = false;

            // TryParse leaves output false on failure, so "false", missing and unparsable all read
            // as false.
            bool.TryParse(value, out output);

            return output;
        }

        /// <summary>
        /// Gets the value of the Int element at the path specified.
        /// </summary>
        /// <param name="elementPath">The XPath of the element for which we want the value.</param>
        /// <returns>
        /// An int value if the element value is found and can be successfully parsed ; otherwise,
        /// symply returns 0.
        /// </returns>
        public int GetIntValue(string elementPath)
        {
            string value = GetValue(elementPath);
            int output = 0;

            // A missing or non-numeric value reads as 0, the same as a stored 0.
            int.TryParse(value, out output);

            return output;
        }
    }
}
