// Stand-in for Windows Workflow Foundation 4: the builder writer that ActivityXamlServices.CreateBuilderWriter hands out.
// Mono's XamlXmlWriter drops the member element of read-only collections and writes values as element text that its own
// reader rejects, so this writer collects the node stream and writes the XAML itself into the inner writer's XML output:
// simple values as attributes, objects and collections as member elements.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xaml;
using System.Xml;

namespace System.Activities.XamlIntegration
{
    /// <summary>
    /// WF's builder writer rewrites an ActivityBuilder as an Activity root with x:Class and
    /// x:Members. This stub writes each object under its own type name, so an ActivityBuilder comes
    /// out as an ActivityBuilder element.
    /// </summary>
    internal class XamlBuilderWriter : XamlWriter
    {
        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

        private class ObjectNode
        {
            public XamlType Type;
            public bool IsRetrieved;
            public readonly List<KeyValuePair<XamlMember, List<object>>> Members = new List<KeyValuePair<XamlMember, List<object>>>();
        }

        private readonly XamlWriter inner;
        private readonly Stack<ObjectNode> objects = new Stack<ObjectNode>();
        private readonly Stack<List<object>> members = new Stack<List<object>>();
        private readonly Dictionary<string, string> prefixes = new Dictionary<string, string>();
        private ObjectNode root;

        public XamlBuilderWriter(XamlWriter inner)
        {
            this.inner = inner;
        }

        private readonly XamlSchemaContext schemaContext = ActivityXamlSchemaContext.Create();

        public override XamlSchemaContext SchemaContext { get { return schemaContext; } }

        public override void WriteNamespace(NamespaceDeclaration namespaceDeclaration)
        {
            if (!prefixes.ContainsKey(namespaceDeclaration.Namespace) && !prefixes.ContainsValue(namespaceDeclaration.Prefix))
            {
                prefixes[namespaceDeclaration.Namespace] = namespaceDeclaration.Prefix;
            }
        }

        public override void WriteStartObject(XamlType type)
        {
            Push(new ObjectNode { Type = type });
        }

        public override void WriteGetObject()
        {
            Push(new ObjectNode { IsRetrieved = true });
        }

        private void Push(ObjectNode node)
        {
            if (members.Count > 0)
            {
                members.Peek().Add(node);
            }
            else
            {
                root = node;
            }
            objects.Push(node);
        }

        public override void WriteEndObject()
        {
            objects.Pop();
            if (objects.Count == 0)
            {
                Save();
            }
        }

        public override void WriteStartMember(XamlMember member)
        {
            var content = new List<object>();
            objects.Peek().Members.Add(new KeyValuePair<XamlMember, List<object>>(member, content));
            members.Push(content);
        }

        public override void WriteEndMember()
        {
            members.Pop();
        }

        public override void WriteValue(object value)
        {
            members.Peek().Add(value);
        }

        /// <summary>
        /// The XAML goes straight into an XmlWriter field that is found by reflection in the inner
        /// writer. An inner writer without such a field throws. WF's builder writer passes XAML
        /// nodes on to any inner XamlWriter.
        /// </summary>
        private void Save()
        {
            FieldInfo field = inner.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).FirstOrDefault(f => typeof(XmlWriter).IsAssignableFrom(f.FieldType));
            if (field == null)
            {
                throw new NotSupportedException("The builder writer writes only into a XamlXmlWriter.");
            }
            XmlWriter xml = (XmlWriter)field.GetValue(inner);
            WriteObject(xml, root, true);
            xml.Flush();
        }

        private string Prefix(string xamlNamespace)
        {
            if (!prefixes.TryGetValue(xamlNamespace, out string prefix))
            {
                prefix = "p" + prefixes.Count;
                prefixes[xamlNamespace] = prefix;
            }
            return prefix;
        }

        private string TypeName(XamlType type)
        {
            string prefix = Prefix(type.PreferredXamlNamespace);
            string name = (prefix.Length == 0 ? "" : prefix + ":") + type.Name;
            return type.TypeArguments == null ? name : name + "(" + string.Join(", ", type.TypeArguments.Select(TypeName)) + ")";
        }

        private static bool IsNull(object value)
        {
            return value is ObjectNode node && node.Type != null && node.Type.UnderlyingType == typeof(System.Windows.Markup.NullExtension);
        }

        private void WriteObject(XmlWriter xml, ObjectNode node, bool isRoot)
        {
            xml.WriteStartElement(Prefix(node.Type.PreferredXamlNamespace), node.Type.Name, node.Type.PreferredXamlNamespace);
            if (isRoot)
            {
                foreach (var declared in CollectNamespaces(node).Distinct())
                {
                    string prefix = Prefix(declared);
                    xml.WriteAttributeString(prefix.Length == 0 ? null : "xmlns", prefix.Length == 0 ? "xmlns" : prefix, null, declared);
                }
            }
            if (node.Type.TypeArguments != null)
            {
                xml.WriteAttributeString("x", "TypeArguments", XamlNamespace, string.Join(", ", node.Type.TypeArguments.Select(TypeName)));
            }
            var complex = new List<KeyValuePair<XamlMember, List<object>>>();
            foreach (var member in node.Members.Where(m => !(m.Value.Count == 1 && IsNull(m.Value[0]))).GroupBy(m => m.Key.Name).Select(g => g.First()))
            {
                if (member.Value.Count == 1 && member.Value[0] is string text && member.Key != XamlLanguage.Initialization && member.Key != XamlLanguage.PositionalParameters)
                {
                    if (member.Key.IsDirective)
                    {
                        xml.WriteAttributeString("x", member.Key.Name, XamlNamespace, text);
                    }
                    else
                    {
                        xml.WriteAttributeString(member.Key.Name, member.Key.Type.UnderlyingType == typeof(Type) ? "{x:Type " + text + "}" : text);
                    }
                }
                else
                {
                    complex.Add(member);
                }
            }
            foreach (var member in complex)
            {
                bool isElement = member.Key.IsDirective;
                if (!isElement)
                {
                    XamlType declaring = member.Key.DeclaringType;
                    xml.WriteStartElement(Prefix(declaring.PreferredXamlNamespace), declaring.Name + "." + member.Key.Name, declaring.PreferredXamlNamespace);
                }
                WriteContent(xml, member.Value);
                if (!isElement)
                {
                    xml.WriteEndElement();
                }
            }
            xml.WriteEndElement();
        }

        private void WriteContent(XmlWriter xml, List<object> content)
        {
            foreach (object item in content)
            {
                if (item is ObjectNode child && child.IsRetrieved)
                {
                    foreach (var member in child.Members)
                    {
                        WriteContent(xml, member.Value);
                    }
                }
                else if (item is ObjectNode node)
                {
                    WriteObject(xml, node, false);
                }
                else
                {
                    xml.WriteString(item.ToString());
                }
            }
        }

        private IEnumerable<string> CollectNamespaces(ObjectNode node)
        {
            if (node.Type != null)
            {
                yield return node.Type.PreferredXamlNamespace;
                foreach (var argument in node.Type.TypeArguments ?? new XamlType[0])
                {
                    yield return argument.PreferredXamlNamespace;
                }
            }
            foreach (var member in node.Members)
            {
                if (!member.Key.IsDirective && member.Value.Any(v => v is ObjectNode))
                {
                    yield return member.Key.DeclaringType.PreferredXamlNamespace;
                }
                foreach (var child in member.Value.OfType<ObjectNode>())
                {
                    foreach (string declared in CollectNamespaces(child))
                    {
                        yield return declared;
                    }
                }
            }
        }
    }
}
