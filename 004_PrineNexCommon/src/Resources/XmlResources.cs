using System.Collections.Generic;
using System.Xml;

namespace PrineNex.Common.Resources
{
	/// <summary>
	///     Xml helper class.
	/// </summary>
	public static class XmlResources
	{
		/// <summary>
		/// Name of the node value name.
		/// </summary>
		public static string NODEVALUE_NAME = "value";
		/// <summary>
		/// name of the node entry name.
		/// </summary>
		public static string NODEENTRY_NAME = "entry";

		public static string ATTRIBUTELANGUANGE_NAME = "language";

		public static string ATTRIBUTEKEY_NAME = "key";
		/// <summary>
		/// name of the xml root.
		/// </summary>
		public static string NODEROOT_NAME = "translations";

		public static string FALLBACK_NAME = "fallback";

		public static XmlNode GetFirstNodeByName(XmlNodeList nodes, string name)
		{
			foreach (var node in nodes)
			{
				// The XML declaration is skipped and names compare case-insensitively. Returns
				// null when nothing matches.
				if (node as XmlDeclaration == null)
				{
					var node2 = (XmlNode)node;
					if (node2.Name.ToLower() == name.ToLower())
					{
						return node2;
					}
				}
			}
			// error
			return null;
		}

		public static XmlNode GetFirstNodeByAttribute(XmlNodeList nodes, string attribute, string attributeValue)
		{
			// Every node in the list must be an element, or the cast throws InvalidCastException.
			// The attribute name is matched exactly and its value case-insensitively.
			foreach (XmlElement element in nodes)
			{
				if ((element.Attributes[attribute] != null) && (element.Attributes[attribute].Value.ToLower() == attributeValue.ToLower()))
				{
					return element;
				}
			}
			return null;
		}

		/// <summary>
		/// create the xml header in a xml document
		/// </summary>
		/// <param name="doc">the destination xml document.</param>
		/// <returns>the xml root node.</returns>
		public static XmlNode CreateXmlHeader(XmlDocument doc)
		{
			XmlDeclaration newNode = doc.CreateXmlDeclaration("1.0", "utf-8", "");
			XmlElement root = doc.CreateElement(NODEROOT_NAME);
			// The declaration is appended first because it must come before the root element.
			doc.AppendChild(newNode);
			doc.AppendChild(root);
			return root;
		}

		public static void GetResourceInfosFromFilename(string filename, out string basename, out string lang)
		{
			basename = string.Empty;
			lang = string.Empty;
			// "strings.de.xml" gives "strings" and "de". "strings.xml" or a name without dots
			// gives language "en". "a.b.c.xml" gives "a" and "b".
			var proteens = filename.Split('.');
			if (proteens.Length > 2)
			{
				basename = proteens[0];
				lang = proteens[1];
			}
			else
			{
				basename = proteens[0];
				lang = "en";
			}
		}

		public static void AddNewValueNode(XmlDocument doc, XmlNode node, IList<TranslationValue> values)
		{
			// here, write values as childs of node

			foreach (var value in values)
			{
				// create new node
				var newNode = doc.CreateElement(NODEVALUE_NAME);

				// create new attribute
				var att = doc.CreateAttribute(ATTRIBUTELANGUANGE_NAME);
				att.Value = value.Language.ToString();

				// append attribute to node
				newNode.Attributes.Append(att);

				newNode.AppendChild(doc.CreateTextNode(value.Value));

				// append new node to xml document
				node.AppendChild(newNode);
			}
		}

		/// <summary>
		/// The returned node is not attached to the document, so the caller must append it.
		/// </summary>
		public static XmlNode CreateEntryNode(XmlDocument doc, string keyValue, IList<TranslationValue> values)
		{
			// crate new node
			var newNode = doc.CreateElement(NODEENTRY_NAME);

			// create new key attribute
			var att = doc.CreateAttribute(ATTRIBUTEKEY_NAME);
			att.Value = keyValue;
			// attribute ot node
			newNode.Attributes.Append(att);

			// add new value child to xml document
			AddNewValueNode(doc, newNode, values);
			return newNode;
		}
	}
}
