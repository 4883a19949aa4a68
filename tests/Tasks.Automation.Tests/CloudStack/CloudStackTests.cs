using System;
using System.Activities;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CloudStack.SDK;
using Tasks.Automation.CloudStack;
using Xunit;

namespace Tasks.Automation.Tests.CloudStack
{
    /// <summary>
    /// Drives the CloudStack activities through WorkflowRunner against an in-memory
    /// CloudStackServer, passing inputs and reading outputs by the argument names the activities
    /// declare.
    /// </summary>
    public class CloudStackTests
    {
        // each test has its own in-memory cloud, named by its API URL
        private readonly string apiUrl = "http://cloudstack.test/" + Guid.NewGuid().ToString("N") + "/client/api";

        private readonly CloudStackServer server;

        public CloudStackTests()
        {
            // Login and every List call must use this same apiUrl, or they would reach a different
            // cloud with none of this test's data.
            server = CloudStackServer.At(new Uri(apiUrl));
            // Login succeeds only for this user, password and domain; wrong passwords must fail
            // against it.
            server.AddUser("admin", "s3cret", "ROOT");
            // An SSO login is accepted only with this exact key; any other key is refused.
            server.SsoKey = "sso-key";
        }

        /// <summary>
        /// A non-null ssoKey turns on IsSSOLogin, and the password may then be null. A refused
        /// login throws, which the tests assert.
        /// </summary>
        private Client Login(string password, bool hashPassword = false, string ssoKey = null)
        {
            return (Client)WorkflowRunner.Run(new InitializeCloudStackClient(), new Dictionary<string, object>
            {
                { "API_URL", apiUrl }, { "API_KEY", "api-key" }, { "SECRET_KEY", "secret-key" }, { "Username", "admin" },
                { "Password", password }, { "SSOKey", ssoKey }, { "DomainName", "ROOT" }, { "HashPassword", hashPassword },
                { "IsSSOLogin", ssoKey != null }
            })["CluodStackClient"];
        }

        // runs a List* activity and gives the ids of the listed items; its count is that of all matches, before paging
        private static List<string> List(Activity activity, Client client, string count, string items, params object[] inputs)
        {
            var values = new Dictionary<string, object> { { "CluodStackClient", client } };
            // Inputs alternate name and value, so an odd-length array throws at inputs[i + 1].
            for (int i = 0; i < inputs.Length; i += 2)
            {
                values[(string)inputs[i]] = inputs[i + 1];
            }
            var outputs = WorkflowRunner.Run(activity, values);
            // Every List activity reports the server version, so checking it on each call confirms
            // the response was read.
            Assert.Equal("4.18.0.0", outputs["CloudStackVersion"]);
            var ids = ((IEnumerable)outputs[items]).Cast<Item>().Select(i => i.Id).ToList();
            object parameters;
            // With pagesize the count is all matches, not the page. For example, page=2,pagesize=1
            // over two security groups returns one id with a count of 2, so the equality check is
            // skipped.
            if (!values.TryGetValue("ParameterKeyValues", out parameters) || !((string)parameters).Contains("pagesize"))
            {
                Assert.Equal(ids.Count, outputs[count]);
            }
            return ids;
        }

        [Fact]
        public void ListsTheCloudsInventoryWithFilters()
        {
            var zone1 = server.Add(new Zone { Name = "zone-1" }).Id;
            var zone2 = server.Add(new Zone { Name = "zone-2" }).Id;
            var featured = server.Add(new Template { Name = "centos", ZoneId = zone1, IsFeatured = true, IsPublic = true }).Id;
            var own = server.Add(new Template { Name = "mine", ZoneId = zone1, Account = "admin" }).Id;
            server.Add(new Template { Name = "other", ZoneId = zone2, IsFeatured = true });
            var small = server.Add(new ServiceOffering { Name = "small", CpuNumber = 1, Memory = 512 }).Id;
            var medium = server.Add(new ServiceOffering { Name = "medium", CpuNumber = 2, Memory = 2048 }).Id;
            var isolated = server.Add(new NetworkOffering { Name = "isolated", ZoneId = zone2 }).Id;
            server.Add(new NetworkOffering { Name = "shared", ZoneId = zone1 });
            var net1 = server.Add(new Network { Name = "net-1", ZoneId = zone1 }).Id;
            server.Add(new Network { Name = "net-2", ZoneId = zone2 });
            var sg1 = server.Add(new SecurityGroup { Name = "default" }).Id;
            var sg2 = server.Add(new SecurityGroup { Name = "web" }).Id;
            var vm1 = server.Add(new VirtualMachine { Name = "vm-1", ZoneId = zone1 }).Id;
            var vm2 = server.Add(new VirtualMachine { Name = "vm-2", ZoneId = zone1 }).Id;
            var vol = server.Add(new Volume { Name = "data", ZoneId = zone1 }).Id;

            var client = Login("s3cret");

            // available=true lists every zone; otherwise only those that run a virtual machine
            Assert.Equal(new[] { zone1, zone2 }, List(new ListZones(), client, "ZoneCount", "Zones", "Available", true, "ShowCapacities", true));
            Assert.Equal(new[] { zone1 }, List(new ListZones(), client, "ZoneCount", "Zones"));
            // "other" is also featured but lives in zone-2, so the zone filter leaves only centos.
            Assert.Equal(new[] { featured }, List(new ListTemplates(), client, "TemplateCount", "Templates", "TemplateFilter", "featured", "ZoneId", zone1));
            // "self" keeps only templates whose Account is the logged-in user, admin.
            Assert.Equal(new[] { own }, List(new ListTemplates(), client, "TemplateCount", "Templates", "TemplateFilter", "self"));
            Assert.Equal(new[] { small, medium }, List(new ListServiceOfferings(), client, "ServiceOfferingCount", "ServiceOfferings"));
            Assert.Equal(new[] { medium }, List(new ListServiceOfferings(), client, "ServiceOfferingCount", "ServiceOfferings", "ParameterKeyValues", "cpunumber=2"));
            Assert.Equal(new[] { isolated }, List(new ListNetworkOfferings(), client, "NetworkOfferingCount", "NetworkOfferings", "ZoneId", zone2));
            Assert.Equal(new[] { net1 }, List(new ListNetworks(), client, "NetworkCount", "Networks", "ZoneId", zone1));
            Assert.Equal(new[] { sg1, sg2 }, List(new ListSecurityGroups(), client, "SecurityGroupCount", "SecurityGroups"));
            // Paging follows insertion order: page 2 of size 1 is the second group, web.
            Assert.Equal(new[] { sg2 }, List(new ListSecurityGroups(), client, "SecurityGroupCount", "SecurityGroups", "ParameterKeyValues", "page=2,pagesize=1"));
            Assert.Equal(new[] { sg2 }, List(new ListSecurityGroups(), client, "SecurityGroupCount", "SecurityGroups", "ParameterKeyValues", "name=web"));
            Assert.Equal(new[] { vm1, vm2 }, List(new ListVirtualMachines(), client, "VitualMachineCount", "VitualMachines", "ZoneId", zone1));
            // RequestId narrows the listing to the one VM with that id.
            Assert.Equal(new[] { vm2 }, List(new ListVirtualMachines(), client, "VitualMachineCount", "VitualMachines", "RequestId", vm2));
            Assert.Equal(new[] { vol }, List(new ListVolumes(), client, "VolumeCount", "Volumes", "Command", "listVolumes"));

            WorkflowRunner.Run(new Logout(), new Dictionary<string, object> { { "CluodStackClient", client } });
            // After Logout the session is gone, so the same client can no longer list.
            Assert.ThrowsAny<Exception>(() => List(new ListZones(), client, "ZoneCount", "Zones"));
        }

        [Fact]
        public void LogsInWithPasswordHashedPasswordOrSsoKeyOnly()
        {
            server.Add(new Zone { Name = "zone-1" });
            // Each of the three login modes must yield a client that can list.
            foreach (var client in new[] { Login("s3cret"), Login("s3cret", true), Login(null, false, "sso-key") })
            {
                Assert.Single(List(new ListZones(), client, "ZoneCount", "Zones", "Available", true));
            }

            Assert.ThrowsAny<Exception>(() => Login("wrong"));
            Assert.ThrowsAny<Exception>(() => Login("wrong", true));
            Assert.ThrowsAny<Exception>(() => Login(null, false, "other-key"));
        }

        /// <summary>
        /// The volume id goes in through ParameterKeyValues as "id=...", not a dedicated argument.
        /// A null device lets the server pick one.
        /// </summary>
        private void Attach(Client client, string vm, string volume, string device)
        {
            WorkflowRunner.Run(new VolumeAttach(), new Dictionary<string, object>
            {
                { "CluodStackClient", client }, { "VM_ID", vm }, { "DeviceID", device }, { "ParameterKeyValues", "id=" + volume }
            });
        }

        [Fact]
        public void AttachesVolumesToVirtualMachines()
        {
            var zone = server.Add(new Zone { Name = "zone-1" }).Id;
            var vm = server.Add(new VirtualMachine { Name = "vm-1", ZoneId = zone }).Id;
            var data1 = server.Add(new Volume { Name = "data-1", ZoneId = zone });
            var data2 = server.Add(new Volume { Name = "data-2", ZoneId = zone });
            // This volume is in zone-2, while the VM is in zone-1.
            var elsewhere = server.Add(new Volume { Name = "data-3", ZoneId = server.Add(new Zone { Name = "zone-2" }).Id });
            var client = Login("s3cret");

            Attach(client, vm, data1.Id, "1");
            // Device "1" is taken, so the server assigns "2", as checked below.
            Attach(client, vm, data2.Id, null);

            Assert.Equal(new[] { data1.Id, data2.Id }, List(new ListVolumes(), client, "VolumeCount", "Volumes",
                "Command", "listVolumes", "ParameterKeyValues", "virtualmachineid=" + vm));
            Assert.Equal(new[] { "1", "2" }, new[] { data1.DeviceId, data2.DeviceId });

            // an attached volume, a volume of another zone and a used device id are refused
            Assert.ThrowsAny<Exception>(() => Attach(client, vm, data1.Id, "3"));
            Assert.ThrowsAny<Exception>(() => Attach(client, vm, elsewhere.Id, "3"));
            var data4 = server.Add(new Volume { Name = "data-4", ZoneId = zone });
            // Device "2" is already held by data-2.
            Assert.ThrowsAny<Exception>(() => Attach(client, vm, data4.Id, "2"));
            // A refused attach must leave the volume unattached.
            Assert.Null(data4.VirtualMachineId);
        }
    }
}
