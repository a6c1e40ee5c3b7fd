/*
 * Models a menu as sections of pages and renders each one as an XML fragment. A MenuSection is a
 * list of MenuPage objects, and its OuterXml wraps the OuterXml of every page, in list order,
 * inside a section element. Each page gets a lowercase GUID string when it is created, and that
 * value cannot be changed afterwards. The AddPage overloads return the section itself, so calls
 * can be chained.
 */
namespace Zenvizo.Portal.UI.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Security;
    using System.Text;

    public class MenuPage
    {
        // Methods

        public MenuPage()
        {
            guid = System.Guid.NewGuid().ToString().ToLower();
            name = "new page";
            // These empty defaults make OuterXml leave out content, uri and external-uri until a
            // caller sets them.
            content = "";
            uri = "";
            externalUri = "";
        }

        // Properties

        public string Guid
        {
            // There is no setter, so the guid stays fixed for the whole life of the page.
            get { return guid; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Content
        {
            get { return content; }
            set { content = value; }
        }

        public string Uri
        {
            get { return uri; }
            set { uri = value; }
        }

        public string ExternalUri
        {
            get { return externalUri; }
            set { externalUri = value; }
        }

        public string OuterXml
        {
            get
            {
                // Guid and name are always written, even when empty, and escaped so that, for
                // example, "a & b" becomes "a &amp; b".
                StringBuilder s = new StringBuilder();

                // page element
                s.AppendFormat(
                    "<page guid=\"{0}\" name=\"{1}\""
                    , SecurityElement.Escape(guid)
                    , SecurityElement.Escape(name)
                    );

                // Attributes are written escaped, in the order content, uri, external-uri. A null
                // value does not equal "", so it is written as an empty attribute.
                if (content != "") s.AppendFormat(" content=\"{0}\"", SecurityElement.Escape(content));
                if (uri != "") s.AppendFormat(" uri=\"{0}\"", SecurityElement.Escape(uri));
                if (externalUri != "") s.AppendFormat(" external-uri=\"{0}\"", SecurityElement.Escape(externalUri));

                s.Append("/>");

                return s.ToString();
            }
        }


        // Data

        private string guid;                // identifies a page uniquely
        private string name;                // name of the page
        private string content;
        private string uri;
        private string externalUri;
    }

    public class MenuSection : List<MenuPage>
    {
        /// <summary>
        /// With this empty name, OuterXml writes a bare section tag with no name attribute.
        /// </summary>
        public MenuSection()
        {
            this.name = "";
        }

        public MenuSection(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public MenuSection AddPage(MenuPage page)
        {
            this.Add(page);

            return this;
        }

        /// <summary>
        /// Builds an internal page, and ExternalUri keeps its empty default, so no external-uri
        /// attribute is written.
        /// </summary>
        public MenuSection AddPage(string name, string content, string uri)
        {
            MenuPage page = new MenuPage();
            page.Name = name;
            page.Content = content;
            page.Uri = uri;

            this.Add(page);
            
            return this;
        }

        /// <summary>
        /// Builds a link-only page, and content and uri stay empty, so they are left out of the
        /// XML.
        /// </summary>
        public MenuSection AddPage(string name, string externalUri)
        {
            MenuPage page = new MenuPage();
            page.Name = name;
            page.ExternalUri = externalUri;

            this.Add(page);

            return this;
        }

        public string OuterXml
        {
            get
            {
                StringBuilder s = new StringBuilder();

                s.Append("<section");

                // A null name is not equal to "", so it produces an empty name attribute rather
                // than none.
                if (name != "") s.AppendFormat(" name=\"{0}\"", SecurityElement.Escape(name));

                s.Append(">");

                // Pages are emitted back to back in insertion order, with no separators between
                // them.
                foreach (MenuPage page in this)
                {
                    s.Append(page.OuterXml);
                }

                s.Append("</section>");
                
                return s.ToString();
            }
        }

        private string name;
    }
}
