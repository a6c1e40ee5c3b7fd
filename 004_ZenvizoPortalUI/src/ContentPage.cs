using System;
using System.Web.UI;
using Zenvizo.Portal.UI.Configuration;

namespace Zenvizo.Portal.UI
{
    /// <summary>
    /// The content page (library/aspx/Content.aspx): builds itself from the table of contents entry
    /// named by its content parameter, unless redirect.config sends its address elsewhere.
    /// </summary>
    public class ContentPage : Page
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // A page that redirect.config moves is sent on before it is built.
            string newUri = GlobalConfiguration.RedirectionManager.GetNewUri(Request.Url.AbsoluteUri);
            if (newUri != string.Empty)
            {
                Response.Redirect(newUri);
                return;
            }
            Guid guid = new Guid(Request[GlobalConfiguration.ContentManagementPageParameter]);
            new ContentPageBuilder(this, guid).LoadContent();
        }
    }
}
