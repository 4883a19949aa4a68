using System;
using System.Activities;
using System.Activities.Validation;
using System.Collections.Generic;
using Nancy;
using Nancy.Conventions;
using Nancy.Diagnostics;
using Nancy.Hosting.Self;
using System.ComponentModel;
using Nancy.TinyIoc;
using Nancy.Bootstrapper;

namespace Tasks.Automation.Common.HttpServer
{
    public class StartHost : VIPNativeActivity
    {

       [RequiredArgument, Category("Input Properties")]
        public InArgument<NancyHost> HostInstance { get; set; }

        /// <summary>
        /// Static, so it collects hosts from every StartHost activity in the process until
        /// StopAllHosts runs.
        /// </summary>
        public static List<NancyHost> StartedHosts = new List<NancyHost>();

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Registered before Start, so StopAllHosts still reaches a host whose Start threw.
            StartedHosts.Add(HostInstance.Get(context));
            HostInstance.Get(context).Start();
        }

        public override void PostExecute(NativeActivityContext context)
        {
           
        }

        public override void PreExecute(NativeActivityContext context)
        {
           
        }

        /// <summary>
        /// Each host has its own try, so one failing Stop or Dispose does not prevent the rest from
        /// being shut down. Failures are only logged at Debug level.
        /// </summary>
        public static void StopAllHosts()
        {
            foreach (var host in StartedHosts)
            {
                try
                {
                    host.Stop();
                    host.Dispose();
                }
                catch(Exception ex)
                {
                    Logger.LogMessage(ex.Message, LoggingMode.Debug);
                }
            }
        }

    }

    public class StopHost : VIPNativeActivity
    {

        [RequiredArgument, Category("Input Properties")]
        public InArgument<NancyHost> HostInstance { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            HostInstance.Get(context).Stop();
            // Stop runs first so the host stops listening before its resources are released.
            HostInstance.Get(context).Dispose();
        }

        public override void PostExecute(NativeActivityContext context)
        {

        }

        public override void PreExecute(NativeActivityContext context)
        {

        }

        


    }
}
