using System;
using System.Collections.Specialized;
using System.Web;
using System.Xml;
using Zenvizo.Portal.UI.Configuration;
using Zenvizo.Xml;

namespace Zenvizo.Portal.UI.TableOfContent
{
    /// <summary>
    /// A table of contents kept in an XML file of the form that MenuBuilder writes
    /// (toc / pageGroup / section / page with guid, name, content, uri and external-uri); the file
    /// is the "file" parameter, a path under the application.
    /// </summary>
    public class XmlTableOfContents : ITableOfContents
    {
        private XmlDocumentReader reader;

        public void SetParameters(StringDictionary parameters)
        {
            string path = HttpContext.Current.Request.MapPath(GlobalConfiguration.ApplicationPath + "/" + parameters["file"]);
            reader = new XmlDocumentReader(path, "TableOfContentsXml");
        }

        public XmlDocument Document
        {
            get { return reader.Document; }
        }

        public string GetUri(Guid guid)
        {
            return GetPageAttribute(guid, "uri");
        }

        /// <summary>
        /// The page's content key; empty for an unknown page.
        /// </summary>
        public string GetContent(Guid guid)
        {
            return GetPageAttribute(guid, "content");
        }

        public string GetName(Guid guid)
        {
            return GetPageAttribute(guid, "name");
        }

        public Guid GetGuid(string content)
        {
            foreach (XmlElement page in Document.SelectNodes("/toc/pageGroup/section/page"))
            {
                if (page.GetAttribute("content") == content)
                    return new Guid(page.GetAttribute("guid"));
            }
            return Guid.Empty;
        }

        private string GetPageAttribute(Guid guid, string name)
        {
            foreach (XmlElement page in Document.SelectNodes("/toc/pageGroup/section/page"))
            {
                if (page.GetAttribute("guid").Equals(guid.ToString(), StringComparison.OrdinalIgnoreCase))
                    return page.GetAttribute(name);
            }
            return string.Empty;
        }
    }
}
