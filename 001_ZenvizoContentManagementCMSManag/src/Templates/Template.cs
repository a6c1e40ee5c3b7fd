/*
 * Bundles a content template's name, type key, description, preview image and starting XML, all
 * fixed by the constructor and exposed read-only. A static default instance provides the generic
 * content template, with its image taken from project resources.
 */
using System;
using System.Drawing;
using Zenvizo.ContentManagement.CMSManager.Properties;

namespace Zenvizo.ContentManagement.CMSManager.Templates {
    public class Template {
        private string name;
        private string type;
        private string description;
        private Image image;
        private string xml;

        public Template(string name, string type, string description, Image image, string xml) {
            this.name = name;
            this.type = type;
            this.description = description;
            this.image = image;
            this.xml = xml;
        }

        public string Name {
            get { return this.name; }
        }

        public string Type {
            get { return this.type; }
        }

        public string Description {
            get { return this.description; }
        }

        public Image Image {
            get { return this.image; }
        }

        public string Xml {
            get { return this.xml; }
        }

        /// <summary>
        /// Built once when the class is first used, so every caller shares this instance and its
        /// Image; its XML is already tab-indented with CRLF line endings.
        /// </summary>
        public static Template GenericTemplate = new Template(
            "Generic Content", 
            "GenericContent", 
            "Default content",
            Resources.GenericContent,
            "<fullModule>\r\n\t<section>\r\n\t\t<para>Content here</para>\r\n\t</section>\r\n</fullModule>\r\n");
    }
}
