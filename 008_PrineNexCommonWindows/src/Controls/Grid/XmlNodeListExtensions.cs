using System.Xml;

namespace PrineNex.Common.Windows.Controls.Grid
{
    /// <summary>
    /// Finds a child node of a node list by name.
    /// </summary>
    internal static class XmlNodeListExtensions
    {
        /// <summary>
        /// Returns the first element of the list with the given name, or null when there is none.
        /// </summary>
        public static XmlNode Item(this XmlNodeList nodes, string name)
        {
            foreach (XmlNode node in nodes)
            {
                if (node.NodeType == XmlNodeType.Element && node.Name == name)
                {
                    return node;
                }
            }
            return null;
        }
    }
}
