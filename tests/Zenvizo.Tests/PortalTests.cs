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
                IndexOf(body, "<meta name=\"description\" content=\"The portal's home page\"/>"),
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
            Assert.Equal(order, order.OrderBy(i => i));
            Assert.DoesNotContain("<component", body);
            Assert.Contains(".navigation", host.Get("library/themes/brand/default/site.css").Body);
        }

        [Fact]
        public void PrintModeShowsPrintInfosInsteadOfMenusAndRating()
        {
            string body = host.Get(News + "&print=1").Body;
            IndexOf(body, "<p class=\"printinfos\">Printed from the portal.</p>");
            IndexOf(body, "<h1>News</h1><div class=\"section\"><p>The portal now runs on Mono.</p></div><div class=\"section\">");
            foreach (string hidden in new[] { "topmenu", "toolbar", "class=\"menu\"", "adpanel", "ratingcontrol", "footermenu" })
                Assert.DoesNotContain(hidden, body);
            Assert.DoesNotContain("printinfos", host.Get(News).Body);
        }

        [Fact]
        public void UnknownPageAndContentOutsideItsChannelFailAndAreLogged()
        {
            PortalHost.Response unknown = host.Get("library/aspx/Content.aspx?content=00000000-0000-4000-8000-000000000009");
            Assert.Equal(500, unknown.Status);
            IndexOf(unknown.Body, "Page identifier was not found in Table Of Content : 00000000-0000-4000-8000-000000000009");

            PortalHost.Response denied = host.Get("library/aspx/Content.aspx?content=c0ffee00-0000-4000-8000-000000000001");
            Assert.Equal(500, denied.Status);
            IndexOf(denied.Body, "Access denied for content key : &quot;file:private/notes.xml&quot;.");

            // The portal's Logger writes to the file that web.config names, on the 5 s flush.
            string log = Path.Combine(PortalHost.Folder, "site", "portal.log");
            for (int i = 0; i < 200 && !(File.Exists(log) && File.ReadAllText(log).Contains("c0ffee00")); i++)
                Thread.Sleep(100);
            Assert.Contains("ContentProviderManager\tError\tAccess denied for content key : \"file:private/notes.xml\".", File.ReadAllText(log));
        }

        [Fact]
        public void PreviewRendersThePostedDocumentWithComponentsAsPreviews()
        {
            string draft = File.ReadAllText(Path.Combine(PortalHost.Folder, "site", "pages", "welcome.xml")).Replace("Welcome to the portal.", "A draft");
            PortalHost.Response preview = host.Send("library/asmx/Preview.asmx/Render", draft);
            Assert.Equal(200, preview.Status);

            string body = System.Xml.Linq.XElement.Parse(preview.Body).Value;
            IndexOf(body, "<form action=\"/library/asmx/Preview.asmx\"");
            IndexOf(body, "<p>A draft</p><img src=\"/library/aspx/Media.aspx?content=logo.png\" alt=\"Portal logo\" /><div class=\"component-preview\">greeting</div></div></form>");
            Assert.DoesNotContain("Hello, reader!", body);
        }

        [Fact]
        public void MediaComesBackAsTheFileWithinItsChannelOnly()
        {
            IndexOf(host.Get(Welcome).Body, "<img src=\"/library/aspx/Media.aspx?content=file%3apages%2flogo.png\" alt=\"Portal logo\" />");
            byte[] logo = host.GetBytes("library/aspx/Media.aspx?content=file%3apages%2flogo.png");
            Assert.Equal(File.ReadAllBytes(Path.Combine(PortalHost.Folder, "site", "pages", "logo.png")), logo);

            PortalHost.Response outside = host.Get("library/aspx/Media.aspx?content=file:private/notes.xml");
            Assert.Equal(500, outside.Status);
            IndexOf(outside.Body, "Access denied for content key");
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
            MenuSection section = new MenuSection("Main").AddPage(page).AddPage("Help", "https://example.org/help");
            Assert.Equal("<section name=\"Main\"><page guid=\"" + page.Guid + "\" name=\"Home\"/><page guid=\"" + section[1].Guid +
                "\" name=\"Help\" external-uri=\"https://example.org/help\"/></section>", section.OuterXml);
        }
    }
}
