using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Newtonsoft.Json.Linq;
using RestSharp;
using Tasks.Automation.SOAPClient;
using Xunit;

namespace Tasks.Automation.Tests.SOAPClient
{
    public class RestSoapTests
    {
        /// <summary>
        /// The property names are lower case to match the keys in the echoed JSON.
        /// </summary>
        public class Echo
        {
            public string method { get; set; }
            public string path { get; set; }
            public Dictionary<string, string> parameters { get; set; }
        }

        private static RestRequest CreateRequest(string resource, string method)
        {
            // "post" and "GET" are both accepted below, so the method name is not case-sensitive.
            return (RestRequest)WorkflowRunner.Run(new RESTCreateRequest(), new Dictionary<string, object> { { "Resource", resource }, { "Method", method } })["Request"];
        }

        [Fact]
        public void RestChainSendsHeadersParametersSegmentsAndFiles()
        {
            var upload = Path.GetTempFileName();
            File.WriteAllText(upload, "quarterly numbers");
            try
            {
                using (var rest = new LoopbackHttp())
                {
                    // BaseURL ends in "/" and resources have no leading slash, giving paths like
                    // /rest/orders.
                    var client = WorkflowRunner.Run(new InitializeRESTClient(), new Dictionary<string, object> { { "BaseURL", rest.Url + "/rest/" } })["RestClient"];
                    var request = CreateRequest("orders/{id}/attachments", "post");
                    WorkflowRunner.Run(new AddRequestHeader(), new Dictionary<string, object> { { "Request", request }, { "HeaderName", "X-Tenant" }, { "HeaderValue", "acme" } });
                    // The ampersand checks that the value survives encoding and comes back whole.
                    WorkflowRunner.Run(new AddRequestParameter(), new Dictionary<string, object> { { "Request", request }, { "ParameterName", "note" }, { "ParameterValue", "Q3 & Q4" } });
                    // Fills the {id} placeholder in the resource, giving
                    // /rest/orders/1042/attachments.
                    WorkflowRunner.Run(new AddRequestUrlSegment(), new Dictionary<string, object> { { "Request", request }, { "SegmentName", "id" }, { "SegmentValue", "1042" } });
                    WorkflowRunner.Run(new AddRequestFile(), new Dictionary<string, object> { { "Request", request }, { "ParameterName", "report" }, { "FilePath", upload }, { "MIMEType", "text/plain" } });

                    var response = (IRestResponse)WorkflowRunner.Run(new ExecuteRequest(), new Dictionary<string, object> { { "Request", request }, { "Client", client } })["Response"];
                    var echo = JObject.Parse(response.Content);
                    // The lower-case "post" is sent as POST.
                    Assert.Equal("POST /rest/orders/1042/attachments", echo["method"] + " " + echo["path"]);
                    Assert.Equal("acme", (string)echo["headers"]["X-Tenant"]);
                    Assert.Equal("Q3 & Q4", (string)echo["parameters"]["note"]);
                    Assert.Equal(new object[] { Path.GetFileName(upload), "text/plain", "quarterly numbers" },
                        new object[] { (string)echo["files"]["report"]["filename"], (string)echo["files"]["report"]["contentType"], (string)echo["files"]["report"]["content"] });

                    var get = CreateRequest("orders", "GET");
                    WorkflowRunner.Run(new AddRequestParameter(), new Dictionary<string, object> { { "Request", get }, { "ParameterName", "status" }, { "ParameterValue", "open" } });
                    var typed = WorkflowRunner.Run(new ExecuteTypedRequest<Echo>(), new Dictionary<string, object> { { "Request", get }, { "Client", client } });
                    var obj = (Echo)typed["ResponseObj"];
                    Assert.Equal(new[] { "GET", "/rest/orders", "open" }, new[] { obj.method, obj.path, obj.parameters["status"] });
                    // ResponseObj is the same object as the response's Data, not a second copy.
                    Assert.Same(obj, ((IRestResponse<Echo>)typed["Response"]).Data);
                }
            }
            finally
            {
                // Runs even if the server or an assertion fails.
                File.Delete(upload);
            }
        }

        [Fact]
        public void CreateRequestRejectsAnUnknownMethod()
        {
            var ex = Assert.Throws<Exception>(() => CreateRequest("orders", "FETCH"));
            // The message lists the accepted methods in this exact order.
            Assert.Equal("Invalid Method specified. Please use one of DELETE, GET, HEAD, MERGE, OPTIONS, PATCH, POST, PUT", ex.Message);
        }

        private static XmlDocument Calculate(LoopbackHttp soap, string operation, string soapAction)
        {
            // The operands are 6 and 7, so Add gives 13 and Multiply gives 42.
            var envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + "<" + operation + " xmlns=\"http://tempuri.org/\"><intA>6</intA><intB>7</intB></" + operation + "></soap:Body></soap:Envelope>";
            return (XmlDocument)WorkflowRunner.Run(new SoapRequest(), new Dictionary<string, object>
            {
                { "SoapUrl", soap.Url + "/soap" }, { "SoapMessage", envelope }, { "MethodName", operation }, { "ContentType", "text/xml; charset=utf-8" },
                { "UserAgent", "Tasks.Automation" }, { "HeaderSoapAction", soapAction }
            })["OutResponse"];
        }

        [Fact]
        public void SoapRequestReturnsTheAnswerDocument()
        {
            using (var soap = new LoopbackHttp())
            {
                Assert.Equal("13", Calculate(soap, "Add", "http://tempuri.org/Add").GetElementsByTagName("AddResult")[0].InnerText);
                // SOAPAction is given once as a bare URI and once as a full header line; both must
                // reach the service.
                Assert.Equal("42", Calculate(soap, "Multiply", "SOAPAction: \"http://tempuri.org/Multiply\"").GetElementsByTagName("MultiplyResult")[0].InnerText);
            }
        }
    }
}
