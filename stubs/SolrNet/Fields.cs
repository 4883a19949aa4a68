// Stands in for SolrNet 0.4's mapping attributes and for how the Solr server compares field values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using SolrNet.Attributes;

namespace SolrNet.Attributes
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class SolrFieldAttribute : Attribute
    {
        public SolrFieldAttribute(string fieldName) { FieldName = fieldName; }
        public string FieldName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class SolrUniqueKeyAttribute : SolrFieldAttribute
    {
        public SolrUniqueKeyAttribute(string fieldName) : base(fieldName) { }
    }
}

namespace SolrNet
{
    static class Fields
    {
        static string Name(PropertyInfo p)
        {
            var attribute = p.GetCustomAttribute<SolrFieldAttribute>();
            return attribute == null ? null : attribute.FieldName;
        }

        static PropertyInfo Property(Type type, string field)
        {
            return type.GetProperties().FirstOrDefault(p => Name(p) == field);
        }

        public static PropertyInfo UniqueKey(Type type)
        {
            return type.GetProperties().First(p => p.GetCustomAttribute<SolrUniqueKeyAttribute>() != null);
        }

        // The values a document holds in a field: none when unset, each item of a collection.
        public static IEnumerable<object> Values(object doc, string field)
        {
            var p = Property(doc.GetType(), field);
            var value = p == null ? null : p.GetValue(doc);
            if (value == null)
                return new object[0];
            return value is IEnumerable && !(value is string) ? ((IEnumerable)value).Cast<object>() : new[] { value };
        }

        static string Text(object value)
        {
            return value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'") : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static bool ValueMatches(object value, string term, bool quoted)
        {
            // Matching, wildcards included, ignores case here; Solr matches a string field
            // exactly, case included.
            if (!quoted && term.Contains("*"))
                return Regex.IsMatch(Text(value), "^" + Regex.Escape(term).Replace(@"\*", ".*") + "$", RegexOptions.IgnoreCase);
            return string.Equals(Text(value), term, StringComparison.OrdinalIgnoreCase);
        }

        // Numbers compare as numbers, everything else (dates as yyyy-MM-ddTHH:mm:ssZ) as text.
        public static int Compare(object a, object b)
        {
            // Whether two values compare as numbers depends here on both of them parsing as
            // numbers. Solr decides by the field's type, so a string field orders "10" before "9".
            double x, y;
            if (double.TryParse(Text(a), NumberStyles.Float, CultureInfo.InvariantCulture, out x) && double.TryParse(Text(b), NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                return x.CompareTo(y);
            return string.CompareOrdinal(Text(a), Text(b));
        }

        public static bool InRange(object value, object from, object to)
        {
            return (Text(from) == "*" || Compare(value, from) >= 0) && (Text(to) == "*" || Compare(value, to) <= 0);
        }

        // A copy of the document holding only the listed fields (Solr's fl).
        public static T Project<T>(T doc, ICollection<string> fields)
        {
            var copy = Activator.CreateInstance<T>();
            foreach (var field in fields)
            {
                var p = Property(typeof(T), field);
                if (p != null)
                    p.SetValue(copy, p.GetValue(doc));
            }
            return copy;
        }
    }
}
