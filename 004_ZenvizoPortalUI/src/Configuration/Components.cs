using System.Xml;

namespace Zenvizo.Portal.UI.Configuration
{
    /// <summary>
    /// The user controls that content may hold, by name, from the components element of
    /// framework.config.
    /// </summary>
    public class Components
    {
        private Zenvizo.Xml.XmlDocumentReader reader;

        public Components(string path)
        {
            reader = new Zenvizo.Xml.XmlDocumentReader(path, "ComponentsConfigFileXml");
        }

        /// <summary>
        /// Null for a name that the list does not hold.
        /// </summary>
        public Component this[string name]
        {
            get
            {
                foreach (XmlElement component in reader.Document.SelectNodes("/configuration/components/component"))
                {
                    if (component.GetAttribute("name") == name)
                        return new Component(component.GetAttribute("source"));
                }
                return null;
            }
        }
    }

    public class Component
    {
        private string source;

        public Component(string source)
        {
            this.source = source;
        }

        /// <summary>
        /// The user control's path under the application.
        /// </summary>
        public string Source
        {
            get { return source; }
        }
    }
}
