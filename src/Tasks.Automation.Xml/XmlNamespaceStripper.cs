using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Tasks.Automation.Xml
{
    /// <summary>
    /// Removes namespaces from an Xml document
    /// </summary>
    public static class XmlNamespaceStripper
    {
        /// <summary>
        /// Strips the xmlns declarations and the element and attribute prefixes, keeping local names, values and structure
        /// </summary>
        /// <param name="xml">Xml content</param>
        /// <returns>Xml document without namespaces</returns>
        public static XmlDocument StripNamespace(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // Only the root is kept: the declaration and any comment or processing instruction
            // outside it are lost.
            doc.LoadXml(Strip(XDocument.Parse(xml).Root).ToString(SaveOptions.DisableFormatting));
            return doc;
        }

        private static XElement Strip(XElement element)
        {
            // Two attributes with the same local name in different namespaces collide here and
            // throw.
            return new XElement(element.Name.LocalName,
                element.Attributes().Where(a => !a.IsNamespaceDeclaration).Select(a => new XAttribute(a.Name.LocalName, a.Value)),
                element.Nodes().Select(n => n is XElement child ? Strip(child) : n));
        }
    }
}
