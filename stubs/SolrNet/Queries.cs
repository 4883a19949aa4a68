// Stands in for SolrNet 0.4's query types. Instead of being serialized for a Solr server, each query is evaluated on
// the in-memory documents. Fields behave as Solr string fields: a value matches the whole field value (case-insensitive);
// unquoted values may hold * wildcards; a multi-valued field matches when one of its values does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace SolrNet
{
    public interface ISolrQuery
    {
    }

    public abstract class AbstractSolrQuery : ISolrQuery
    {
        internal abstract bool Matches(object doc);

        public AbstractSolrQuery Not() { return new SolrNotQuery(this); }

        public static AbstractSolrQuery operator &(AbstractSolrQuery a, AbstractSolrQuery b) { return new SolrMultipleCriteriaQuery(new[] { a, b }, "AND"); }
        public static AbstractSolrQuery operator |(AbstractSolrQuery a, AbstractSolrQuery b) { return new SolrMultipleCriteriaQuery(new[] { a, b }, "OR"); }
        public static AbstractSolrQuery operator +(AbstractSolrQuery a, AbstractSolrQuery b) { return new SolrMultipleCriteriaQuery(new[] { a, b }, "OR"); }
        public static AbstractSolrQuery operator -(AbstractSolrQuery a, AbstractSolrQuery b) { return new SolrMultipleCriteriaQuery(new[] { a, b.Not() }, "AND"); }
        public static bool operator false(AbstractSolrQuery a) { return false; }
        public static bool operator true(AbstractSolrQuery a) { return false; }
    }

    public class SolrMultipleCriteriaQuery : AbstractSolrQuery
    {
        readonly IEnumerable<AbstractSolrQuery> queries;
        readonly string oper;

        public SolrMultipleCriteriaQuery(IEnumerable<AbstractSolrQuery> queries, string oper) { this.queries = queries; this.oper = oper; }

        internal override bool Matches(object doc)
        {
            return oper == "AND" ? queries.All(q => q.Matches(doc)) : queries.Any(q => q.Matches(doc));
        }
    }

    public class SolrNotQuery : AbstractSolrQuery
    {
        readonly AbstractSolrQuery query;

        public SolrNotQuery(AbstractSolrQuery query) { this.query = query; }

        internal override bool Matches(object doc) { return !query.Matches(doc); }
    }

    public class SolrQueryByField : AbstractSolrQuery
    {
        public SolrQueryByField(string fieldName, string fieldValue) { FieldName = fieldName; FieldValue = fieldValue; Quoted = true; }
        public string FieldName { get; private set; }
        public string FieldValue { get; private set; }
        public bool Quoted { get; set; }

        internal override bool Matches(object doc) { return Fields.Values(doc, FieldName).Any(v => Fields.ValueMatches(v, FieldValue, Quoted)); }
    }

    public class SolrQueryByRange<RT> : AbstractSolrQuery
    {
        public SolrQueryByRange(string fieldName, RT from, RT to) { FieldName = fieldName; From = from; To = to; }
        public string FieldName { get; private set; }
        public RT From { get; private set; }
        public RT To { get; private set; }

        internal override bool Matches(object doc) { return Fields.Values(doc, FieldName).Any(v => Fields.InRange(v, From, To)); }
    }

    public class SolrQueryInList : AbstractSolrQuery
    {
        public SolrQueryInList(string fieldName, IEnumerable<string> list) { FieldName = fieldName; List = list; }
        public string FieldName { get; private set; }
        public IEnumerable<string> List { get; private set; }

        internal override bool Matches(object doc) { return Fields.Values(doc, FieldName).Any(v => List.Any(s => Fields.ValueMatches(v, s, true))); }
    }

    public class SolrHasValueQuery : AbstractSolrQuery
    {
        public SolrHasValueQuery(string field) { Field = field; }
        public string Field { get; private set; }

        internal override bool Matches(object doc) { return Fields.Values(doc, Field).Any(); }
    }

    public enum CalculationAccuracy { Radius, BoundingBox }

    // {!geofilt} (Radius) or {!bbox} (BoundingBox) around a point; distance in km; the field holds "lat,lng".
    public class SolrQueryByDistance : AbstractSolrQuery
    {
        public SolrQueryByDistance(string fieldName, double pointLatitude, double pointLongitude, int distance, CalculationAccuracy accuracy)
        {
            FieldName = fieldName; PointLatitude = pointLatitude; PointLongitude = pointLongitude; Distance = distance; Accuracy = accuracy;
        }
        public string FieldName { get; private set; }
        public double PointLatitude { get; private set; }
        public double PointLongitude { get; private set; }
        public int Distance { get; private set; }
        public CalculationAccuracy Accuracy { get; private set; }

        internal override bool Matches(object doc)
        {
            const double earthRadius = 6371.009, rad = Math.PI / 180;
            foreach (var value in Fields.Values(doc, FieldName))
            {
                var point = Convert.ToString(value, CultureInfo.InvariantCulture).Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                double dLat = (point[0] - PointLatitude) * rad, dLng = (point[1] - PointLongitude) * rad;
                if (Accuracy == CalculationAccuracy.BoundingBox
                    ? Math.Abs(dLat) * earthRadius <= Distance && Math.Abs(dLng) * earthRadius * Math.Cos(PointLatitude * rad) <= Distance
                    : 2 * earthRadius * Math.Asin(Math.Sqrt(Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(PointLatitude * rad) * Math.Cos(point[0] * rad) * Math.Pow(Math.Sin(dLng / 2), 2))) <= Distance)
                    return true;
            }
            return false;
        }
    }

    // A query in Solr's syntax: *:*, field:value, field:"phrase", field:[a TO b] (* for an open end), (...),
    // AND / && , OR / || (also between bare terms), NOT / -term.
    public class SolrQuery : AbstractSolrQuery
    {
        public static readonly AbstractSolrQuery All = new SolrQuery("*:*");

        readonly string query;

        public SolrQuery(string query) { this.query = query; }

        internal override bool Matches(object doc)
        {
            var tokens = Regex.Matches(query, @"[()]|[^\s():]+:(""[^""]*""|\[[^\]]*\]|[^\s()]+)|\S+").Cast<Match>().Select(m => m.Value).ToList();
            int pos = 0;
            return Or(tokens, ref pos, doc);
        }

        static bool Or(List<string> tokens, ref int pos, object doc)
        {
            bool result = And(tokens, ref pos, doc);
            while (pos < tokens.Count && tokens[pos] != ")")
            {
                if (tokens[pos] == "OR" || tokens[pos] == "||")
                    pos++;
                result |= And(tokens, ref pos, doc);
            }
            return result;
        }

        /// <summary>
        /// AND binds tighter than OR here. Solr's standard parser applies no such precedence: it
        /// turns AND into required clauses and OR into optional ones, so a mixed chain can match
        /// other documents.
        /// </summary>
        static bool And(List<string> tokens, ref int pos, object doc)
        {
            bool result = Unary(tokens, ref pos, doc);
            while (pos < tokens.Count && (tokens[pos] == "AND" || tokens[pos] == "&&"))
            {
                pos++;
                result &= Unary(tokens, ref pos, doc);
            }
            return result;
        }

        static bool Unary(List<string> tokens, ref int pos, object doc)
        {
            string token = tokens[pos++];
            if (token == "NOT" || token == "!")
                return !Unary(tokens, ref pos, doc);
            if (token == "(")
            {
                bool result = Or(tokens, ref pos, doc);
                pos++;
                return result;
            }
            // A + or - prefix only keeps or negates its own clause here. In Solr it makes the
            // clause required or prohibited for the whole group, so "+a b" matches only documents
            // that hold a.
            if (token.StartsWith("-") || token.StartsWith("+"))
            {
                tokens[--pos] = token.Substring(1);
                return Unary(tokens, ref pos, doc) != token.StartsWith("-");
            }
            if (token == "*:*")
                return true;
            int colon = token.IndexOf(':');
            string field = token.Substring(0, colon), value = token.Substring(colon + 1);
            var values = Fields.Values(doc, field);
            if (value.StartsWith("["))
            {
                var bounds = value.Trim('[', ']').Split(new[] { " TO " }, StringSplitOptions.None);
                return values.Any(v => Fields.InRange(v, bounds[0].Trim(), bounds[1].Trim()));
            }
            bool quoted = value.StartsWith("\"");
            return values.Any(v => Fields.ValueMatches(v, value.Trim('"'), quoted));
        }
    }
}
