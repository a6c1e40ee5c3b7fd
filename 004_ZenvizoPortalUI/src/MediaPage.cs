using System;
using System.Web;
using System.Web.UI;
using Zenvizo.Portal.UI.Configuration;

namespace Zenvizo.Portal.UI
{
    /// <summary>
    /// The media page (library/aspx/Media.aspx): the bytes of the media whose key is its content
    /// parameter, with the same checks as content, typed by the file's extension.
    /// </summary>
    public class MediaPage : Page
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            string key = Request[GlobalConfiguration.ContentManagementPageParameter];
            byte[] media = GlobalConfiguration.GetMedia(key);
            if (media == null)
                throw new HttpException(404, "Media not found : \"" + key + "\".");
            Response.ContentType = MimeMapping.GetMimeMapping(key);
            Response.BinaryWrite(media);
            Response.End();
        }
    }
}
