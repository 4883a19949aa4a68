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
    /// Runs the 016 activities one after the other as a flow joins them: each test signs a new account in with
    /// InitializeCloudIdentity and passes the identity, the providers and the returned ids on as inputs.
    /// </summary>
    public abstract class OpenStackChain
    {
        protected readonly CloudIdentity Identity;
        private CloudServersProvider _servers;
        private CloudIdentityProvider _identityProvider;

        protected OpenStackChain()
        {
            Identity = Out<CloudIdentity>(new InitializeCloudIdentity(), new { Username = "user" + Guid.NewGuid().ToString("N"), APIKey = "key" }, "OutCloudIdentity");
        }

        protected static IDictionary<string, object> Run(Activity activity, object inputs)
        {
            return WorkflowRunner.Run(activity, inputs.GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(inputs)));
        }

        protected static T Out<T>(Activity activity, object inputs, string output)
        {
            return (T)Run(activity, inputs)[output];
        }

        /// <summary>Runs the activity and checks it faults with TException (unwrapped from the task's AggregateException).</summary>
        protected static TException Fails<TException>(Activity activity, object inputs) where TException : Exception
        {
            var fault = Record.Exception(() => Run(activity, inputs));
            return Assert.IsType<TException>(fault is AggregateException ? fault.InnerException : fault);
        }

        protected CloudIdentityProvider IdentityProvider => _identityProvider ?? (_identityProvider =
            Out<CloudIdentityProvider>(new AuthenticateCloudIdentity(), new { CloudIdentity = Identity }, "OutCloudIdentityProvider"));

        protected CloudServersProvider Servers => _servers ?? (_servers =
            Out<CloudServersProvider>(new InitializeCloudServersProvider(), new { CloudIdentity = Identity }, "OutCloudServersProvider"));

        protected string ImageId(string name, string imageType = "base")
        {
            var images = Out<List<SimpleServerImage>>(new CloudServerListImages(), new { CloudServersProvider = Servers, ImageName = name, InImageType = imageType }, "OutSimpleServerImages");
            return Assert.Single(images).Id;
        }

        /// <summary>Creates a server and waits until it is active.</summary>
        protected string ActiveServer(string name, string flavor = "2")
        {
            var server = Out<NewServer>(new CloudServerCreateServer(), new { CloudServersProvider = Servers, CloudServerName = name, ImageName = ImageId("Debian 12 (Bookworm)"), Flavor = flavor }, "OutNewServer");
            Assert.Equal("ACTIVE", Out<Server>(new CloudServerWaitForServerActive(), new { CloudServersProvider = Servers, ServerId = server.Id }, "OutServer").Status.Name);
            return server.Id;
        }
    }
}
