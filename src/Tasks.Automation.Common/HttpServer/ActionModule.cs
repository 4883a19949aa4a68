using System;
using System.Threading;
using Nancy;

namespace Tasks.Automation.Common.HttpServer
{
    //Takes every request to a started host and hands it to the waiting WaitForRequest activity;
    //the request is answered with the context's Response once RespondRequest signals mRE
    public class ActionModule : NancyModule
    {
        public delegate void ActionReceivedEvent(object sender, ActionReceivedContextArgs param);

        public static event ActionReceivedEvent OnActionReceivedEvent;

        public ManualResetEvent mRE = new ManualResetEvent(false);

        public ActionModule()
        {
            foreach (string path in new[] { "/", "/{path*}" })
            {
                // "/" matches only the root and "/{path*}" every deeper path, so both are needed.
                Get(path, parameters => ProcessAction());
                Post(path, parameters => ProcessAction());
                Put(path, parameters => ProcessAction());
                Delete(path, parameters => ProcessAction());
            }
        }

        /// <summary>
        /// Blocks the request thread with no time limit and re-raises the event every 100 ms until
        /// mRE is set.
        /// </summary>
        private object ProcessAction()
        {
            //raise again until a WaitForRequest that is waiting takes the request and RespondRequest answers it
            do
            {
                // The copy keeps an unsubscribe between the check and the call from causing a null
                // call.
                ActionReceivedEvent handler = OnActionReceivedEvent;
                if (handler != null)
                {
                    handler(this, new ActionReceivedContextArgs { Context = Context });
                }
            }
            while (!mRE.WaitOne(100));

            return Context.Response;
        }
    }
}
