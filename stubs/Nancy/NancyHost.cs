// Stands in for Nancy.Hosting.Self's NancyHost: an HttpListener on the base URIs; each request goes to a new instance of
// the first loaded NancyModule type with a matching route, on its own thread (a module may wait for the flow to answer).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using Nancy.IO;

namespace Nancy.Hosting.Self
{
    public class NancyHost : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        private readonly Uri[] baseUris;

        private List<Type> moduleTypes;

        public NancyHost(params Uri[] baseUris)
        {
            this.baseUris = baseUris.Select(u => u.AbsoluteUri.EndsWith("/") ? u : new Uri(u.AbsoluteUri + "/")).ToArray();
            foreach (Uri uri in this.baseUris)
            {
                listener.Prefixes.Add(uri.AbsoluteUri);
            }
        }

        public void Start()
        {
            moduleTypes = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.Name == "Nancy")).SelectMany(LoadableTypes)
                .Where(t => typeof(NancyModule).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null).ToList();
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            if (listener.IsListening)
            {
                listener.Stop();
            }
        }

        public void Dispose()
        {
            Stop();
            listener.Close();
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext httpContext;
                try
                {
                    httpContext = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                new Thread(() => Handle(httpContext)) { IsBackground = true }.Start();
            }
        }

        private void Handle(HttpListenerContext httpContext)
        {
            HttpListenerRequest httpRequest = httpContext.Request;
            Response response;
            try
            {
                var body = new MemoryStream();
                httpRequest.InputStream.CopyTo(body);
                Uri baseUri = baseUris.FirstOrDefault(u => httpRequest.Url.AbsolutePath.StartsWith(u.AbsolutePath)) ?? baseUris[0];
                string path = "/" + httpRequest.Url.AbsolutePath.Substring(baseUri.AbsolutePath.Length);
                var context = new NancyContext
                {
                    Request = new Request(httpRequest.HttpMethod, path, DynamicDictionary.FromQueryString(httpRequest.Url.Query),
                        new RequestStream(body.ToArray()), httpRequest.ContentType)
                };
                response = Dispatch(context);
            }
            catch (Exception ex)
            {
                response = ex.ToString();
                response.StatusCode = 500;
            }

            HttpListenerResponse httpResponse = httpContext.Response;
            httpResponse.StatusCode = response.StatusCode;
            httpResponse.ContentType = response.ContentType;
            response.Contents(httpResponse.OutputStream);
            httpResponse.Close();
        }

        /// <summary>
        /// Module types are tried in load order and the first route whose pattern matches wins,
        /// whereas Nancy's route resolver scores the candidate routes of all modules and picks the
        /// best match.
        /// </summary>
        private Response Dispatch(NancyContext context)
        {
            foreach (Type moduleType in moduleTypes)
            {
                var module = (NancyModule)Activator.CreateInstance(moduleType);
                module.Context = context;
                foreach (var route in module.Routes.Where(r => r.Item1 == context.Request.Method.ToUpper()))
                {
                    var match = route.Item2.Match(context.Request.Path);
                    if (match.Success)
                    {
                        var parameters = new DynamicDictionary();
                        foreach (string name in route.Item2.GetGroupNames().Where(n => !char.IsDigit(n[0])))
                        {
                            parameters[name] = match.Groups[name].Value;
                        }
                        object result = route.Item3(parameters);
                        return result as Response ?? (result == null ? new Response() : (Response)result.ToString());
                    }
                }
            }
            return new Response { StatusCode = 404 };
        }
    }
}
