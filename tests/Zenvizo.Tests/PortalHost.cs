/*
 * Starts the portal's host script through bash on two free loopback ports, then polls the content
 * page every 200 ms for up to 60 s until it answers with something other than no connection or a
 * 502. Send issues one GET or form POST without following redirects and turns any answer, error
 * statuses included, into a Response; a request with no answer at all leaves Status at 0. Dispose
 * sends the script a kill and waits for it to exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;

namespace Zenvizo.Tests
{
    /// <summary>
    /// The portal's site in its host (004_ZenvizoPortalUI/host.sh: fastcgi-mono-server4 behind
    /// nginx) on free loopback ports, started once for the portal tests and stopped after them.
    /// </summary>
    public sealed class PortalHost : IDisposable
    {
        /// <summary>
        /// Five levels up from the test binaries' folder; the portal tests also read and rewrite
        /// site files under it.
        /// </summary>
        public static readonly string Folder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../004_ZenvizoPortalUI"));
        private readonly Process process;
        public readonly string BaseUri;

        public PortalHost()
        {
            int httpPort = TestDomain.FreePort(), fastCgiPort = TestDomain.FreePort();
            BaseUri = "http://127.0.0.1:" + httpPort + "/";
            ProcessStartInfo start = new ProcessStartInfo("bash", "host.sh " + httpPort + " " + fastCgiPort);
            start.WorkingDirectory = Folder;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            process = Process.Start(start);
            // Blocks until the script prints its first line, before any request is tried.
            process.StandardOutput.ReadLine();
            for (int i = 0; i < 300 && IsStarting(Get("library/aspx/Content.aspx").Status); i++)
                Thread.Sleep(200);
        }

        // No answer yet, or nginx's answer while fastcgi-mono-server4 still starts.
        private static bool IsStarting(int status)
        {
            return status == 0 || status == 502;
        }

        public class Response
        {
            public int Status;
            /// <summary>
            /// Empty rather than null, so callers can search the body of a request that got no
            /// answer.
            /// </summary>
            public string Body = string.Empty;
            public string Location;
        }

        public Response Get(string path)
        {
            return Send(path, null);
        }

        /// <summary>
        /// Posts postedContent as the form value "content" when it is given.
        /// </summary>
        public Response Send(string path, string postedContent)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(BaseUri + path);
            // Redirects are kept as their 302 and Location header, so tests can check them.
            request.AllowAutoRedirect = false;
            request.Timeout = 120000;
            Response response = new Response();
            try
            {
                if (postedContent != null)
                {
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    using (StreamWriter writer = new StreamWriter(request.GetRequestStream()))
                        writer.Write("content=" + Uri.EscapeDataString(postedContent));
                }
                Read((HttpWebResponse)request.GetResponse(), response);
            }
            catch (WebException error)
            {
                // Error statuses such as 500 still carry a response to read; without one, the
                // exception is swallowed and Status stays 0.
                if (error.Response != null)
                    Read((HttpWebResponse)error.Response, response);
            }
            return response;
        }

        public byte[] GetBytes(string path)
        {
            using (WebClient client = new WebClient())
                return client.DownloadData(BaseUri + path);
        }

        private static void Read(HttpWebResponse http, Response response)
        {
            using (http)
            using (StreamReader reader = new StreamReader(http.GetResponseStream()))
            {
                response.Status = (int)http.StatusCode;
                response.Location = http.Headers["Location"];
                response.Body = reader.ReadToEnd();
            }
        }

        public void Dispose()
        {
            // SIGTERM lets host.sh stop the two servers it started.
            Process.Start("kill", process.Id.ToString()).WaitForExit();
            // Waits at most 10 s for the script itself to end after the kill.
            process.WaitForExit(10000);
        }
    }
}
