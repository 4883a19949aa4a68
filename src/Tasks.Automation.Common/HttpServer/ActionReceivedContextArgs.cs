using System;
using Nancy;

namespace Tasks.Automation.Common.HttpServer
{
    /// <summary>
    /// The NancyContext of a received request, passed to handlers of
    /// ActionModule.OnActionReceivedEvent.
    /// </summary>
    public class ActionReceivedContextArgs : EventArgs
    {
        public NancyContext Context { get; set; }
    }
}
