using System;
using System.Activities.Hosting;
using System.Configuration;
using Nancy;
using Nancy.Conventions;
using Nancy.Diagnostics;
using Nancy.TinyIoc;


namespace Tasks.Automation.Common.HttpServer
{
    public class CustomDiagnosticBootstrapper : DefaultNancyBootstrapper
    {
        public override void Configure(Nancy.Configuration.INancyEnvironment environment)
        {
            // Diagnostics use the RESTDiagnosticPassword setting, or a fixed fallback when it is
            // absent. ApplicationStartup decides whether they stay enabled.
            environment.Diagnostics(true, ConfigurationManager.AppSettings["RESTDiagnosticPassword"] ?? "admin");

            base.Configure(environment);
        }

        protected override void ApplicationStartup(TinyIoCContainer container, Nancy.Bootstrapper.IPipelines pipelines)
        {
            // Only "true" or "yes", in any letter case, keeps diagnostics on.
            string diagnosticSetting = ConfigurationManager.AppSettings["EnableRESTDiagnostic"];

            //Do not enable diagnostic if it is false or not provided in config
            if (String.IsNullOrEmpty(diagnosticSetting) ||
                (diagnosticSetting.ToLower() != "true" &&
                 diagnosticSetting.ToLower() != "yes"))
            {
                DiagnosticsHook.Disable(pipelines);
            }
        }
    }
}
