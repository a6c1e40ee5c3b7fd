using System;
using System.IO;

namespace Zenvizo.ContentManagement.CMSManager.Services {
    public class DocumentProxy {
        public string Get(string channel) {
            using (StreamReader reader = new StreamReader(channel)) {
                return reader.ReadToEnd();
            }
        }

        public void Save(string channel, string xml) {
            // Line endings are first folded to "\n" and then all widened to "\r\n", so mixed
            // input never yields "\r\r\n". Formatting comes before the file is opened, as opening
            // it empties it.
            string output = Framework.XmlUtils.FormatXml(xml).Replace("\r\n", "\n").Replace("\n", "\r\n");
            // The second argument false overwrites the file rather than appending.
            using (StreamWriter writer = new StreamWriter(channel, false)) {
                writer.Write(output);
            }
        }

        /// <summary>
        /// Always throws; this proxy keeps no earlier versions.
        /// </summary>
        public string GetVersion(string channel, int version) {
            throw new InvalidOperationException("Invalid operation for this version.");
        }
    }
}
