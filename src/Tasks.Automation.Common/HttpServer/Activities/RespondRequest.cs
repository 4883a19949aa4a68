using System;
using System.Activities;
using System.ComponentModel;
using Nancy;
using Tasks.Automation.Common;
using System.Activities.Validation;
using Newtonsoft.Json;

namespace Tasks.Automation.Common.HttpServer
{
    /// <summary>
    /// Writes a string body, content type and status code into the waiting request's NancyContext,
    /// then sets the ActionModule's mRE.
    /// </summary>
    public class RespondRequest : VIPNativeActivity
    {

        [RequiredArgument, Category("Input Properties")]
        public InArgument<int> HttpStatusCode { get; set; }

        [RequiredArgument, Category("Input Properties")]
        public InArgument<String> ContentType { get; set; }

        [RequiredArgument, Category("Input Properties")]
        public InArgument<String> Content { get; set; }

        [RequiredArgument, Category("Input Properties")]
        public InArgument<NancyContext> RequestContext { get; set; }

        [Category("Input Properties")]
        public InArgument<NancyModule> RequestModule { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            //check if the previous Response is still null or reset after first registering
            if (RequestContext.Get(context).Response == null)
            {
                // A fresh Response gives WithContentType and WithStatusCode something to modify
                // when no body is set below.
                RequestContext.Get(context).Response = new Response();
            }

            //return in the form of a string
            if (!string.IsNullOrEmpty(Content.Get(context)))
            {
                // Nancy turns the string into a new Response, which replaces the earlier one. An
                // empty Content keeps the current Response.
                RequestContext.Get(context).Response = Content.Get(context);
            }

            // Applied after the body is set, because the replacement above would drop them. When
            // RequestModule is null or not an ActionModule, nothing is signalled.
            RequestContext.Get(context).Response.WithContentType(ContentType.Get(context)).WithStatusCode(HttpStatusCode.Get(context));

            //Trigger signal here to indivate RespondRequest has been triggered
            (RequestModule.Get(context) as ActionModule)?.mRE.Set();
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }
    }

    /// <summary>
    /// Same steps as RespondRequest, but Content of any type is serialised to JSON with Json.NET.
    /// </summary>
    public class RespondRequest<T> : VIPNativeActivity<T>
    {

        [RequiredArgument, Category("Input Properties")]
        public InArgument<int> HttpStatusCode { get; set; }

        [RequiredArgument, Category("Input Properties")]
        public InArgument<String> ContentType { get; set; }

        [RequiredArgument, Category("Input Properties")]
        public InArgument<T> Content { get; set; }

        [RequiredArgument, Category("Input Properties")]
        public InArgument<NancyContext> RequestContext { get; set; }

        [Category("Input Properties")]
        public InArgument<NancyModule> RequestModule { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            //check if the previous Response is still null or reset after first registering
            if (RequestContext.Get(context).Response == null)
            {
                RequestContext.Get(context).Response = new Response();
            }

            //return in the form of an object
            if (Content.Get(context) != null)
            {
                // Null Content keeps the current Response. ContentType is still taken as given and
                // is not switched to JSON.
                string jsonMessage = JsonConvert.SerializeObject(Content.Get(context));
                RequestContext.Get(context).Response = jsonMessage;
            }

            RequestContext.Get(context).Response.WithContentType(ContentType.Get(context))
                 .WithStatusCode(HttpStatusCode.Get(context));

            //Trigger signal here to indivate RespondRequest has been triggered
            (RequestModule.Get(context) as ActionModule)?.mRE.Set();
        }

        public override void PostExecute(NativeActivityContext context)
        {

        }

        public override void PreExecute(NativeActivityContext context)
        {

        }
    }
}
