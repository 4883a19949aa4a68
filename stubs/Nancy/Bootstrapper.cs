// Stands in for Nancy's bootstrapper, environment and diagnostics members (DefaultNancyBootstrapper, INancyEnvironment,
// IPipelines, TinyIoCContainer, Diagnostics, DiagnosticsHook). The stand-in host has no diagnostics dashboard, so they do nothing.
namespace Nancy
{
    public class DefaultNancyBootstrapper
    {
        public virtual void Configure(Nancy.Configuration.INancyEnvironment environment)
        {
        }

        protected virtual void ApplicationStartup(Nancy.TinyIoc.TinyIoCContainer container, Nancy.Bootstrapper.IPipelines pipelines)
        {
        }
    }
}

namespace Nancy.Configuration
{
    public interface INancyEnvironment
    {
    }
}

namespace Nancy.Bootstrapper
{
    public interface IPipelines
    {
    }
}

namespace Nancy.TinyIoc
{
    public class TinyIoCContainer
    {
    }
}

namespace Nancy.Conventions
{
    public class NancyConventions
    {
    }
}

namespace Nancy.Diagnostics
{
    public static class DiagnosticsConfigurationExtensions
    {
        public static void Diagnostics(this Nancy.Configuration.INancyEnvironment environment, bool enabled, string password)
        {
        }
    }

    public static class DiagnosticsHook
    {
        public static void Disable(Nancy.Bootstrapper.IPipelines pipelines)
        {
        }
    }
}
