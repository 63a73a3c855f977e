/*
 * Serves translated strings through the ResourceManager API from one XML translations document,
 * read from a file path or from an assembly manifest resource. The document is parsed lazily on
 * the first Dictionaries access: the root's fallback attribute sets the fallback language, and
 * ReplaceCatalogue substitutions are applied to every value at that moment. Lookups try the
 * requested culture's two-letter code and then the fallback language, and WriteResourceSorted
 * saves the current dictionaries back to the base path with keys in sorted order.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Xml;

namespace PrineNex.Common.Resources
{
	/// <summary>
	///     Behave like standard .Net ResourceManager.
	///     Store key/value peer in many languages.
	/// </summary>
	public class XmlResourceManager : ResourceManager
	{
		#region fields

		private readonly string _basePath;

		private readonly string _ebeddedResource;
		private readonly Assembly _assembly;

		private TranslationDictionaries _dictionaries;

		/// <summary>
		/// Kept when the root has no fallback attribute or no document is found.
		/// </summary>
		private string _fallbackLanguage = "en";
		#endregion 

		#region public properties

		/// <summary>
		/// Must be set before the first Dictionaries access; later changes have no effect because
		/// the dictionaries are built only once.
		/// </summary>
		internal Dictionary<string, string> ReplaceCatalogue { get; set; }

		public CultureInfo CurrentCulture
		{
			get { return IQResourceManager.CurrentCulture; }
		}

		public string FallbackLanguage
		{
			get { return _fallbackLanguage; }
		}
		#endregion 

		#region public methods

		/// <summary>
		/// Needs an instance made with a file path, since with the assembly constructor BasePath is
		/// null and XmlWriter.Create throws; the values written are those after ReplaceCatalogue
		/// substitution.
		/// </summary>
		public void WriteResourceSorted()
		{
			XmlDocument doc = new XmlDocument();
			XmlNode root = XmlResources.CreateXmlHeader(doc);

			// write each item
			var entries = Dictionaries.GetSortedEntries();
			foreach (var translationEntry in entries)
			{
				translationEntry.AddToXmlDocument(doc, root);
			}

			var settings = new XmlWriterSettings { Indent = true, NewLineOnAttributes = false };
			//save to disk
			using (var writer = XmlWriter.Create(BasePath, settings))
			{
				doc.Save(writer);
				writer.Flush();
			}
		}

		#endregion 

		#region public properties

		public TranslationDictionaries Dictionaries
		{
			get
			{
				// Built once and cached, so later edits to the file are not seen; when no document
				// is found the empty dictionaries are cached as well.
				if (_dictionaries == null)
				{
					// create new dictionaries
					_dictionaries = new TranslationDictionaries();

					// get resource
					XmlDocument xmlDoc=GetXmlResources();
					if (xmlDoc != null)
					{
						var rootNode = XmlResources.GetFirstNodeByName(xmlDoc.ChildNodes, XmlResources.NODEROOT_NAME);

						var fAtt = rootNode.Attributes[XmlResources.FALLBACK_NAME];
						if (fAtt != null)
						{
							_fallbackLanguage = fAtt.Value;
						}
						// for each items
						foreach (XmlNode node in rootNode.ChildNodes)
						{
							// create new entry
							var entry = new TranslationEntry(node);

							// add entry into dictionaries
							_dictionaries.AddEntry(entry);
						}

						if (ReplaceCatalogue != null)
						{
							foreach (var rKVPair in ReplaceCatalogue)
							{
								_dictionaries.ReplaceValue(rKVPair.Key, rKVPair.Value);
							}
						}
					}
				}

				return _dictionaries;
			}
		}

		protected string BasePath  
		{
			get
			{
				return _basePath;
			}
		}

		protected Assembly Assembly
		{
			get
			{
				return _assembly;
			}
		}

		protected string EmbeddedResource 
		{
			get
			{
				return _ebeddedResource;
			}
		}
		#endregion

		#region construcors

		public XmlResourceManager(string basePath)
		{
			_basePath = basePath;
		}

		public XmlResourceManager(Assembly assembly, string ebeddedResource)
		{
			_assembly = assembly;
			_ebeddedResource = ebeddedResource;
		}
		#endregion

		#region overidden methods


		public override string GetString(string name, CultureInfo culture)
		{
			// A null culture means the current UI culture; e.g. "fr-CA" looks up "fr", then the
			// fallback language, and yields null if neither has the key.
			var value = Dictionaries.GetEntry(name, (culture ?? CultureInfo.CurrentUICulture).TwoLetterISOLanguageName);
			// if there is no value for the culture, fetch english value
			if (value == null)
			{
				value = Dictionaries.GetEntry(name, FallbackLanguage);
			}
			return value;
		}

		public override object GetObject(string name)
		{
			// The base single-argument GetString passes a null culture to the override above, so
			// the current UI culture applies.
			var o= GetString(name);
			 return o;
		}

		public override object GetObject(string name, CultureInfo culture)
		{
			return GetString(name, culture);
		}
		#endregion

		private XmlDocument GetXmlResources()
		{
			// An existing file path takes precedence over the embedded resource; the null
			// XmlResolver keeps external DTDs and entities from being fetched.
			if (BasePath!=null && File.Exists(BasePath))
			{
				XmlDocument result = new XmlDocument();
				result.XmlResolver = null;
				result.Load(BasePath);
				return result;
			}
			if (Assembly !=null && EmbeddedResource !=null)
			{
				using (var stream = Assembly.GetManifestResourceStream(EmbeddedResource))
				{
					if (stream != null)
					{
						XmlDocument result = new XmlDocument();
						result.XmlResolver = null;
						result.Load(stream);
						return result;
					}
				}
			}
			// With no source, Dictionaries stays empty and every lookup returns null.
			return null;
		}
	}
}
