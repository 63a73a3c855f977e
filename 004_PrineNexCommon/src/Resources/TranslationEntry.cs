/*
 * Represents one translation key with its values in several languages and converts it to and from
 * XML shaped like <entry key="welcome"><value language="fr">Bienvenue</value></entry>. The XmlNode
 * constructor turns every child node into a TranslationValue, and AddToXmlDocument writes the same
 * shape back, appending the entry as the last child of the given root.
 */
using System.Collections.Generic;
using System.Xml;

namespace PrineNex.Common.Resources
{
	/// <summary>
	///     key=>value, several language.
	///     ex: "welcome" => <see cref="TranslationValue(string,string)" />("en","welcome"), <see
	///         cref="TranslationValue(string,string)" />("fr","welcome"), ...
	/// </summary>
	public class TranslationEntry
	{
		public string Key { get; private set; }

		public List<TranslationValue> Translations
		{
			get { return _translations; }
		}

		private readonly List<TranslationValue> _translations = new List<TranslationValue>();

		public TranslationEntry(XmlNode node)
		{
			Key = node.Attributes[XmlResources.ATTRIBUTEKEY_NAME].Value;
			// Each child node must carry a language attribute, as read by the TranslationValue
			// constructor.
			foreach (XmlNode childNode in node.ChildNodes)
			{
				_translations.Add(new TranslationValue(childNode));
			}
		}

		public TranslationEntry(string key, TranslationValue[] translationsValues)
		{
			Key = key;
			Translations.AddRange(translationsValues);
		}

		public void AddToXmlDocument(XmlDocument doc, XmlNode root)
		{
			XmlElement node = doc.CreateElement(XmlResources.NODEENTRY_NAME);

			var att = doc.CreateAttribute(XmlResources.ATTRIBUTEKEY_NAME);
			att.Value = Key;
			node.Attributes.Append(att);

			foreach (var translation in Translations)
			{
				translation.AddToXmlDocument(doc, node);
			}

			// finally add node into xml document
			root.AppendChild(node);
		}

		#region Constructor

		public TranslationEntry(string key, IEnumerable<TranslationValue> values)
			: this(key)
		{
			_translations.AddRange(values);
		}

		public TranslationEntry(string key)
		{
			// Replaces the list from the field initializer; the values constructor then fills this
			// new list.
			_translations = new List<TranslationValue>();
			Key = key;
		}

		#endregion
	}
}
