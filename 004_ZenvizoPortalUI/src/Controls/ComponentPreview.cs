using System.Web;
using System.Web.UI.WebControls;

namespace Zenvizo.Portal.UI.Controls
{
    /// <summary>
    /// Shown in place of a component in preview mode: the component's name, not the component.
    /// </summary>
    public class ComponentPreview : Literal
    {
        public ComponentPreview(string name)
        {
            Text = "<div class=\"component-preview\">" + HttpUtility.HtmlEncode(name) + "</div>";
        }
    }
}
