/*
 * Renders the head markup by running master.head.xslt over a one-element placeholder document and
 * adding the transformed text to the control as one literal.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using Zenvizo.Portal.UI.Configuration;
using Zenvizo.Portal.UI.Controls;
namespace Zenvizo.Portal.UI.Controls
{
	public class Head : UserControl
	{
		protected override void CreateChildControls()
		{
			base.CreateChildControls();
			string templatename = "master.head.xslt";
			string result = string.Empty;
			XmlDocument xd = new XmlDocument();
			xd.LoadXml("<dumy/>");
			Zenvizo.Portal.UI.Framework.XslTransformReader.TransformDocument(xd, GlobalConfiguration.GetTemplatePath(templatename), out result, true);
			Literal l = new Literal();
			l.Text = result;
			this.Controls.Add(l);
		}
	}
}
