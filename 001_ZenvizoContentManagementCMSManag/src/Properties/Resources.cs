using System.Drawing;
using System.IO;

namespace Zenvizo.ContentManagement.CMSManager.Properties {
    /// <summary>
    /// The assembly's resources: images embedded beside this file. GenericContent.png is a blank
    /// placeholder, as the template's original art is missing.
    /// </summary>
    internal class Resources {
        internal static Image GenericContent {
            get {
                // The stream is copied and left open, as an Image needs its stream for its lifetime.
                MemoryStream image = new MemoryStream();
                using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("Zenvizo.ContentManagement.CMSManager.Properties.GenericContent.png")) {
                    stream.CopyTo(image);
                }
                return Image.FromStream(image);
            }
        }
    }
}
