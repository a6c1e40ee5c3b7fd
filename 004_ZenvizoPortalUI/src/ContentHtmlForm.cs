/*
 * A server form that, when given a non-empty post URL, writes its own attributes so the browser
 * posts to that URL instead of the page's default action; a null URL counts as empty and keeps the
 * base rendering.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Zenvizo.Portal.UI
{
    public class ContentHtmlForm : HtmlForm
    {
        private string postUrl;

        public ContentHtmlForm(string postUrl)
        {
            this.postUrl = postUrl;
            if (this.postUrl == null) this.postUrl = String.Empty;
        }

        protected override void RenderAttributes(HtmlTextWriter output)
        {
            if (postUrl == String.Empty)
            {
                base.RenderAttributes(output);
            }
            else
            {
                // Only action, method, id, name and enctype are written in this branch, so other
                // attributes set on the control are not rendered.
                output.WriteAttribute("action", postUrl, true);
                output.WriteAttribute("method", Method);

                output.WriteAttribute("id", base.ID);
                output.WriteAttribute("name", base.Name);

                if (Enctype != "") output.WriteAttribute("enctype", Enctype);
            }
        }
    }
}
