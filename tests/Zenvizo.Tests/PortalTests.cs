/*
 * Runs the portal's pages against the one PortalHost that xUnit builds for this class and disposes
 * after its tests, checking the returned HTML by searching for exact fragments. Most tests call
 * the content page with one of two page identifiers, the preview web service or the media page.
 * One test rewrites the site's settings file and then restores it. The menu and layout tests call
 * the UI classes directly, the layout test in a separate application domain.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using Zenvizo.Portal.UI.Controls;

namespace Zenvizo.Tests
{
    public class PortalTests : IClassFixture<PortalHost>
    {
        private const string Welcome = "library/aspx/Content.aspx?content=3f2504e0-4f89-41d3-9a0c-0305e82c3301";
        private const string News = "library/aspx/Content.aspx?content=7c9e6679-7425-40de-944b-e07fc1f90ae7";
        private readonly PortalHost host;

        public PortalTests(PortalHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// An ordinal search that fails the test with the missing fragment in the message and
        /// returns the index, so callers can compare positions.
        /// </summary>
        private static int IndexOf(string body, string text)
        {
            int index = body.IndexOf(text, StringComparison.Ordinal);
            Assert.True(index >= 0, "missing: " + text);
            return index;
        }

        [Fact]
        public void ContentPageRendersHeadMenusContentComponentAndFooterInOrder()
        {
            PortalHost.Response page = host.Get(Welcome);
            Assert.Equal(200, page.Status);
            string body = page.Body;

            int[] order =
            {
                IndexOf(body, "<html><head><title>Welcome</title>"),
                IndexOf(body, "<meta name=\"description\" content=\"The portal&#39;s home page\"/>"),
                IndexOf(body, "<meta name=\"generator\" content=\"Zenvizo portal\" />"),
                IndexOf(body, "</head><body><link rel=\"stylesheet\" href=\"/library/themes/brand/default/site.css\"><noscript>"),
                IndexOf(body, "<ul class=\"topmenu\"><li><a href=\"/" + Welcome + "\">Welcome</a></li><li><a href=\"/" + News + "\">News</a></li></ul>"),
                // ToolBarLocation "right" lists the toolbar's pages in reverse order.
                IndexOf(body, "<ul class=\"toolbar\"><li><a href=\"https://example.org/contact\">Contact</a></li><li><a href=\"https://example.org/help\">Help</a></li></ul>"),
                IndexOf(body, "<h3>Portal</h3>"),
                IndexOf(body, "<h3>Updates</h3>"),
                IndexOf(body, "<form action=\"/" + Welcome + "\""),
                IndexOf(body, "<h1>Welcome</h1><div class=\"section\"><p>Welcome to the portal.</p>"),
                IndexOf(body, "<p class=\"greeting\">Hello, reader!</p>"),
                IndexOf(body, "</form></div><div class=\"adpanel\">"),
                IndexOf(body, "<a class=\"ratingcontrol\" href=\"/rating?page=%2flibrary%2faspx%2fContent.aspx%3fcontent%3d3f2504e0"),
                IndexOf(body, "<ul class=\"footermenu\"><li><a href=\"https://example.org/legal\">Legal notice</a></li></ul>"),
                IndexOf(body, "<ul class=\"bottomfootermenu\">"),
                IndexOf(body, "</div></body></html>"),
            };
            // The fragments must appear in the listed order, so sorting the indexes must leave
            // them unchanged.
            Assert.Equal(order, order.OrderBy(i => i));
            // No raw component element may remain, so each one in the page source is expected to
            // be replaced by its rendered output.
            Assert.DoesNotContain("<component", body);
            Assert.Contains(".navigation", host.Get("library/themes/brand/default/site.css").Body);
        }

        [Fact]
        public void PrintModeShowsPrintInfosInsteadOfMenusAndRating()
        {
            // print=1 is added to the News page's query string; the same page without it must
            // carry no print infos.
            string body = host.Get(News + "&print=1").Body;
            IndexOf(body, "<p class=\"printinfos\">Printed from the portal.</p>");
            IndexOf(body, "<h1>News</h1><div class=\"section\"><p>The portal now runs on Mono.</p></div><div class=\"section\">");
            foreach (string hidden in new[] { "topmenu", "toolbar", "class=\"menu\"", "adpanel", "ratingcontrol", "footermenu" })
                Assert.DoesNotContain(hidden, body);
            Assert.DoesNotContain("printinfos", host.Get(News).Body);
        }

        [Fact]
        public void SiteSettingsWithAnAmpersandReachTheLayout()
        {
            string config = Path.Combine(PortalHost.Folder, "site", "site.config");
            // The settings file is shared with the running host, so the original text is kept for
            // the finally block to write back.
            string original = File.ReadAllText(config);
            string brand = "<a class=\"brand\" href=\"/" + Welcome + "&amp;print=0\">";
            PortalHost.Response page = null;
            try
            {
                // The ampersand goes into the file as &amp; and is expected back as &amp; in the
                // link's href.
                File.WriteAllText(config, original.Replace("</topUri>", "&amp;print=0</topUri>"));
                // The site's settings are read again once the cache sees the file change.
                for (int i = 0; i < 100 && (page == null || !page.Body.Contains(brand)); i++)
                {
                    Thread.Sleep(200);
                    page = host.Get(News);
                }
                // After up to 100 tries at 200 ms, the last page fetched is checked, so a timeout
                // fails here rather than in the loop.
                Assert.Equal(200, page.Status);
                IndexOf(page.Body, brand);
            }
            finally
            {
                File.WriteAllText(config, original);
                // Waits until the restored settings are in use, so tests after this one see the
                // original layout.
                for (int i = 0; i < 100 && host.Get(News).Body.Contains("print=0\""); i++)
                    Thread.Sleep(200);
            }
        }

        [Fact]
        public void UnknownPageAndContentOutsideItsChannelFailAndAreLogged()
        {
            // A page identifier missing from the table of contents gives a 500 whose body names
            // that identifier.
            PortalHost.Response unknown = host.Get("library/aspx/Content.aspx?content=00000000-0000-4000-8000-000000000009");
            Assert.Equal(500, unknown.Status);
            IndexOf(unknown.Body, "Page identifier was not found in Table Of Content : 00000000-0000-4000-8000-000000000009");

            // This identifier is expected to resolve to a file content key outside its channel,
            // which is refused with a 500.
            PortalHost.Response denied = host.Get("library/aspx/Content.aspx?content=c0ffee00-0000-4000-8000-000000000001");
            Assert.Equal(500, denied.Status);
            IndexOf(denied.Body, "Access denied for content key : &quot;file:private/notes.xml&quot;.");

            // The portal's Logger writes to the file that web.config names, on the 5 s flush.
            string log = Path.Combine(PortalHost.Folder, "site", "portal.log");
            // Polls for up to 20 s (200 × 100 ms) until the log names the refused identifier.
            for (int i = 0; i < 200 && !(File.Exists(log) && File.ReadAllText(log).Contains("c0ffee00")); i++)
                Thread.Sleep(100);
            // The log line's tab-separated source, level and message fields follow the layout
            // checked in the logging tests.
            Assert.Contains("ContentProviderManager\tError\tAccess denied for content key : \"file:private/notes.xml\".", File.ReadAllText(log));
        }

        [Fact]
        public void PreviewRendersThePostedDocumentWithComponentsAsPreviews()
        {
            // The draft is the stored welcome page with its text changed, so the preview can only
            // show that text if it renders the posted document.
            string draft = File.ReadAllText(Path.Combine(PortalHost.Folder, "site", "pages", "welcome.xml")).Replace("Welcome to the portal.", "A draft");
            PortalHost.Response preview = host.Send("library/asmx/Preview.asmx/Render", draft);
            Assert.Equal(200, preview.Status);

            // The service wraps its HTML in an XML element, and Value gives the markup back
            // unescaped for the searches below.
            string body = System.Xml.Linq.XElement.Parse(preview.Body).Value;
            IndexOf(body, "<form action=\"/library/asmx/Preview.asmx\"");
            // The greeting component appears only as a named preview placeholder and is not
            // rendered, which the next line confirms.
            IndexOf(body, "<p>A draft</p><img src=\"/library/aspx/Media.aspx?content=logo.png\" alt=\"Portal logo\" /><div class=\"component-preview\">greeting</div></div></form>");
            Assert.DoesNotContain("Hello, reader!", body);
        }

        [Fact]
        public void MediaComesBackAsTheFileWithinItsChannelOnly()
        {
            // The page links its image through the media page, with the content key URL-encoded.
            IndexOf(host.Get(Welcome).Body, "<img src=\"/library/aspx/Media.aspx?content=file%3apages%2flogo.png\" alt=\"Portal logo\" />");
            byte[] logo = host.GetBytes("library/aspx/Media.aspx?content=file%3apages%2flogo.png");
            Assert.Equal(File.ReadAllBytes(Path.Combine(PortalHost.Folder, "site", "pages", "logo.png")), logo);

            PortalHost.Response outside = host.Get("library/aspx/Media.aspx?content=file:private/notes.xml");
            Assert.Equal(500, outside.Status);
            IndexOf(outside.Body, "Access denied for content key");
            // A content key with another scheme before the colon is refused as well.
            Assert.Equal(500, host.Get("library/aspx/Media.aspx?content=ftp:pages/logo.png").Status);
        }

        [Fact]
        public void RedirectedAddressAnswersWithTheNewOne()
        {
            PortalHost.Response moved = host.Get("library/aspx/Content.aspx?content=d1e5a9f0-0000-4000-8000-000000000001");
            Assert.Equal(302, moved.Status);
            Assert.Equal(host.BaseUri + News, moved.Location);
        }

        [Fact]
        public void MenuSectionWritesTheTableOfContentsForm()
        {
            MenuPage page = new MenuPage();
            page.Name = "Home";
            // AddPage returns the section, so calls chain. The string overload makes a page with
            // an external address and its own Guid, which is read back through the indexer.
            MenuSection section = new MenuSection("Main").AddPage(page).AddPage("Help", "https://example.org/help");
            Assert.Equal("<section name=\"Main\"><page guid=\"" + page.Guid + "\" name=\"Home\"/><page guid=\"" + section[1].Guid +
                "\" name=\"Help\" external-uri=\"https://example.org/help\"/></section>", section.OuterXml);

            // Markup characters in names and addresses come back as they were.
            MenuSection marked = new MenuSection("Q&A").AddPage("Terms & \"Conditions\"", "/terms.aspx?a=1&b=<2>");
            // Parsing the XML back undoes the escaping, so the attribute values must equal the
            // inputs character for character.
            System.Xml.Linq.XElement parsed = System.Xml.Linq.XElement.Parse(marked.OuterXml);
            Assert.Equal("Q&A", (string)parsed.Attribute("name"));
            Assert.Equal("Terms & \"Conditions\"", (string)parsed.Element("page").Attribute("name"));
            Assert.Equal("/terms.aspx?a=1&b=<2>", (string)parsed.Element("page").Attribute("external-uri"));
        }

        [Fact]
        public void LayoutTextAndAttributesStayEscaped()
        {
            // In a domain of its own: System.Web's encoder puts the web configuration in place of
            // the domain's, which would hide the tests' connection strings from the tests after it.
            Assert.Equal("<a title=\"&quot;x&quot; &amp; y\">|1 &lt; 2 &amp; &lt;b&gt;", TestDomain.Run("<configuration/>", RebuildLayoutElement));
        }

        /// <summary>
        /// Runs inside the separate domain. It is a static, parameterless method as
        /// CrossAppDomainDelegate requires, and it sends its result back through TestDomain.Return.
        /// </summary>
        private static void RebuildLayoutElement()
        {
            System.Web.UI.Control parent = new System.Web.UI.Control();
            using (System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(new StringReader("<a title=\"&quot;x&quot; &amp; y\">1 &lt; 2 &amp; &lt;b&gt;</a>")))
            {
                // The first Read moves to the a element for AddElement and the second to its text
                // node for AddTextElement; each call adds one Literal to parent.
                reader.Read();
                PageLayoutHelper.AddElement(reader, parent);
                reader.Read();
                PageLayoutHelper.AddTextElement(reader, parent);
            }
            // Joins the opening tag's Literal and the text's Literal with a bar, which is the form
            // the test expects.
            TestDomain.Return(((System.Web.UI.WebControls.Literal)parent.Controls[0]).Text + "|" + ((System.Web.UI.WebControls.Literal)parent.Controls[1]).Text);
        }
    }
}
