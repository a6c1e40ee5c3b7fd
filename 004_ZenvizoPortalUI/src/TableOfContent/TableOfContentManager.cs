/*
 * Loads the single table-of-contents implementation named by the configuration document and hands
 * it its parameters. UpdateProvider reads the assembly and type attributes of the tableOfContents
 * element at the configured XPath, creates that type by reflection, and passes each child element
 * as a name and value. The reader's update event only sets a flag, and the next GetTableOfContent
 * call then builds a fresh instance.
 */
using System;
using System.Collections.Specialized;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Reflection;
using Zenvizo.Xml;
namespace Zenvizo.Portal.UI.TableOfContent
{
	class TableOfContentManager
	{
		private ITableOfContents tableOfContent;
		private XmlDocumentReader reader;
		private string xpath;
		private bool doUpdate;

		public TableOfContentManager(XmlDocumentReader reader, string xpath)
		{
			this.reader = reader;
			this.xpath = xpath;
			this.doUpdate = true;
			this.tableOfContent = null;
			this.UpdateProvider();
			this.reader.DocumentUpdated += new XmlDocumentReader.UpdatedDelegate(reader_DocumentUpdated);
		}

		private void reader_DocumentUpdated(object sender, EventArgs args)
		{
			this.doUpdate = true;
		}
		private void UpdateProvider()
		{
			if (!this.doUpdate)
				return;
			this.doUpdate = false;

			XmlNode tocNode = this.reader.Document.SelectSingleNode(xpath);
			if (tocNode == null)
				throw new Exception("No Table Of Content declaration found in framework configuration file.");
			XmlDocument xd = new XmlDocument();
			xd.LoadXml(tocNode.OuterXml);
			XPathNavigator xp = xd.CreateNavigator();
			// The XPath must select the tableOfContents element itself, because the copy is
			// queried at /tableOfContents; any other element name ends in 'configuration not
			// found'.
			XPathNodeIterator xi = xp.Select("/tableOfContents");
			if (xi.MoveNext())
			{
				string assemblyName = xi.Current.GetAttribute("assembly", "");
				string type = xi.Current.GetAttribute("type", "");
				string qualifiedAssemblyName = Assembly.CreateQualifiedName(assemblyName, type);
				Type assemblyType = Type.GetType(qualifiedAssemblyName);
				if (assemblyType == null)
					throw new Exception("Invalid Table Of Content type : \"" + type + "\".");
				if (assemblyType.GetInterface(typeof(ITableOfContents).ToString()) == null)
					throw new Exception("Invalid Table Of Content : \"" + type + "\" must implement ITableOfContent interface.");
				Assembly tableOfContentAssembly = Assembly.GetAssembly(assemblyType);
				object o = tableOfContentAssembly.CreateInstance(type);
				if (o == null)
					throw new Exception("Unable to create instance : type is " + assemblyType + " and assembly is " + tableOfContentAssembly.FullName);
				this.tableOfContent = (ITableOfContents)o;
			}
			else
				throw new Exception("tableOfContents configuration not found.");
			// Each child element gives a parameter, for example <root>data</root> gives root =
			// data; StringDictionary stores keys in lower case, and Add throws on a repeated name.
			xi = xp.Select("/tableOfContents/*");
			StringDictionary dic = new StringDictionary();
			while (xi.MoveNext())
			{
				string key = xi.Current.Name;
				string value = xi.Current.Value;
				dic.Add(key, value);
			}
			tableOfContent.SetParameters(dic);
		}

		public ITableOfContents GetTableOfContent()
		{
			this.UpdateProvider();
			return this.tableOfContent;
		}
	}
}
