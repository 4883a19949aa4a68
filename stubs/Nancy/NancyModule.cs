// Stands in for Nancy's NancyModule, NancyContext, Request, Response, DynamicDictionary and ResponseExtensions:
// a module registers routes ("/", "/{name}", "/{name*}") in its constructor; the host makes a new module per request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Nancy.IO;

namespace Nancy
{
    public abstract class NancyModule
    {
        internal readonly List<Tuple<string, Regex, Func<dynamic, object>>> Routes = new List<Tuple<string, Regex, Func<dynamic, object>>>();

        public NancyContext Context { get; set; }

        public Request Request
        {
            get { return Context == null ? null : Context.Request; }
        }

        public void Get(string path, Func<dynamic, object> action) { AddRoute("GET", path, action); }

        public void Post(string path, Func<dynamic, object> action) { AddRoute("POST", path, action); }

        public void Put(string path, Func<dynamic, object> action) { AddRoute("PUT", path, action); }

        public void Delete(string path, Func<dynamic, object> action) { AddRoute("DELETE", path, action); }

        /// <summary>
        /// Only {name} and {name*} captures are understood; Nancy's own syntax for optional,
        /// default-valued or constrained segments, such as {id:int}, is matched here as literal
        /// text.
        /// </summary>
        private void AddRoute(string method, string path, Func<dynamic, object> action)
        {
            //{name*} takes the rest of the path, {name} one segment
            string pattern = string.Concat(Regex.Split(path, @"(\{\w+\*?\})").Select(part => !part.StartsWith("{") ? Regex.Escape(part) :
                "(?<" + part.Trim('{', '}', '*') + ">" + (part.EndsWith("*}") ? ".+" : "[^/]+") + ")"));
            Routes.Add(Tuple.Create(method, new Regex("^" + pattern + "$", RegexOptions.IgnoreCase), action));
        }
    }

    public class NancyContext
    {
        public Request Request { get; set; }

        public Response Response { get; set; }
    }

    public class Request
    {
        public Request(string method, string path, DynamicDictionary query, RequestStream body, string contentType)
        {
            Method = method;
            Path = path;
            Query = query;
            Body = body;
            ContentType = contentType;
        }

        public string Method { get; private set; }

        public string Path { get; private set; }

        public DynamicDictionary Query { get; private set; }

        public RequestStream Body { get; private set; }

        public string ContentType { get; private set; }
    }

    public class DynamicDictionary
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        //name=value pairs of a query string or a form body
        public static DynamicDictionary FromQueryString(string query)
        {
            var dictionary = new DynamicDictionary();
            foreach (var pair in (query ?? string.Empty).TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split(new[] { '=' }, 2);
                dictionary.values[Decode(parts[0])] = parts.Length > 1 ? Decode(parts[1]) : string.Empty;
            }
            return dictionary;
        }

        private static string Decode(string value)
        {
            return Uri.UnescapeDataString(value.Replace('+', ' '));
        }

        public ICollection<string> Keys
        {
            get { return values.Keys; }
        }

        /// <summary>
        /// A missing name gives null here, while Nancy's DynamicDictionary returns a value object
        /// whose HasValue is false.
        /// </summary>
        public string this[string name]
        {
            get { string value; return values.TryGetValue(name, out value) ? value : null; }
            set { values[name] = value; }
        }
    }

    public class Response
    {
        public Response()
        {
            StatusCode = 200;
            ContentType = "text/html";
            Contents = stream => { };
        }

        /// <summary>
        /// An int here, where Nancy's Response uses its HttpStatusCode enum.
        /// </summary>
        public int StatusCode { get; set; }

        public string ContentType { get; set; }

        public Action<Stream> Contents { get; set; }

        public static implicit operator Response(string contents)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(contents ?? string.Empty);
            return new Response { ContentType = "text/html; charset=utf-8", Contents = stream => stream.Write(bytes, 0, bytes.Length) };
        }
    }

    public static class ResponseExtensions
    {
        public static Response WithContentType(this Response response, string contentType)
        {
            response.ContentType = contentType;
            return response;
        }

        public static Response WithStatusCode(this Response response, int statusCode)
        {
            response.StatusCode = statusCode;
            return response;
        }
    }
}

namespace Nancy.IO
{
    //the request body, kept in memory so that it can be read more than once
    public class RequestStream : MemoryStream
    {
        public RequestStream(byte[] body) : base(body, false)
        {
        }
    }
}

namespace Nancy.Extensions
{
    public static class StreamExtensions
    {
        public static string AsString(this Stream stream, Encoding encoding = null)
        {
            long position = stream.Position;
            stream.Position = 0;
            string text = new StreamReader(stream, encoding ?? Encoding.UTF8).ReadToEnd();
            stream.Position = position;
            return text;
        }
    }
}
