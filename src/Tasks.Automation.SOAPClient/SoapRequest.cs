using System.Activities;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using Tasks.Automation.Common;

namespace Tasks.Automation.SOAPClient
{
    /// <summary>
    /// Post a SOAP request
    /// </summary>
    public class SoapRequest : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> SoapMessage { set; get; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> SoapUrl { set; get; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> MethodName { set; get; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> ContentType { set; get; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> UserAgent { set; get; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> HeaderSoapAction { set; get; }

        [Category("Output Properties")]
        public OutArgument<XmlDocument> OutResponse { set; get; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var response = PostXml(context);

            var document = new XmlDocument();
            // With no resolver, the parser does not fetch external DTDs or entities that the
            // response names.
            document.XmlResolver = null;

            document.LoadXml(response);

            OutResponse.Set(context, document);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }

        private string PostXml(NativeActivityContext context)

        {
            var soapUrl = SoapUrl.Get(context);
            var soapMessage = SoapMessage.Get(context);

            // ContentLength must be the UTF-8 byte count, not the character count: "é" is one char
            // but two bytes.
            var buffer = Encoding.UTF8.GetBytes(soapMessage);

            var http = (HttpWebRequest)WebRequest.Create(soapUrl);

            http.Method = "POST";

            http.ContentLength = buffer.Length;
            http.ContentType = ContentType.Get(context);
            http.UserAgent = UserAgent.Get(context);

            // Each entry must already be in "Name: value" form unless it is a bare action URL.
            var headers = HelperFunctions.GetList(HeaderSoapAction.Get(context), ",", true);

            foreach (var header in headers)
            {
                // a bare action URL is the SOAPAction header's value
                http.Headers.Add(header.TrimStart('"').StartsWith("http", System.StringComparison.OrdinalIgnoreCase) ? "SOAPAction: " + header : header);
            }

            // int.MaxValue milliseconds is about 24.8 days, so the request in practice never times
            // out.
            http.Timeout = int.MaxValue;

            using (var stream = http.GetRequestStream())
            {
                stream.Write(buffer, 0, buffer.Length);
            }

            using (var response = (HttpWebResponse)http.GetResponse())
            {
                // Any status other than 200, including other 2xx codes, is reported as a failure.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new System.Exception(string.Format("POST failed with HTTP {0}", response.StatusCode));
                }
                using (var stream = response.GetResponseStream())
                {
                    using (var reader = new StreamReader(stream))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
        }
    }
}
