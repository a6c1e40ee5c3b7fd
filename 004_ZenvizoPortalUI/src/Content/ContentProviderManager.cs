/*
 * Maps content keys of the form protocol:path to content providers and serves either XML or media
 * bytes from them. Providers are built by reflection from the register elements under the
 * configured XPath. The reader's update event only sets a flag, and the next GetContentXml or
 * GetMedia call reloads the registrations first. With caching on, both calls go through caches
 * whose load handlers split the key again and ask the same provider.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Reflection;
using Zenvizo.Xml;
using Zenvizo.Data;
using Zenvizo.Portal.UI.Configuration;
using Zenvizo.Portal.UI.Framework;

namespace Zenvizo.Portal.UI.Content
{
	public class ContentProviderManager
	{
		private ContentProviderCollection providers;
		private XmlDocumentReader reader;
		private Cache<string> documentCache;
		private Cache<byte[]> mediaCache;
		private string xpath;
		/// <summary>
		/// Set by the reader's update event and cleared when registrations are reloaded; it starts
		/// true so the constructor loads them once.
		/// </summary>
		private bool doUpdate;

		public ContentProviderManager(XmlDocumentReader reader, string xpath)
		{
			this.reader = reader;
			this.xpath = xpath;
			this.doUpdate = true;
			this.providers = new ContentProviderCollection();
			this.documentCache = new Cache<string>(GlobalConfiguration.ContentCacheDuration, false);
			documentCache.ItemLoad += new EventHandler<CacheItemLoadEventArgs<string>>(documentCache_ItemLoad);
			this.mediaCache = new Cache<byte[]>(GlobalConfiguration.ContentCacheDuration, false);
			mediaCache.ItemLoad += new EventHandler<CacheItemLoadEventArgs<byte[]>>(mediaCache_ItemLoad);
			// Loads the registrations now, so a configuration with no register element fails at
			// construction rather than on the first request.
			this.UpdateProviderCollection();
			this.reader.DocumentUpdated += new XmlDocumentReader.UpdatedDelegate(reader_DocumentUpdated);
		}

		/// <summary>
		/// Supplies the bytes for a key the media cache asks for: for 'web:img/logo.png' the
		/// provider registered as 'web' is asked for 'img/logo.png'.
		/// </summary>
		private void mediaCache_ItemLoad(object sender, CacheItemLoadEventArgs<byte[]> e)
		{
			string key = e.Key;
			string[] keys = key.Split(':');
			string protocol = keys[0];
			IContentProvider cp = providers[protocol];
			e.Item = cp.Media(keys[1]);
		}

		/// <summary>
		/// Parses the provider's XML and caches its OuterXml, so the provider's reader is disposed
		/// here and callers later get readers over the stored string.
		/// </summary>
		private void documentCache_ItemLoad(object sender, CacheItemLoadEventArgs<string> e)
		{
			string key = e.Key;
			string[] keys = key.Split(':');
			string protocol = keys[0];
			IContentProvider cp = providers[protocol];
			XmlDocument doc = new XmlDocument();
			using (XmlReader contentReader = cp.Content(keys[1]))
				doc.Load(contentReader);
			e.Item = doc.OuterXml;
		}

		private void reader_DocumentUpdated(object sender, EventArgs args)
		{
			this.doUpdate = true;
		}
		private void UpdateProviderCollection()
		{
			if (!this.doUpdate)
				return;
			// The flag is cleared before reloading, so a reload that throws is not retried until
			// the reader reports another update.
			this.doUpdate = false;
			XmlNodeList registers = this.reader.Document.SelectNodes(xpath + "/register");
			if (registers.Count == 0)
			{
				Logger.Trace("ContentProviderManager", Zenvizo.UnifiedLoggingService.EventLevel.Error, "No content protocol was registered.");
				throw new Exception("No content protocol was registered.");
			}
			// Wraps the selected register elements in one root so Update can query them as
			// /content/register whatever the configured XPath is.
			string xml = "<content>";
			foreach (XmlNode node in registers)
				xml += node.OuterXml;
			xml += "</content>";
			this.Update(xml);
		}
		private void Update(string xml)
		{
			XmlDocument xd = new XmlDocument();
			xd.LoadXml(xml);
			XPathNavigator xp = xd.CreateNavigator();
			XPathNodeIterator xi;
			// Protocols are copied first so entries can be removed without altering the collection
			// being enumerated; any protocol with no register element left is dropped.
			List<string> providersToRemove = new List<string>();
			foreach (string protocol in this.providers)
			{
				providersToRemove.Add(protocol);

			}
			foreach (string protocol in providersToRemove)
			{
				xi = xp.Select("/content/register[@protocol='" + protocol + "']");
				if (!xi.MoveNext())
					this.providers.Remove(protocol);
			}
			xi = xp.Select("/content/register");
			while (xi.MoveNext())
			{
				string protocol = xi.Current.GetAttribute("protocol", "");
				string channel = xi.Current.GetAttribute("channel", "");
				string assemblyName = xi.Current.GetAttribute("assembly", "");
				string type = xi.Current.GetAttribute("type", "");
				IContentProvider currentProvider = providers[protocol];
				// An existing provider is kept when its assembly name and short type name still
				// match the registration; otherwise a new instance is created and added or swapped
				// in under the same protocol.
				if (currentProvider == null || currentProvider.GetType().Assembly.GetName().Name != assemblyName || currentProvider.GetType().Name != type)
				{
					// CreateQualifiedName puts the type first: type 'Lib.FileProvider' and
					// assembly 'Lib' give 'Lib.FileProvider, Lib', the form Type.GetType resolves.
					string qualifiedAssemblyName = Assembly.CreateQualifiedName(assemblyName, type);
					Type assemblyType = Type.GetType(qualifiedAssemblyName);
					if (assemblyType == null)
					{
						Logger.Trace("ContentProviderManager", Zenvizo.UnifiedLoggingService.EventLevel.Error, "Invalid protocol type : \"" + type + "\".");
						throw new Exception("Invalid protocol type : \"" + type + "\".");
					}
					if (assemblyType.GetInterface(typeof(IContentProvider).ToString()) == null)
					{
						Logger.Trace("ContentProviderManager", Zenvizo.UnifiedLoggingService.EventLevel.Error, "Invalid protocol : \"" + type + "\" must implement IContentProvider interface.");
						throw new Exception("Invalid protocol : \"" + type + "\" must implement IContentProvider interface.");
					}
					Assembly providerAssembly = Assembly.GetAssembly(assemblyType);
					// CreateInstance uses the public parameterless constructor and returns null
					// when the type name is not found in that assembly.
					object o = providerAssembly.CreateInstance(type);
					if (o == null)
					{
						Logger.Trace("ContentProviderManager", Zenvizo.UnifiedLoggingService.EventLevel.Error, "Unable to create instance : type is " + assemblyType + " and assembly is " + providerAssembly.FullName);
						throw new Exception("Unable to create instance : type is " + assemblyType + " and assembly is " + providerAssembly.FullName);
					}
					IContentProvider cProvider = (IContentProvider)o;
					if (currentProvider == null)
						providers.Add(protocol, channel, cProvider);
					else
						providers.Update(protocol, channel, cProvider);
				}
			}
		}
		/// <summary>
		/// Checks the key before reading: it must split into at least a protocol and a path, the
		/// protocol must be registered, and the path must begin with that protocol's channel. With
		/// channel 'public/', the key 'web:public/home' passes and 'web:private/x' is denied. The
		/// caller owns and disposes the returned reader.
		/// </summary>
		public XmlReader GetContentXml(string contentPath)
		{
			UpdateProviderCollection();
			string[] keys = contentPath.Split(':');
			if (keys.Length < 2)
			{
				Logger.Trace("ContentProviderManager", Zenvizo.UnifiedLoggingService.EventLevel.Error, "Invalid content key \"" + contentPath + "\".");
				throw new Exception("Invalid content key \"" + contentPath + "\".");
			}
			string protocol = keys[0];
			IContentProvider cProvider = providers[protocol];
			if (cProvider == null)
			{
				Logger.Trace("ContentProviderManager", Zenvizo.UnifiedLoggingService.EventLevel.Error, "Unregistered protocol : \"" + protocol + "\".");
				throw new Exception("Unregistered protocol : \"" + protocol + "\".");
			}
			if (!keys[1].StartsWith(providers.GetChannel(protocol)))
			{
				Logger.Trace("ContentProviderManager", Zenvizo.UnifiedLoggingService.EventLevel.Error, "Access denied for content key : \"" + contentPath + "\".");
				throw new Exception("Access denied for content key : \"" + contentPath + "\".");
			}
			XmlReader reader = null;
			// With caching, the full key is looked up and the stored string is parsed again;
			// without it, the provider's own reader is returned as is.
			if (GlobalConfiguration.ContentCacheEnabled)
			{
				string s = documentCache[contentPath];
				StringReader strReader = new StringReader(s);
				reader = XmlReader.Create(strReader);
			}
			else
			{
				reader = cProvider.Content(keys[1]);
			}
			return reader;
		}

		public XmlDocument LoadContent(string contentPath)
		{
			XmlDocument xd = new XmlDocument();
			using (XmlReader reader = this.GetContentXml(contentPath))
				xd.Load(reader);
			return xd;
		}
		/// <summary>
		/// Applies the same key checks as GetContentXml and returns bytes from the media cache or
		/// straight from the provider.
		/// </summary>
		public byte[] GetMedia(string contentPath)
		{
			UpdateProviderCollection();
			string[] keys = contentPath.Split(':');
			if (keys.Length < 2)
			{
				Logger.Trace("ContentProviderManager", Zenvizo.UnifiedLoggingService.EventLevel.Error, "Invalid content key \"" + contentPath + "\".");
				throw new Exception("Invalid content key \"" + contentPath + "\".");
			}
			string protocol = keys[0];
			IContentProvider cProvider = providers[protocol];
			if (cProvider == null)
			{
				Logger.Trace("ContentProviderManager", Zenvizo.UnifiedLoggingService.EventLevel.Error, "Unregistered protocol : \"" + protocol + "\".");
				throw new Exception("Unregistered protocol : \"" + protocol + "\".");
			}
			if (!keys[1].StartsWith(providers.GetChannel(protocol)))
			{
				Logger.Trace("ContentProviderManager", Zenvizo.UnifiedLoggingService.EventLevel.Error, "Access denied for content key : \"" + contentPath + "\".");
				throw new Exception("Access denied for content key : \"" + contentPath + "\".");
			}
			byte[] bytes = null;
			if (GlobalConfiguration.ContentCacheEnabled)
			{
				bytes = mediaCache[contentPath];
			}
			else
			{
				bytes = cProvider.Media(keys[1]);
			}
			return bytes;
		}
	}
}
