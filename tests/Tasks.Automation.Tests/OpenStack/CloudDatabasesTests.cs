using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using net.openstack.Providers.Rackspace.Objects.Databases;
using Tasks.Automation.OpenStack;
using Xunit;

namespace Tasks.Automation.Tests.OpenStack
{
    /// <summary>
    /// Failures of database activities are checked through the IsRequestFaulted output rather than
    /// through exceptions.
    /// </summary>
    public class CloudDatabasesTests : OpenStackChain
    {
        /// <summary>
        /// Creates a 5 GB instance and returns its id. When not waited on, the tests expect it to
        /// read BUILD first.
        /// </summary>
        private string Instance(string name, bool wait = true, string backup = null, string flavor = "1")
        {
            return Out<DatabaseInstance>(new CloudDatabaseCreateDatabaseInstance(), new { FlavorUriReference = flavor, DatabaseInstanceName = name, SizeInGB = 5, WaitForCompletion = (bool?)wait, BackupIdentifier = backup }, "OutDatabaseInstance").Id.Value;
        }

        /// <summary>Runs the activity and tells whether it reported the request as faulted.</summary>
        private bool Faulted(Activity activity, object inputs)
        {
            return (bool)Run(activity, inputs)["IsRequestFaulted"];
        }

        private void CreateDatabase(string instance, string name)
        {
            Assert.Equal(true, Run(new CloudDatabaseCreateDatabase(), new { DatabaseInstanceId = instance, DatabaseName = name, CharacterSet = "utf8", Collation = "utf8_general_ci" })["IsRequestCompleted"]);
        }

        /// <summary>
        /// A null marker and limit list from the first database without a page size.
        /// </summary>
        private IDictionary<string, object> ListDatabases(string instance, string marker = null, int? limit = null)
        {
            return Run(new CloudDatabaseListDatabases(), new { DatabaseInstanceId = instance, MarkerDatabaseName = marker, Limit = limit });
        }

        private static IEnumerable<string> Names(IDictionary<string, object> page)
        {
            return ((List<net.openstack.Providers.Rackspace.Objects.Databases.Database>)page["Databases"]).Select(d => d.Name.Value);
        }

        [Fact]
        public void DatabaseInstancesBuildPageRestartAndGo()
        {
            var a = Instance("a", false);
            var b = Instance("b");
            var c = Instance("c");
            Func<string, string> status = id => Out<DatabaseInstance>(new CloudDatabaseGetDatabaseInstance(), new { DatabaseInstanceId = id }, "DatabaseInstance").Status.Name;
            // a was not waited on, so its first read is BUILD and the next is ACTIVE.
            Assert.Equal(new[] { "BUILD", "ACTIVE", "ACTIVE" }, new[] { status(a), status(a), status(b) });

            // With three instances and pages of two, the first page ends at b, which becomes the
            // marker for the next page.
            var first = Run(new CloudDatabaseListDatabaseInstances(), new { Limit = (int?)2 });
            Assert.Equal(new object[] { true, b }, new[] { first["CanHaveNextPage"], first["MarkerDatabaseInstanceIdForNextPage"] });
            var next = Run(new CloudDatabaseListDatabaseInstances(), new { MarkerDatabaseInstanceId = b, Limit = (int?)2 });
            Assert.Equal(c, Assert.Single((List<DatabaseInstance>)next["DatabaseInstances"]).Id.Value);
            Assert.Equal(false, next["CanHaveNextPage"]);

            Assert.Equal(true, Run(new CloudDatabaseRestartDatabase(), new { DatabaseInstanceId = c, WaitForCompletion = (bool?)false })["IsRequestCompleted"]);
            // Enabling root on an instance that is rebooting faults.
            Assert.True(Faulted(new CloudDatabaseEnableRoorUserInDatabaseInstance(), new { DatabaseInstanceId = c }));
            Assert.Equal(new[] { "REBOOT", "ACTIVE" }, new[] { status(c), status(c) });

            Assert.Equal(false, Run(new CloudDatabaseCheckRootEnabledStatus(), new { DatabaseInstanceId = b })["IsRootEnabled"]);
            var root = Run(new CloudDatabaseEnableRoorUserInDatabaseInstance(), new { DatabaseInstanceId = b });
            Assert.Equal("root", root["OutRootUserName"]);
            Assert.False(string.IsNullOrEmpty((string)root["OutRootUserPassword"]));
            Assert.Equal(true, Run(new CloudDatabaseCheckRootEnabledStatus(), new { DatabaseInstanceId = b })["IsRootEnabled"]);

            Assert.Equal(true, Run(new CloudDatabaseRemoveDatabaseInstance(), new { DatabaseInstanceId = a, WaitForCompletion = (bool?)true })["IsRequestCompleted"]);
            // Once a is removed, every operation on it faults instead of throwing.
            foreach (var gone in new Activity[] { new CloudDatabaseGetDatabaseInstance(), new CloudDatabaseRemoveDatabaseInstance(), new CloudDatabaseRestartDatabase() })
                Assert.True(Faulted(gone, new { DatabaseInstanceId = a }));
        }

        [Fact]
        public void DatabasesAreCreatedByNamePagedAndRemoved()
        {
            var id = Instance("shop");
            CreateDatabase(id, "orders");
            CreateDatabase(id, "catalog");
            // No character set or collation is given, and the result is not checked.
            Run(new CloudDatabaseCreateDatabase(), new { DatabaseInstanceId = id, DatabaseName = "logs" });

            // Names come back sorted, not in creation order.
            var first = ListDatabases(id, null, 2);
            Assert.Equal(new[] { "catalog", "logs" }, Names(first));
            Assert.Equal(true, first["CanHaveNextPage"]);
            Assert.Equal(new[] { "orders" }, Names(ListDatabases(id, (string)first["MarkerDatabaseNameForNextPage"], 2)));

            Assert.Equal(true, Run(new CloudDatabaseRemoveDatabase(), new { DatabaseInstanceId = id, DatabaseName = "catalog" })["IsRequestCompleted"]);
            Assert.Equal(new[] { "logs", "orders" }, Names(ListDatabases(id)));
            // Removing the same database twice faults.
            Assert.True(Faulted(new CloudDatabaseRemoveDatabase(), new { DatabaseInstanceId = id, DatabaseName = "catalog" }));
            // A still-building instance takes no new database.
            Assert.True(Faulted(new CloudDatabaseCreateDatabase(), new { DatabaseInstanceId = Instance("new", false), DatabaseName = "x" }));
        }

        [Fact]
        public void UsersGetAndLoseAccessToDatabases()
        {
            var id = Instance("app");
            CreateDatabase(id, "a");
            CreateDatabase(id, "b");
            // Every user gets password pw. dbs is a comma-separated list of database names.
            Func<string, string, IDictionary<string, object>> createUser = (user, dbs) => Run(new CloudDatabaseCreateUserInDatabaseInstance(), new { DatabaseInstanceId = id, Username = user, Password = "pw", CommaSeparatedDatabaseNames = dbs });
            Func<string[]> access = () => Out<List<string>>(new CloudDatabaseListDatabaseUserAccess(), new { DatabaseInstanceId = id, DatabaseUsername = "joe" }, "Databases").ToArray();
            Assert.Equal(true, createUser("joe", "a")["IsRequestCompelted"]);
            createUser("ann", "b");
            Assert.Equal("a", Assert.Single(Out<DatabaseUser>(new CloudDatabaseGetUser(), new { DatabaseInstanceId = id, UserId = "joe" }, "DatabaseUser").Databases).Value);

            // Users come back by name, so ann fills the first page of one.
            var first = Run(new CloudDatabaseListDatabaseUsers(), new { DatabaseInstanceId = id, Limit = (int?)1 });
            Assert.Equal(new object[] { "ann", true }, new[] { first["MarkerDatabaseUserNameForNextPage"], first["CanHaveNextPage"] });
            var next = Run(new CloudDatabaseListDatabaseUsers(), new { DatabaseInstanceId = id, MarkerDatabaseUsername = "ann", Limit = (int?)1 });
            Assert.Equal("joe", Assert.Single((List<DatabaseUser>)next["DatabaseUsers"]).UserName.Value);

            Run(new CloudDatabaseGrantUserAccess(), new { DatabaseInstanceId = id, UserId = "joe", DatabaseName = "b" });
            Assert.Equal(new[] { "a", "b" }, access());
            Run(new CloudDatabaseRevokeUserAccess(), new { DatabaseInstanceId = id, Username = "joe", DatabaseName = "a" });
            Assert.Equal(new[] { "b" }, access());
            // Revoking access that is already revoked faults.
            Assert.True(Faulted(new CloudDatabaseRevokeUserAccess(), new { DatabaseInstanceId = id, Username = "joe", DatabaseName = "a" }));
            Assert.Equal(true, Run(new CloudDatabaseSetUserPassword(), new { DatabaseInstanceId = id, DatabaseName = "b", Username = "joe", Password = "pw2" })["IsRequestCompleted"]);

            Run(new CloudDatabaseRemoveUser(), new { DatabaseInstanceId = id, Username = "ann" });
            Assert.True(Faulted(new CloudDatabaseRemoveUser(), new { DatabaseInstanceId = id, Username = "ann" }));
            var missing = Run(new CloudDatabaseGetUser(), new { DatabaseInstanceId = id, UserId = "ann" });
            // A missing user faults and leaves the output null.
            Assert.Equal(new object[] { true, null }, new[] { missing["IsRequestFaulted"], missing["DatabaseUser"] });
            // Naming an unknown database or reusing a user name faults the create.
            Assert.Equal(true, createUser("bob", "missing")["IsRequestFaulted"]);
            Assert.Equal(true, createUser("joe", "b")["IsRequestFaulted"]);
        }

        [Fact]
        public void DatabaseFlavorsAreListedAndChosenByIdOrHref()
        {
            var flavors = Out<List<DatabaseFlavor>>(new CloudDatabaseListFlavors(), new { }, "DatabaseFlavors");
            // Flavors come back by ascending memory.
            Assert.Equal(new[] { 512, 1024, 2048, 4096, 8192, 16384 }, flavors.Select(f => f.Memory));
            Assert.Equal("1GB Instance", Out<DatabaseFlavor>(new CloudDatabaseGetFlavor(), new { FlavorId = "2" }, "DatabaseFlavor").Name);
            Assert.True(Faulted(new CloudDatabaseGetFlavor(), new { FlavorId = "9" }));
            // A flavor can be given as a full href ending in its id as well as by the bare id.
            Instance("by-href", flavor: "https://dfw.databases.api.rackspacecloud.com/v1.0/1234/flavors/2");
            Assert.True(Faulted(new CloudDatabaseCreateDatabaseInstance(), new { FlavorUriReference = "9", DatabaseInstanceName = "unknown", SizeInGB = 5 }));
        }

        [Fact]
        public void BackupsKeepDatabasesForARestore()
        {
            var id = Instance("prod");
            var other = Instance("test");
            CreateDatabase(id, "sales");
            var backupInput = new { DatabaseInstanceId = id, BackupName = "nightly", BackupDescription = "all", WaitForCompletion = (bool?)false };
            var backup = Out<Backup>(new CloudDatabaseCreateBackup(), backupInput, "Backup").Id.Value;
            // A backup still in NEW cannot seed a restore.
            Assert.True(Faulted(new CloudDatabaseCreateDatabaseInstance(), new { FlavorUriReference = "1", DatabaseInstanceName = "restored", SizeInGB = 5, BackupIdentifier = backup }));
            Func<string> status = () => Out<Backup>(new CloudDatabaseGetBackup(), new { BackupId = backup }, "Backup").Status.Name;
            Assert.Equal(new[] { "NEW", "COMPLETED" }, new[] { status(), status() });
            // Waiting on creation returns the backup already COMPLETED.
            Assert.Equal("COMPLETED", Out<Backup>(new CloudDatabaseCreateBackup(), new { DatabaseInstanceId = other, BackupName = "b", BackupDescription = "d", WaitForCompletion = (bool?)true }, "Backup").Status.Name);

            // One backup each exists on prod and on test.
            Assert.Equal(2, Out<List<Backup>>(new CloudDatabaseListDatabaseBackups(), new { }, "Backups").Count);
            Assert.Equal(backup, Assert.Single(Out<List<Backup>>(new CloudDatabaseListBackupsForDatabaseInstance(), new { DatabaseInstanceId = id }, "Backups")).Id.Value);
            // The restored instance carries the databases that were backed up.
            Assert.Equal(new[] { "sales" }, Names(ListDatabases(Instance("restored", backup: backup))));

            Assert.Equal(true, Run(new CloudDatabaseRemoveBackup(), new { BackupId = backup })["IsRequestCompleted"]);
            var removed = Run(new CloudDatabaseGetBackup(), new { BackupId = backup });
            Assert.Equal(new object[] { true, null }, new[] { removed["IsRequestFaulted"], removed["Backup"] });
        }
    }
}
