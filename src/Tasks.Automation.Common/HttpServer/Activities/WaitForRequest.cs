using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Nancy;
using Nancy.Extensions;
using Nancy.IO;


namespace Tasks.Automation.Common.HttpServer
{
    /// <summary>
    /// Suspends the workflow until an ActionModule reports a request. It then outputs the path,
    /// method, query string, POST body and module, and returns the request's NancyContext.
    /// </summary>
    public class WaitForRequest: AsyncCodeActivity<NancyContext> {
        //Register the Request Path
        [RequiredArgument, Category("Output Properties")]
        public OutArgument<string> OutRequestPath { get; set; }

        //Get the Request Method
        [Category("Output Properties")]
        public OutArgument<string> OutRequestMethod { get; set; }

        //Provides NancyModule for respond activity
        [Category("Output Properties")]
        public OutArgument<NancyModule> OutNancyModule { get; set; }

        //Provides RequestJson for POST method
        [Category("Output Properties - POST Method")]
        public OutArgument<string> OutRequestJson { get; set; }

        [Category("Output Properties - Query String")]
        public OutArgument<Dictionary<string,string>> OutRequestQueryString { get; set; }

        NancyContext EventContext;

        /// <summary>
        /// Set once a request is taken, under the lock on manualResetEvent, so only the first
        /// raised request is kept.
        /// </summary>
        bool _processRequest;

        NancyModule _module;

        ManualResetEvent manualResetEvent = new ManualResetEvent(false);

        //assign request path from regsiter method
        private string _receivedPath = "/";

        //requestmethod
        private string _requestMethod = string.Empty;

        //sending the request json to resume / continue workflow
        private string _requestJson = string.Empty;

        //Query Params
        private Dictionary<string,string> queryParams = new Dictionary<string,string>();

        /// <summary>
        /// Requests raised after one is taken fall through the check and are ignored here.
        /// </summary>
        private void ActionModule_OnActionReceivedEvent(object sender, ActionReceivedContextArgs param)
        {
            //host threads raise the event at the same time: one of them takes the request
            lock (manualResetEvent)
            if (!_processRequest)
            {
                _module = sender as NancyModule;
                EventContext = param.Context;
                // The method is upper-cased and the path lower-cased, so later comparisons against
                // them must use those cases.
                _requestMethod = EventContext.Request.Method.ToUpper();

                if (_requestMethod == "POST")
                {
                    // Only POST bodies are read, as a string from Nancy's RequestStream. Other
                    // methods leave the JSON empty.
                    _requestJson = (EventContext.Request.Body as RequestStream).AsString();

                }

                _receivedPath = param.Context.Request.Path.ToLower();
                queryParams = new Dictionary<string, string>();
                // Each query value is converted to a string, and a repeated key overwrites the
                // earlier one.
                foreach (string key in EventContext.Request.Query.Keys) queryParams[key] = EventContext.Request.Query[key];
                _processRequest = true;
                //taken: this activity listens again only when it next waits
                ActionModule.OnActionReceivedEvent -= new ActionModule.ActionReceivedEvent(ActionModule_OnActionReceivedEvent);
                // Set last, after every field is filled, because the waiting task reads the fields
                // as soon as it wakes.
                manualResetEvent.Set();
            }
        }

        /// <summary>
        /// Copies an object's properties into a string map. Null values stay null, and a repeated
        /// name makes Add throw.
        /// </summary>
        public Dictionary<string, string> Dyn2Dict(dynamic dynObj)
        {
            var dictionary = new Dictionary<string, string>();
            foreach (PropertyDescriptor propertyDescriptor in TypeDescriptor.GetProperties(dynObj))
            {
                object obj = propertyDescriptor.GetValue(dynObj);
                dictionary.Add(propertyDescriptor.Name, obj != null ? obj.ToString() : null);
            }
            return dictionary;
        }


        protected sealed override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
           // State is reset before subscribing, because a pending request may reach the handler as
           // soon as it is attached.
           manualResetEvent.Reset();
           EventContext = null;
           _receivedPath = "/";
           _requestJson = string.Empty;
           // queryParams stays null, not empty, until a request is taken.
           queryParams = null;
           _processRequest = false;
           //listen only while waiting: a request that came earlier is raised again by its ActionModule until taken
           ActionModule.OnActionReceivedEvent -= new ActionModule.ActionReceivedEvent(ActionModule_OnActionReceivedEvent);
           // Removing the handler first keeps a repeated run from subscribing twice, which would
           // run the handler twice per event.
           ActionModule.OnActionReceivedEvent += new ActionModule.ActionReceivedEvent(ActionModule_OnActionReceivedEvent);

            // call the task returning method and get the task back
            var task = ExecuteAsync(context);

            // AsyncCodeActivity expects a IAsyncResult to be returned from its BeginExecute. So, the Task is wrapped in a TaskCompletionSource.
            var tcs = new TaskCompletionSource<NancyContext>(state);

            // When the Task completes, set the result into the TaskCompletionSource        
            task.ContinueWith(t=>
            {
                // this serves two purposes. 
                // one it avoids the UnobservedTaskException, so although this is duplicated work, we don’t crash the application.
                // second, it passes the exception to the THROW inside of EndExecute which:
                // a) doesn’t crash the process like the UnobservedException would
                // b) allows the WorkflowApplication OnCompleted handler to be called
                if (t.IsFaulted)
                    tcs.TrySetException(t.Exception.InnerExceptions);
                else if (t.IsCanceled)
                    tcs.TrySetCanceled();
                else
                    tcs.TrySetResult(t.Result);

                // invoke the callback from the Task
                if (callback != null)
                {
                    callback(tcs.Task);
                }
            });

            return tcs.Task;
        }

        //Continues workflow after trigger
        protected sealed override NancyContext EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            var task = (Task<NancyContext>)result;

            try
            {
                // Outputs are copied from the fields before task.Result, which throws if
                // ExecuteAsync faulted.
                OutNancyModule.Set(context, _module);

                OutRequestPath.Set(context, _receivedPath);

                OutRequestMethod.Set(context, _requestMethod);

                OutRequestQueryString.Set(context, queryParams);

                // Non-POST requests leave OutRequestJson unset.
                if (!String.IsNullOrEmpty(_requestJson))
                {
                    OutRequestJson.Set(context, _requestJson);
                }

                return task.Result;
            }
            catch (AggregateException ex)
            {
                // We are really only expecting one exception from our await because we are only awaiting one item.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw; // Never reached, but required by the compiler
            }
        }


        protected async Task<NancyContext> ExecuteAsync(AsyncCodeActivityContext context)
        {
            //Allow trigger from NancyModule to continue workflow
            if (EventContext == null)
            {
                // A request taken during subscription has already set EventContext, so the wait is
                // skipped. Yielding first lets BeginExecute get the task back before WaitOne
                // blocks.
                await Task.Yield();
                manualResetEvent.WaitOne();
            }

            return EventContext;
        }
    
    }
}
