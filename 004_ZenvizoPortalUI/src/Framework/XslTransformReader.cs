/*
 * Runs the portal's XSLT transforms with two caches. TemplateCache holds each template file's XML
 * text by path and loads misses through its ItemLoad handler; TransformCache holds transform
 * output under a key made from the input XML, the template path, the content path and the
 * parameters. Stylesheet includes and imports are resolved by file name through GetTemplatePath.
 * Each transform gets an "xsl-utils" extension object and the caller's named parameters, and its
 * output is written as a fragment with no XML declaration and no indentation.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Xsl;
using System.Xml;
using Zenvizo.Portal.UI.Configuration;
using Zenvizo.Data;
using Zenvizo.Xml;

namespace Zenvizo.Portal.UI.Framework
{
    public static class XslTransformReader
    {
        internal class TemplateResolver : XmlUrlResolver
        {
            public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
            {
                // Only the last URI segment is kept, so "sub/common.xslt" is looked up as
                // "common.xslt" and any folders in the href are ignored.
                string fileName = absoluteUri.AbsoluteUri.Substring(absoluteUri.AbsoluteUri.LastIndexOf("/") + 1);
                string path = GlobalConfiguration.GetTemplatePath(fileName);

                // GetTemplatePath returns a physical file path, which the Uri constructor turns
                // into a file URI.
                return base.GetEntity(new Uri(path), role, ofObjectToReturn);
            }
        }

        public class TransformParameter
        {
            private string name;
            private object value;

            /// <summary>
            /// Initializes a new transform parameter with a name and a value.
            /// </summary>
            public TransformParameter(string name, object value)
            {
                this.name = name;
                this.value = value;
            }

            public string Name
            {
                get { return name; }
            }

            public object Value
            {
                get { return value; }
            }

            public override string ToString()
            {
                // Used for the transform cache key; a null value makes ToString throw here, but
                // only when caching is on.
                return String.Format("<parameter><name>{0}</name><value>{1}</value></parameter>", name, value.ToString());
            }
        }

        #region Singleton

        private static object padLock = "For Locking";

        private static bool initialized = false;

        static XslTransformReader()
        {
            if (initialized == false)
            {
                lock (padLock)
                {
                    if (initialized == false)
                    {
                        // Only TemplateCache gets a loader; TransformCache is filled explicitly
                        // after each transform.
                        TemplateCache = new Cache<string>(10, true);
                        TemplateCache.ItemLoad += new EventHandler<CacheItemLoadEventArgs<string>>(TemplateCache_ItemLoad);
                        TransformCache = new Cache<string>(10, true);
                        initialized = true;
                    }
                }
            }
        }
        #endregion

        #region Cache Loaders

        static void TemplateCache_ItemLoad(object sender, CacheItemLoadEventArgs<string> e)
        {
            XmlDocument xd = new XmlDocument();
            xd.Load(e.Key);
            // The template is stored as text, so each transform parses it again from this string.
            e.Item = xd.OuterXml;
        }

        #endregion

        #region Cache Properties

        private static Cache<string> TransformCache
        {
            get;
            set;
        }

        private static Cache<string> TemplateCache
        {
            get;
            set;
        }

        #endregion

        #region Transformation Methods

        public static void TransformDocument(XmlDocument xd, string xsltFilePath, out string result, bool useCaching)
        {
            TransformDocument(xd, xsltFilePath, out result, null, null, useCaching);
        }

        public static void TransformDocument(XmlDocument xd, string xsltFilePath, out string result, string contentPath, bool useCaching)
        {
            TransformDocument(xd, xsltFilePath, out result, null, contentPath, useCaching);
        }

        public static void TransformDocument(XmlDocument xd, string xsltFilePath, out string result, List<TransformParameter> parameters, bool useCaching)
        {
            TransformDocument(xd, xsltFilePath, out result, parameters, null, useCaching);
        }
        public static void TransformDocument(XmlDocument xd, string xsltFilePath, out string result, List<TransformParameter> parameters, string contentPath, bool useCaching)
        {
            string key = null;
            if (useCaching)
            {
                string paramsXml = string.Empty;
                if (parameters != null)
                {
                    paramsXml = "<params>";
                    foreach(TransformParameter param in parameters){
                        paramsXml += param.ToString();
                    }
                    paramsXml += "</params>";
                }

                // For example, xsl-utils input with hash 123, template "C:\site\t.xslt", no
                // content path and no parameters gives { xml:"123", xslt:"C:\site\t.xslt",
                // content:"", params:"<empty-string hash>" }. Parameter order changes the params
                // XML, so the same parameters in another order get a separate entry.
                key = String.Format("{{ xml:\"{0}\", xslt:\"{1}\", content:\"{2}\", params:\"{3}\" }}", xd.OuterXml.GetHashCode(), xsltFilePath, contentPath, paramsXml.GetHashCode());

                result = TransformCache[key];
                // The code treats a null lookup as a miss and continues to a full transform.
                if (result != null)
                {
                    return;
                }
            }

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            // Fragment conformance lets the output hold several top-level nodes or bare text.
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            settings.Indent = false;
            settings.CloseOutput = false; 

            System.Text.StringBuilder sb = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {

                XmlDocument xdt = new XmlDocument();
                xdt.LoadXml(TemplateCache[xsltFilePath]);
                XslCompiledTransform xslt = new XslCompiledTransform();
                // Passing null settings gives XslCompiledTransform its defaults, with the
                // document() function and embedded scripts disabled; includes and imports go
                // through TemplateResolver.
                xslt.Load(xdt, null, new TemplateResolver());

                XsltArgumentList arguments = new XsltArgumentList();
                // The extension object is created with the content path, which is null for the
                // overloads that don't take one.
                arguments.AddExtensionObject("xsl-utils", new XslUtils(contentPath));
                if (parameters != null)
                {
                    foreach (TransformParameter param in parameters)
                    {
                        // Parameters are added with an empty namespace URI, so stylesheets must
                        // declare them without a namespace.
                        arguments.AddParam(param.Name, string.Empty, param.Value);
                    }
                }
                xslt.Transform(xd.CreateNavigator(), arguments, writer);
            }

            result = sb.ToString();

            if (useCaching)
            {
                // Output is stored only after a transform that completed; an exception above
                // leaves nothing cached.
                TransformCache.Add(key, result);
            }
        }
        #endregion
    }
}
