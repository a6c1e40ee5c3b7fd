using System;
using System.Web.UI;
using Zenvizo.Portal.UI.Configuration;

namespace Zenvizo.Portal.UI
{
    /// <summary>
    /// The content page (library/aspx/Content.aspx): builds itself from the table of contents entry
    /// named by its content parameter.
    /// </summary>
    public class ContentPage : Page
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Guid guid = new Guid(Request[GlobalConfiguration.ContentManagementPageParameter]);
            new ContentPageBuilder(this, guid).LoadContent();
        }
    }
}
