/*
 * Pairs one language code with one translated string and maps it to and from a <value
 * language="..."> element whose text is the translation.
 */
using System.Globalization;
using System.Xml;

namespace PrineNex.Common.Resources
{
	/// <summary>
	///     language => value
	///     for one key, several languages
	/// </summary>
	public class TranslationValue
	{
		public string Language { get; set;}

		public string Value { get; set; }

		public TranslationValue(XmlNode node)
		{
			Language = node.Attributes[XmlResources.ATTRIBUTELANGUANGE_NAME].Value;
			// An element with no children, such as <value language="fr"/>, reads as an empty
			// string rather than null.
			Value = node.ChildNodes.Count > 0 ? node.ChildNodes[0].Value : string.Empty;
		}
		public void AddToXmlDocument(XmlDocument doc, XmlElement element)
		{
			XmlElement node = doc.CreateElement(XmlResources.NODEVALUE_NAME);

			var att = doc.CreateAttribute(XmlResources.ATTRIBUTELANGUANGE_NAME);
			att.Value = Language;
			node.Attributes.Append(att);

			node.AppendChild(doc.CreateTextNode(Value));
			element.AppendChild(node);
		}

		#region ctor

		/// <summary>
		/// Keeps only the two-letter code, so a "de-AT" culture is stored as "de".
		/// </summary>
		public TranslationValue(string value, CultureInfo language)
			: this(value, language.TwoLetterISOLanguageName)
		{
		}

		public TranslationValue(string value, string language)
		{
			Language = language;
			Value = value;
		}

		#endregion 
	}
}
