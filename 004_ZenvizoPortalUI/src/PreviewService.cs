/*
 * Render parses the posted XML and then runs a private Page through Server.Execute, so the normal
 * page lifecycle calls OnInit. There, ContentPageBuilder builds the page from that document in
 * preview mode, and Render returns the HTML that was captured in the StringWriter.
 */
using System.IO;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Xml;
using Zenvizo.Portal.UI.Configuration;

namespace Zenvizo.Portal.UI
{
    /// <summary>
    /// The preview service (library/asmx/Preview.asmx): renders a content document as its page
    /// would show, with each component as its ComponentPreview.
    /// </summary>
    public class PreviewService : WebService
    {
        [WebMethod]
        public string Render(string content)
        {
            XmlDocument document = new XmlDocument();
            // Malformed content throws XmlException here, which fails the web call before any page
            // runs.
            document.LoadXml(content);
            StringWriter output = new StringWriter();
            // preserveForm is false, so the executed page sees neither the query string nor the
            // form of this service request.
            HttpContext.Current.Server.Execute(new PreviewPage(document), output, false);
            return output.ToString();
        }

        private class PreviewPage : Page
        {
            private XmlDocument document;

            public PreviewPage(XmlDocument document)
            {
                this.document = document;
            }

            protected override void OnInit(System.EventArgs e)
            {
                base.OnInit(e);
                ContentPageBuilder builder = new ContentPageBuilder(this, document, GlobalConfiguration.ApplicationPath + "/" + GlobalConfiguration.PagePreviewServicePath);
                // This must be set before LoadContent for components to appear as previews instead
                // of being loaded.
                builder.PreviewMode = true;
                builder.LoadContent();
            }
        }
    }
}
