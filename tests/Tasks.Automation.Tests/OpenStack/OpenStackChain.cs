using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using net.openstack.Core.Domain;
using net.openstack.Providers.Rackspace;
using Tasks.Automation.OpenStack;
using Xunit;

namespace Tasks.Automation.Tests.OpenStack
{
    /// <summary>
    /// Runs the Tasks.Automation.OpenStack activities one after the other as a flow joins them: each test signs a new
    /// account in with InitializeCloudIdentity and passes the identity, the providers and the returned ids on as inputs.
    /// </summary>
    public abstract class OpenStackChain
    {
        /// <summary>
        /// Each is created on first use and then reused for the rest of the test.
        /// </summary>
        protected readonly CloudIdentity Identity;
        private CloudServersProvider _servers;
        private CloudFilesProvider _files;
        private CloudDatabasesProvider _databases;
        private CloudIdentityProvider _identityProvider;

        protected OpenStackChain()
        {
            // A new username per instance gives every test a separate account.
            Identity = Out<CloudIdentity>(new InitializeCloudIdentity(), new { Username = "user" + Guid.NewGuid().ToString("N"), APIKey = "key" }, "OutCloudIdentity");
        }

        /// <summary>Runs the activity with the inputs; an activity that takes a provider gets this account's one.</summary>
        protected IDictionary<string, object> Run(Activity activity, object inputs)
        {
            // The anonymous object's property names must match the activity's argument names.
            var values = inputs.GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(inputs));
            var providers = new Dictionary<string, Func<object>> { { "CloudServersProvider", () => Servers }, { "CloudFilesProvider", () => Files }, { "CloudDatabasesProvider", () => Databases } };
            // A provider is added only when the activity has a property of that name. Only then is
            // the getter called, and it replaces any input of the same name.
            foreach (var provider in providers.Where(p => activity.GetType().GetProperty(p.Key) != null))
                values[provider.Key] = provider.Value();
            return WorkflowRunner.Run(activity, values);
        }

        protected T Out<T>(Activity activity, object inputs, string output)
        {
            // Throws KeyNotFoundException if the output name is wrong, and InvalidCastException if
            // T does not match.
            return (T)Run(activity, inputs)[output];
        }

        /// <summary>Runs the activity and checks it faults with TException (unwrapped from the task's AggregateException).</summary>
        protected TException Fails<TException>(Activity activity, object inputs) where TException : Exception
        {
            var fault = Record.Exception(() => Run(activity, inputs));
            // Only the first inner exception is checked, and it must be exactly TException, not a
            // subclass.
            return Assert.IsType<TException>(fault is AggregateException ? fault.InnerException : fault);
        }

        /// <summary>
        /// Authenticates once; Files and Databases share this provider.
        /// </summary>
        protected CloudIdentityProvider IdentityProvider => _identityProvider ?? (_identityProvider =
            Out<CloudIdentityProvider>(new AuthenticateCloudIdentity(), new { CloudIdentity = Identity }, "OutCloudIdentityProvider"));

        protected CloudServersProvider Servers => _servers ?? (_servers =
            Out<CloudServersProvider>(new InitializeCloudServersProvider(), new { CloudIdentity = Identity }, "OutCloudServersProvider"));

        protected CloudFilesProvider Files => _files ?? (_files =
            Out<CloudFilesProvider>(new InitializeCloudFilesProvider(), new { CloudIdentity = Identity, IIdentityProvider = IdentityProvider }, "OutCloudFilesProvider"));

        protected CloudDatabasesProvider Databases => _databases ?? (_databases =
            Out<CloudDatabasesProvider>(new InitializeCloudDatabaseProvider(), new { CloudIdentity = Identity, IIdentityProvider = IdentityProvider, DefaultRegion = "DFW" }, "OutCloudDatabasesProvider"));

        protected string ImageId(string name, string imageType = "base")
        {
            var images = Out<List<SimpleServerImage>>(new CloudServerListImages(), new { ImageName = name, InImageType = imageType }, "OutSimpleServerImages");
            // The name must match exactly one image of that type.
            return Assert.Single(images).Id;
        }

        /// <summary>
        /// Looks the id up again on every access.
        /// </summary>
        protected string Debian => ImageId("Debian 12 (Bookworm)");

        /// <summary>Creates a server and waits until it is active.</summary>
        protected string ActiveServer(string name, string flavor = "2")
        {
            var server = Out<NewServer>(new CloudServerCreateServer(), new { CloudServerName = name, ImageName = Debian, Flavor = flavor }, "OutNewServer");
            // Waits so that callers get a server already in the active state.
            Run(new CloudServerWaitForServerActive(), new { ServerId = server.Id });
            return server.Id;
        }
    }
}
