using System;
using System.Collections.Generic;
using System.Linq;
using net.openstack.Core.Exceptions.Response;
using net.openstack.Providers.Rackspace;
using net.openstack.Providers.Rackspace.Objects.Databases;
using Tasks.Automation.OpenStack;
using Xunit;

namespace Tasks.Automation.Tests.OpenStack
{
    public class CloudDatabasesTests : OpenStackChain
    {
        private CloudDatabasesProvider _databases;

        private CloudDatabasesProvider Databases => _databases ?? (_databases =
            Out<CloudDatabasesProvider>(new InitializeCloudDatabaseProvider(), new { CloudIdentity = Identity, IIdentityProvider = IdentityProvider, DefaultRegion = "DFW" }, "OutCloudDatabasesProvider"));

        private string Instance(string name, bool wait = true, string backup = null, string flavor = "1")
        {
            var created = Run(new CloudDatabaseCreateDatabaseInstance(), new { CloudDatabasesProvider = Databases, FlavorUriReference = flavor, DatabaseInstanceName = name, SizeInGB = 5, WaitForCompletion = (bool?)wait, BackupIdentifier = backup });
            Assert.False((bool)created["IsRequestFaulted"]);
            return ((DatabaseInstance)created["OutDatabaseInstance"]).Id.Value;
        }

        private void CreateDatabase(string instance, string name)
        {
            Assert.Equal(true, Run(new CloudDatabaseCreateDatabase(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = instance, DatabaseName = name, CharacterSet = "utf8", Collation = "utf8_general_ci" })["IsRequestCompleted"]);
        }

        private IDictionary<string, object> ListDatabases(string instance, string marker = null, int? limit = null)
        {
            return Run(new CloudDatabaseListDatabases(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = instance, MarkerDatabaseName = marker, Limit = limit });
        }

        private static IEnumerable<string> Names(IDictionary<string, object> page)
        {
            return ((List<Database>)page["Databases"]).Select(d => d.Name.Value);
        }

        [Fact]
        public void DatabaseInstancesBuildPageRestartAndGo()
        {
            var a = Instance("a", false);
            var b = Instance("b");
            var c = Instance("c");
            Func<string, string> status = id => Out<DatabaseInstance>(new CloudDatabaseGetDatabaseInstance(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = id }, "DatabaseInstance").Status.Name;
            Assert.Equal(new[] { "BUILD", "ACTIVE", "ACTIVE" }, new[] { status(a), status(a), status(b) });

            var first = Run(new CloudDatabaseListDatabaseInstances(), new { CloudDatabasesProvider = Databases, Limit = (int?)2 });
            Assert.Equal(new object[] { true, b }, new[] { first["CanHaveNextPage"], first["MarkerDatabaseInstanceIdForNextPage"] });
            var next = Run(new CloudDatabaseListDatabaseInstances(), new { CloudDatabasesProvider = Databases, MarkerDatabaseInstanceId = b, Limit = (int?)2 });
            Assert.Equal(c, Assert.Single((List<DatabaseInstance>)next["DatabaseInstances"]).Id.Value);
            Assert.Equal(false, next["CanHaveNextPage"]);

            Assert.Equal(true, Run(new CloudDatabaseRestartDatabase(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = c, WaitForCompletion = (bool?)false })["IsRequestCompleted"]);
            Fails<ServiceConflictException>(new CloudDatabaseEnableRoorUserInDatabaseInstance(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = c });
            Assert.Equal(new[] { "REBOOT", "ACTIVE" }, new[] { status(c), status(c) });

            Assert.Equal(false, Run(new CloudDatabaseCheckRootEnabledStatus(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = b })["IsRootEnabled"]);
            var root = Run(new CloudDatabaseEnableRoorUserInDatabaseInstance(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = b });
            Assert.Equal("root", root["OutRootUserName"]);
            Assert.False(string.IsNullOrEmpty((string)root["OutRootUserPassword"]));
            Assert.Equal(true, Run(new CloudDatabaseCheckRootEnabledStatus(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = b })["IsRootEnabled"]);

            Assert.Equal(true, Run(new CloudDatabaseRemoveDatabaseInstance(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = a, WaitForCompletion = (bool?)true })["IsRequestCompleted"]);
            Fails<ItemNotFoundException>(new CloudDatabaseGetDatabaseInstance(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = a });
        }

        [Fact]
        public void DatabasesAreCreatedByNamePagedAndRemoved()
        {
            var id = Instance("shop");
            CreateDatabase(id, "orders");
            CreateDatabase(id, "catalog");
            Run(new CloudDatabaseCreateDatabase(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = id, DatabaseName = "logs" });

            var first = ListDatabases(id, null, 2);
            Assert.Equal(new[] { "catalog", "logs" }, Names(first));
            Assert.Equal(true, first["CanHaveNextPage"]);
            Assert.Equal(new[] { "orders" }, Names(ListDatabases(id, (string)first["MarkerDatabaseNameForNextPage"], 2)));

            Assert.Equal(true, Run(new CloudDatabaseRemoveDatabase(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = id, DatabaseName = "catalog" })["IsRequestCompleted"]);
            Assert.Equal(new[] { "logs", "orders" }, Names(ListDatabases(id)));
            Fails<ItemNotFoundException>(new CloudDatabaseRemoveDatabase(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = id, DatabaseName = "catalog" });
            Fails<ServiceConflictException>(new CloudDatabaseCreateDatabase(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = Instance("new", false), DatabaseName = "x" });
        }

        [Fact]
        public void UsersGetAndLoseAccessToDatabases()
        {
            var id = Instance("app");
            CreateDatabase(id, "a");
            CreateDatabase(id, "b");
            Func<string, string, object> createUser = (user, dbs) => Run(new CloudDatabaseCreateUserInDatabaseInstance(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = id, Username = user, Password = "pw", CommaSeparatedDatabaseNames = dbs })["IsRequestCompelted"];
            Func<string[]> access = () => Out<List<string>>(new CloudDatabaseListDatabaseUserAccess(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = id, DatabaseUsername = "joe" }, "Databases").ToArray();
            Assert.Equal(true, createUser("joe", "a"));
            createUser("ann", "b");
            Assert.Equal("a", Assert.Single(Out<DatabaseUser>(new CloudDatabaseGetUser(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = id, UserId = "joe" }, "DatabaseUser").Databases).Value);

            var first = Run(new CloudDatabaseListDatabaseUsers(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = id, Limit = (int?)1 });
            Assert.Equal(new object[] { "ann", true }, new[] { first["MarkerDatabaseUserNameForNextPage"], first["CanHaveNextPage"] });
            var next = Run(new CloudDatabaseListDatabaseUsers(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = id, MarkerDatabaseUsername = "ann", Limit = (int?)1 });
            Assert.Equal("joe", Assert.Single((List<DatabaseUser>)next["DatabaseUsers"]).UserName.Value);

            Run(new CloudDatabaseGrantUserAccess(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = id, UserId = "joe", DatabaseName = "b" });
            Assert.Equal(new[] { "a", "b" }, access());
            Run(new CloudDatabaseRevokeUserAccess(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = id, Username = "joe", DatabaseName = "a" });
            Assert.Equal(new[] { "b" }, access());
            Fails<ItemNotFoundException>(new CloudDatabaseRevokeUserAccess(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = id, Username = "joe", DatabaseName = "a" });
            Assert.Equal(true, Run(new CloudDatabaseSetUserPassword(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = id, DatabaseName = "b", Username = "joe", Password = "pw2" })["IsRequestCompleted"]);

            Run(new CloudDatabaseRemoveUser(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = id, Username = "ann" });
            Fails<ItemNotFoundException>(new CloudDatabaseGetUser(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = id, UserId = "ann" });
            Fails<ItemNotFoundException>(new CloudDatabaseSetUserPassword(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = id, DatabaseName = "b", Username = "ann", Password = "x" });
            Assert.IsType<ItemNotFoundException>(Record.Exception(() => createUser("bob", "missing")).InnerException);
            Assert.IsType<BadServiceRequestException>(Record.Exception(() => createUser("joe", "b")).InnerException);
        }

        [Fact]
        public void DatabaseFlavorsAreListedAndChosenByIdOrHref()
        {
            var flavors = Out<List<DatabaseFlavor>>(new CloudDatabaseListFlavors(), new { CloudDatabasesProvider = Databases }, "DatabaseFlavors");
            Assert.Equal(new[] { 512, 1024, 2048, 4096, 8192, 16384 }, flavors.Select(f => f.Memory));
            Assert.Equal("1GB Instance", Out<DatabaseFlavor>(new CloudDatabaseGetFlavor(), new { CloudDatabasesProvider = Databases, FlavorId = "2" }, "DatabaseFlavor").Name);
            Fails<ItemNotFoundException>(new CloudDatabaseGetFlavor(), new { CloudDatabasesProvider = Databases, FlavorId = "9" });
            Instance("by-href", flavor: "https://dfw.databases.api.rackspacecloud.com/v1.0/1234/flavors/2");
            Assert.IsType<BadServiceRequestException>(Record.Exception(() => Instance("unknown", flavor: "9")).InnerException);
        }

        [Fact]
        public void BackupsKeepDatabasesForARestore()
        {
            var id = Instance("prod");
            var other = Instance("test");
            CreateDatabase(id, "sales");
            var backupInput = new { CloudDatabasesProvider = Databases, DatabaseInstanceId = id, BackupName = "nightly", BackupDescription = "all", WaitForCompletion = (bool?)false };
            var backup = Out<Backup>(new CloudDatabaseCreateBackup(), backupInput, "Backup").Id.Value;
            Assert.IsType<BadServiceRequestException>(Record.Exception(() => Instance("restored", backup: backup)).InnerException);
            Func<string> status = () => Out<Backup>(new CloudDatabaseGetBackup(), new { CloudDatabasesProvider = Databases, BackupId = backup }, "Backup").Status.Name;
            Assert.Equal(new[] { "NEW", "COMPLETED" }, new[] { status(), status() });
            Assert.Equal("COMPLETED", Out<Backup>(new CloudDatabaseCreateBackup(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = other, BackupName = "b", BackupDescription = "d", WaitForCompletion = (bool?)true }, "Backup").Status.Name);

            Assert.Equal(2, Out<List<Backup>>(new CloudDatabaseListDatabaseBackups(), new { CloudDatabasesProvider = Databases }, "Backups").Count);
            Assert.Equal(backup, Assert.Single(Out<List<Backup>>(new CloudDatabaseListBackupsForDatabaseInstance(), new { CloudDatabasesProvider = Databases, DatabaseInstanceId = id }, "Backups")).Id.Value);
            Assert.Equal(new[] { "sales" }, Names(ListDatabases(Instance("restored", backup: backup))));

            Assert.Equal(true, Run(new CloudDatabaseRemoveBackup(), new { CloudDatabasesProvider = Databases, BackupId = backup })["IsRequestCompleted"]);
            Fails<ItemNotFoundException>(new CloudDatabaseGetBackup(), new { CloudDatabasesProvider = Databases, BackupId = backup });
        }
    }
}
