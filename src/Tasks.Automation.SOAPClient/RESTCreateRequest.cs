using System;
using System.Activities;
using System.ComponentModel;
using RestSharp;
using Tasks.Automation.Common;
using RestClient = RestSharp.RestClient;

namespace Tasks.Automation.SOAPClient
{
    /// <summary>
    /// Creates a REST request for a resource and method
    /// </summary>
    public class RESTCreateRequest : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> Resource { get; set; }
        
        [Category("Input Properties")]
        [RequiredArgument]
        [Description("Use any of - DELETE, GET, HEAD, MERGE, OPTIONS, PATCH, POST, PUT")]
        public InArgument<string> Method { get; set; }
        
        [Category("Output Properties")]
        public OutArgument<RestRequest> Request { get; set; }


        public override void ExecuteActivity(NativeActivityContext context)
        {
            // The null-conditional turns a missing method into null. Null fails the check below,
            // so the caller gets the message rather than a null reference.
            string methodStr = Method.Get(context)?.ToUpperInvariant();

            // The explicit list limits input to these eight verbs. Enum.Parse alone would also
            // accept numeric strings and any other member name.
            if ((
                    methodStr == "DELETE" ||
                    methodStr == "GET" ||
                    methodStr == "HEAD" ||
                    methodStr == "MERGE" ||
                    methodStr == "OPTIONS" ||
                    methodStr == "PATCH" ||
                    methodStr == "POST" ||
                    methodStr == "PUT"
                )
            )
            {
                // Parsing ignores case, so "get" and "GET" give the same Method.
                RestSharp.Method method = (RestSharp.Method)Enum.Parse(typeof(RestSharp.Method), Method.Get(context), true);

                var request = new RestRequest(Resource.Get(context), method);
                Request.Set(context, request);
            }
            else
            {
                throw new Exception("Invalid Method specified. Please use one of DELETE, GET, HEAD, MERGE, OPTIONS, PATCH, POST, PUT");
            }
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
