/*
 * These tests check the document service from ServiceFactory against files on disk, and the
 * built-in generic template. Save parses the XML before it writes, reindents it and overwrites the
 * whole file. A malformed document makes Save throw and leaves the old file as it was.
 */
using System;
using System.IO;
using System.Xml;
using Xunit;
using Zenvizo.ContentManagement.CMSManager.Framework;
using Zenvizo.ContentManagement.CMSManager.Services;
using Zenvizo.ContentManagement.CMSManager.Templates;

namespace Zenvizo.Tests
{
    public class ContentManagerTests
    {
        [Fact]
        public void SaveReindentsWithCrLfAndOverwrites()
        {
            string path = Path.Combine(TestDomain.NewFolder(), "page.xml");
            // 500 characters is longer than the saved document, so leftover "x" characters would
            // show if the file were not truncated.
            File.WriteAllText(path, new string('x', 500));
            DocumentProxy documents = ServiceFactory.CreateDocumentService();

            documents.Save(path, "<content>\n<head/><body><para>Hi</para></body></content>");

            // Indents are two spaces, lines end in CRLF, the input's lone "\n" is gone, and empty
            // elements come out as "<head />".
            Assert.Equal("<content>\r\n  <head />\r\n  <body>\r\n    <para>Hi</para>\r\n  </body>\r\n</content>", documents.Get(path));
        }

        [Fact]
        public void MalformedXmlThrowsBeforeWriting()
        {
            string path = Path.Combine(TestDomain.NewFolder(), "page.xml");
            File.WriteAllText(path, "<kept/>");
            DocumentProxy documents = ServiceFactory.CreateDocumentService();

            Assert.Throws<XmlException>(() => documents.Save(path, "<content><para></content>"));
            // The file still holds its old content, so the parse failed before anything was
            // written.
            Assert.Equal("<kept/>", File.ReadAllText(path));
            Assert.Throws<InvalidOperationException>(() => documents.GetVersion(path, 1));
        }

        [Fact]
        public void GenericTemplateHoldsItsImageAndBody()
        {
            Template template = Template.GenericTemplate;
            Assert.Equal("GenericContent", template.Type);
            Assert.True(template.Image.Width > 0);
            XmlDocument body = new XmlDocument();
            body.LoadXml(template.Xml);
            Assert.Equal("Content here", body.SelectSingleNode("/fullModule/section/para").InnerText);
        }
    }
}
