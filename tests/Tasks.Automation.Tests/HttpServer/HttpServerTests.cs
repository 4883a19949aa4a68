using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Nancy;
using Nancy.Hosting.Self;
using Tasks.Automation.Common.HttpServer;
using Xunit;

namespace Tasks.Automation.Tests.HttpServer
{
    public class Tag
    {
        public string Comment { get; set; }

        public int Id { get; set; }
    }

    public class HttpServerTests
    {
        //a host on a free loopback port, started through StartHost
        private static NancyHost StartedHost(out string url)
        {
            // Port 0 lets the OS choose a free port. The probe is stopped so NancyHost can bind
            // that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            var host = new NancyHost(new Uri(url));
            Run(new StartHost(), host);
            return host;
        }

        private static void Run(System.Activities.Activity hostActivity, NancyHost host)
        {
            // Host activities receive the host through their HostInstance argument.
            WorkflowRunner.Run(hostActivity, new Dictionary<string, object> { { "HostInstance", host } });
        }

        //sends on a worker thread: the answer comes only once the flow responds
        private static Task<Tuple<int, string, string>> Send(string method, string url, string body = null, string contentType = null)
        {
            return Task.Run(() =>
            {
                // Runs on a worker thread so the blocking GetResponse does not stall the test
                // thread, which must run WaitForRequest.
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method;
                // With no proxy, loopback requests go straight to the host.
                request.Proxy = null;
                request.Timeout = 60000;
                if (body != null)
                {
                    request.ContentType = contentType;
                    using (var writer = new StreamWriter(request.GetRequestStream()))
                    {
                        writer.Write(body);
                    }
                }
                HttpWebResponse response;
                // Error statuses throw a WebException that carries the response. It is unwrapped
                // so 404 or 500 can be asserted. Failures with no response still propagate.
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    response = (HttpWebResponse)ex.Response;
                }
                using (response)
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    return Tuple.Create((int)response.StatusCode, response.ContentType, reader.ReadToEnd());
                }
            });
        }

        [Fact]
        public async Task FlowAnswersAGetWithQueryAndBindsAPostedJsonBody()
        {
            string url;
            NancyHost host = StartedHost(out url);
            try
            {
                var get = Send("GET", url + "Status/Check?name=build%201&mode=full");
                var got = WorkflowRunner.Run(new WaitForRequest());
                Assert.Equal("GET", got["OutRequestMethod"]);
                // The path comes back lowercased and without the query.
                Assert.Equal("/status/check", got["OutRequestPath"]);
                // Query values arrive decoded: build%201 becomes "build 1".
                Assert.Equal(new Dictionary<string, string> { { "name", "build 1" }, { "mode", "full" } }, got["OutRequestQueryString"]);
                //the module is optional: without it the response is built and the request stays open
                WorkflowRunner.Run(new RespondRequest(), new Dictionary<string, object>
                {
                    { "HttpStatusCode", 500 }, { "ContentType", "text/plain" }, { "Content", "pending" }, { "RequestContext", got["Result"] }
                });
                WorkflowRunner.Run(new RespondRequest(), new Dictionary<string, object>
                {
                    { "HttpStatusCode", 202 }, { "ContentType", "text/plain" }, { "Content", "accepted" },
                    { "RequestContext", got["Result"] }, { "RequestModule", got["OutNancyModule"] }
                });
                // The client sees 202, so the earlier 500 never reached it.
                Assert.Equal(Tuple.Create(202, "text/plain", "accepted"), await get);

                var post = Send("POST", url + "tags?id=7", "{\"Comment\":\"first\",\"Id\":1}", "application/json");
                var posted = WorkflowRunner.Run(new WaitForRequest());
                Assert.Equal("{\"Comment\":\"first\",\"Id\":1}", posted["OutRequestJson"]);
                // The body says Id 1 and the query says id=7.
                var tag = (Tag)WorkflowRunner.Run(new BindFromRequest<Tag>(), new Dictionary<string, object> { { "NancyModule", posted["OutNancyModule"] } })["OutObject"];
                Assert.Equal("first", tag.Comment);
                // The query value wins over the body value.
                Assert.Equal(7, tag.Id);
                WorkflowRunner.Run(new RespondRequest<Tag>(), new Dictionary<string, object>
                {
                    { "HttpStatusCode", 201 }, { "ContentType", "application/json" }, { "Content", tag },
                    { "RequestContext", posted["Result"] }, { "RequestModule", posted["OutNancyModule"] }
                });
                // The bound tag is serialized as the response body, so Id is 7 here.
                Assert.Equal(Tuple.Create(201, "application/json", "{\"Comment\":\"first\",\"Id\":7}"), await post);
            }
            finally
            {
                Run(new StopHost(), host);
            }
            // Once StopHost has run, the port no longer answers.
            Assert.ThrowsAny<WebException>(() => WebRequest.Create(url).GetResponse());
        }

        [Fact]
        public void WaitersListenOnlyWhileWaiting()
        {
            string url;
            NancyHost host = StartedHost(out url);
            try
            {
                WeakReference[] waiters = AnswerOneRequest(url);
                // Collect, then run finalizers, then collect again, so objects kept alive only by
                // finalizable ones are also freed.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                // Neither a waiter that answered nor one never run may stay reachable from the
                // running host.
                Assert.All(waiters, waiter => Assert.False(waiter.IsAlive));
            }
            finally
            {
                Run(new StopHost(), host);
            }
        }

        //an answered waiter and one never run
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WeakReference[] AnswerOneRequest(string url)
        {
            var waiter = new WaitForRequest();
            var get = Send("GET", url);
            var got = WorkflowRunner.Run(waiter);
            WorkflowRunner.Run(new RespondRequest(), new Dictionary<string, object>
            {
                { "HttpStatusCode", 200 }, { "ContentType", "text/plain" }, { "Content", "done" },
                { "RequestContext", got["Result"] }, { "RequestModule", got["OutNancyModule"] }
            });
            // The response is awaited here so the request is fully finished before the references
            // are returned.
            get.Wait();
            return new[] { new WeakReference(waiter), new WeakReference(new WaitForRequest()) };
        }

        [Fact]
        public async Task OnlyPostBodiesAreReadAndAnEmptyContentAnswersWithTheStatusAlone()
        {
            string url;
            NancyHost host = StartedHost(out url);
            try
            {
                var put = Send("PUT", url + "tags/3?id=seven", "{\"Comment\":\"second\",\"Id\":3}", "application/json");
                var got = WorkflowRunner.Run(new WaitForRequest());
                Assert.Equal("PUT", got["OutRequestMethod"]);
                // The body of a PUT is not read into OutRequestJson.
                Assert.Null(got["OutRequestJson"]);

                //by default a value that does not convert is skipped; with UseDefaultSettings it fails the binding
                var tag = (Tag)WorkflowRunner.Run(new BindFromRequest<Tag>(), new Dictionary<string, object> { { "NancyModule", got["OutNancyModule"] } })["OutObject"];
                // id=seven does not convert and is skipped, so Id keeps 3.
                Assert.Equal(3, tag.Id);
                Assert.ThrowsAny<Exception>(() => WorkflowRunner.Run(new BindFromRequest<Tag>(), new Dictionary<string, object>
                {
                    { "NancyModule", got["OutNancyModule"] }, { "UseDefaultSettings", true }
                }));

                WorkflowRunner.Run(new RespondRequest(), new Dictionary<string, object>
                {
                    { "HttpStatusCode", 404 }, { "ContentType", "text/plain" }, { "Content", "" },
                    { "RequestContext", got["Result"] }, { "RequestModule", got["OutNancyModule"] }
                });
                // An empty Content still sends the status and content type, with an empty body.
                Assert.Equal(Tuple.Create(404, "text/plain", ""), await put);
            }
            finally
            {
                Run(new StopHost(), host);
            }
        }
    }
}
