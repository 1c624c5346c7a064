using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace TalleRex.Templates
{
    /// <summary>
    /// Evaluates the panel's mail and letter templates (the Mail Templates of Migrations 4xxx and the users' own):
    /// #Name# and #Name.Member.Member# are replaced by the value of that item (a name a template does not know, such as
    /// a colour in its CSS, stays as written); &lt;ad:if test="#path#"&gt;...&lt;ad:else&gt;...&lt;/ad:if&gt; keeps the first part
    /// when the value is true, non-empty or non-zero; &lt;ad:foreach collection="#path#" var="x" index="i"&gt;...&lt;/ad:foreach&gt;
    /// repeats its part for each element, with x and i as items inside it. Names are matched without regard to case.
    /// </summary>
    public class Template
    {
        private static readonly Regex TagPattern = new Regex(@"<ad:(if|foreach)\b([^>]*)>|<ad:else\s*/?>|</ad:(if|foreach)\s*>",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private static readonly Regex AttributePattern = new Regex(@"(\w+)\s*=\s*""([^""]*)""", RegexOptions.Compiled);

        private static readonly Regex ValuePattern = new Regex(@"#([A-Za-z_]\w*(?:\.[A-Za-z_]\w*)*)#", RegexOptions.Compiled);

        private readonly List<Node> _nodes;

        public Template(string text)
        {
            int position = 0;
            _nodes = Parse(text ?? string.Empty, ref position, null);
        }

        public string Evaluate(IDictionary items)
        {
            var scope = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            if (items != null)
            {
                foreach (DictionaryEntry item in items)
                {
                    scope[Convert.ToString(item.Key, CultureInfo.InvariantCulture)] = item.Value;
                }
            }

            var output = new StringBuilder();
            Write(_nodes, scope, output);
            return output.ToString();
        }

        private abstract class Node
        {
        }

        private sealed class TextNode : Node
        {
            public string Text;
        }

        private sealed class IfNode : Node
        {
            public string Test;
            public List<Node> Then = new List<Node>();
            public List<Node> Else = new List<Node>();
        }

        private sealed class ForeachNode : Node
        {
            public string Collection;
            public string Variable;
            public string Index;
            public List<Node> Body = new List<Node>();
        }

        /// <summary>
        /// The nodes up to the closing tag of the statement being read (closing: "if" or "foreach"; null at the top).
        /// An &lt;ad:else&gt; ends the then-part of the innermost if.
        /// </summary>
        private static List<Node> Parse(string text, ref int position, IfNode openIf)
        {
            var nodes = new List<Node>();
            List<Node> target = nodes;

            while (position < text.Length)
            {
                Match tag = TagPattern.Match(text, position);
                if (!tag.Success)
                {
                    target.Add(new TextNode { Text = text.Substring(position) });
                    position = text.Length;
                    break;
                }

                if (tag.Index > position)
                {
                    target.Add(new TextNode { Text = text.Substring(position, tag.Index - position) });
                }

                position = tag.Index + tag.Length;

                if (tag.Groups[3].Success)
                {
                    // a closing tag ends the statement being read
                    return nodes;
                }

                if (tag.Groups[1].Success)
                {
                    Dictionary<string, string> attributes = ReadAttributes(tag.Groups[2].Value);
                    if (string.Equals(tag.Groups[1].Value, "if", StringComparison.OrdinalIgnoreCase))
                    {
                        var node = new IfNode { Test = Path(attributes, "test") };
                        List<Node> parts = Parse(text, ref position, node);
                        node.Then.InsertRange(0, parts);
                        target.Add(node);
                    }
                    else
                    {
                        var node = new ForeachNode
                        {
                            Collection = Path(attributes, "collection"),
                            Variable = attributes.TryGetValue("var", out string variable) ? variable : null,
                            Index = attributes.TryGetValue("index", out string index) ? index : null
                        };
                        node.Body = Parse(text, ref position, null);
                        target.Add(node);
                    }
                }
                else if (openIf != null && target == nodes)
                {
                    // <ad:else>: what follows up to </ad:if> is the else-part
                    target = openIf.Else;
                }
            }

            return nodes;
        }

        private static Dictionary<string, string> ReadAttributes(string text)
        {
            var attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match attribute in AttributePattern.Matches(text))
            {
                attributes[attribute.Groups[1].Value] = attribute.Groups[2].Value;
            }

            return attributes;
        }

        private static string Path(Dictionary<string, string> attributes, string name)
        {
            return attributes.TryGetValue(name, out string value) ? value.Trim().Trim('#') : null;
        }

        private static void Write(List<Node> nodes, Dictionary<string, object> scope, StringBuilder output)
        {
            foreach (Node node in nodes)
            {
                switch (node)
                {
                    case TextNode text:
                        output.Append(ValuePattern.Replace(text.Text, match =>
                            TryResolve(match.Groups[1].Value, scope, out object value) ? Format(value) : match.Value));
                        break;

                    case IfNode ifNode:
                        TryResolve(ifNode.Test, scope, out object test);
                        Write(IsTrue(test) ? ifNode.Then : ifNode.Else, scope, output);
                        break;

                    case ForeachNode foreachNode:
                        TryResolve(foreachNode.Collection, scope, out object collection);
                        if (collection is IEnumerable elements && !(collection is string))
                        {
                            int index = 0;
                            foreach (object element in elements)
                            {
                                var inner = new Dictionary<string, object>(scope, StringComparer.OrdinalIgnoreCase);
                                if (!string.IsNullOrEmpty(foreachNode.Variable))
                                {
                                    inner[foreachNode.Variable] = element;
                                }

                                if (!string.IsNullOrEmpty(foreachNode.Index))
                                {
                                    inner[foreachNode.Index] = index;
                                }

                                Write(foreachNode.Body, inner, output);
                                index++;
                            }
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// The value of a path; false when its first name is no item (the text is then left as written).
        /// </summary>
        private static bool TryResolve(string path, Dictionary<string, object> scope, out object value)
        {
            value = null;
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            string[] names = path.Split('.');
            if (!scope.TryGetValue(names[0], out value))
            {
                return false;
            }

            for (int i = 1; i < names.Length && value != null; i++)
            {
                value = Member(value, names[i]);
            }

            return true;
        }

        private static object Member(object target, string name)
        {
            if (target is IDictionary dictionary)
            {
                foreach (DictionaryEntry entry in dictionary)
                {
                    if (string.Equals(Convert.ToString(entry.Key, CultureInfo.InvariantCulture), name, StringComparison.OrdinalIgnoreCase))
                    {
                        return entry.Value;
                    }
                }
            }

            // the member of that exact name, else the first of that name in another case (a class may hold both)
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
            PropertyInfo[] properties = target.GetType().GetProperties(flags);
            PropertyInfo property = properties.FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0)
                ?? properties.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase) && p.GetIndexParameters().Length == 0);
            if (property != null)
            {
                return property.GetValue(target);
            }

            return target.GetType().GetField(name, flags | BindingFlags.IgnoreCase)?.GetValue(target);
        }

        private static bool IsTrue(object value)
        {
            switch (value)
            {
                case null:
                    return false;
                case bool flag:
                    return flag;
                case string text:
                    return text.Length > 0 && !string.Equals(text, "false", StringComparison.OrdinalIgnoreCase);
                case ICollection collection:
                    return collection.Count > 0;
                case IConvertible number when number.GetTypeCode() >= TypeCode.SByte && number.GetTypeCode() <= TypeCode.Decimal:
                    return Convert.ToDecimal(number, CultureInfo.InvariantCulture) != 0;
                default:
                    return true;
            }
        }

        private static string Format(object value)
        {
            return value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
        }
    }
}
