using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Resources;

namespace PrineNex.Common.Resources
{
	/// <summary>
	/// this writer will sort the entries at first
	/// </summary>
	public class XmlResourceWriter: IResourceWriter
	{

		FileStream fileStream;

		/// <summary>
		/// Only string resources are kept, with the last value per name winning. The byte[] and
		/// object overloads discard their input.
		/// </summary>
		Dictionary<string, string> dict = new Dictionary<string, string>();

		public XmlResourceWriter(FileStream stream)
		{
			this.fileStream = stream;
		}

		public void AddResource(string name, byte[] value)
		{
			
		}

		public void AddResource(string name, object value)
		{
			
		}

		public void AddResource(string name, string value)
		{
			if (!dict.ContainsKey(name))
			{
				dict.Add(name,value);
			}
			else
			{
				dict[name] = value;
			}
		}

		/// <summary>
		/// All writing happens here, not in Generate or Dispose. The stream must be readable,
		/// writable and seekable. With no strings, the file is closed unchanged.
		/// </summary>
		public void Close()
		{
			if (dict.Keys.Count == 0)
			{
				fileStream.Close();
				return;
			}
			// we try to alter an exisiting ressource file
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			// The existing file is loaded into memory before the stream is truncated, so its
			// entries are written back with the new ones. SetLength(0) also moves the position to
			// 0, so Save writes from the start.
			if (fileStream.Length > 0)
			{
				// load existing xml file
				doc.Load(fileStream);
			}
			else
			{
				// its new, create header.
				XmlResources.CreateXmlHeader(doc);
			}
			// great all previous entries are lossed
			fileStream.SetLength(0);

			// get the root 
			XmlNode root=XmlResources.GetFirstNodeByName(doc.ChildNodes,XmlResources.NODEROOT_NAME);

			// replace all 
			foreach (var keyValuePair in dict)
			{
				// create new translation entry
				var t = new TranslationEntry(keyValuePair.Key, new[] { new TranslationValue(keyValuePair.Value, "en") });
				// An entry of the file with the same key is replaced; its other languages are kept.
				foreach (var old in root.ChildNodes.Cast<XmlNode>().Where(n => n.Attributes[XmlResources.ATTRIBUTEKEY_NAME].Value == keyValuePair.Key).ToList())
				{
					t.Translations.AddRange(new TranslationEntry(old).Translations.Where(v => v.Language != "en"));
					root.RemoveChild(old);
				}
				// New and replaced entries go after those loaded from the existing file, and the
				// written value is under language "en".
				t.AddToXmlDocument(doc, root);
			}

			// save doc
			doc.Save(fileStream);
			
			// close filestream
			fileStream.Close();
		}

		public void Generate()
		{
		}

		public void Dispose()
		{
			
		}
	}
}
