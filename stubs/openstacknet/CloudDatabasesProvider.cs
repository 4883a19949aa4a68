// Stands in for openstack.net's CloudDatabasesProvider (Rackspace Cloud Databases, Trove-like): instances with their
// databases, users, grants and root user, flavors and backups of an in-memory cloud. An instance in BUILD or REBOOT,
// or a NEW backup, is done after it has been looked at once more, or at once when the call waits for completion.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using net.openstack.Core;
using net.openstack.Core.Collections;
using net.openstack.Core.Domain;
using net.openstack.Core.Exceptions.Response;
using net.openstack.Core.Providers;
using net.openstack.Providers.Rackspace.Objects.Databases;

namespace net.openstack.Providers.Rackspace
{
    public class CloudDatabasesProvider
    {
        private static readonly DatabaseFlavor[] Flavors =
        {
            new DatabaseFlavor { Id = new FlavorId("1"), Name = "512MB Instance", Memory = 512 },
            new DatabaseFlavor { Id = new FlavorId("2"), Name = "1GB Instance", Memory = 1024 },
            new DatabaseFlavor { Id = new FlavorId("3"), Name = "2GB Instance", Memory = 2048 },
            new DatabaseFlavor { Id = new FlavorId("4"), Name = "4GB Instance", Memory = 4096 },
            new DatabaseFlavor { Id = new FlavorId("5"), Name = "8GB Instance", Memory = 8192 },
            new DatabaseFlavor { Id = new FlavorId("6"), Name = "16GB Instance", Memory = 16384 }
        };

        /// <summary>What an instance holds, and what a backup keeps of it.</summary>
        private class Contents
        {
            public SortedDictionary<string, DatabaseConfiguration> Databases = new SortedDictionary<string, DatabaseConfiguration>(StringComparer.Ordinal);
            public SortedDictionary<string, string> Passwords = new SortedDictionary<string, string>(StringComparer.Ordinal);
            public Dictionary<string, SortedSet<string>> Grants = new Dictionary<string, SortedSet<string>>();

            public Contents Copy()
            {
                return new Contents
                {
                    Databases = new SortedDictionary<string, DatabaseConfiguration>(Databases, StringComparer.Ordinal),
                    Passwords = new SortedDictionary<string, string>(Passwords, StringComparer.Ordinal),
                    Grants = Grants.ToDictionary(g => g.Key, g => new SortedSet<string>(g.Value))
                };
            }
        }

        private class Instance
        {
            public string Id, Name;
            public DatabaseInstanceStatus Status, Next;
            public bool RootEnabled;
            public Contents Contents = new Contents();
        }

        private class BackupRecord
        {
            public Backup Backup;
            public Contents Contents;
        }

        private class State
        {
            public List<Instance> Instances = new List<Instance>();
            public List<BackupRecord> Backups = new List<BackupRecord>();
        }

        private sealed class Page<T> : ReadOnlyCollectionPage<T>
        {
            private readonly bool _more;

            public Page(IList<T> items, bool more) : base(items)
            {
                _more = more;
            }

            public override bool CanHaveNextPage => _more;
        }

        private readonly CloudIdentity _defaultIdentity;
        private readonly string _defaultRegion;

        /// <summary>
        /// The identityProvider argument is ignored, and no request is ever sent: every call reads
        /// and changes the shared in-memory state kept by Cloud. The real provider authenticates
        /// through the identity provider and calls the Cloud Databases service.
        /// </summary>
        public CloudDatabasesProvider(CloudIdentity defaultIdentity, string defaultRegion, IIdentityProvider identityProvider)
        {
            _defaultIdentity = defaultIdentity;
            _defaultRegion = defaultRegion;
        }

        private State Account()
        {
            return Cloud.State(_defaultIdentity, _defaultRegion, key => new State());
        }

        private Instance Find(DatabaseInstanceId instanceId, bool mustBeActive = true)
        {
            var instance = Account().Instances.FirstOrDefault(i => i.Id == instanceId.Value);
            if (instance == null)
                throw Cloud.NotFound("Instance", instanceId.Value);
            if (mustBeActive && instance.Status != DatabaseInstanceStatus.Active)
                throw new ServiceConflictException("Instance " + instanceId.Value + " is not ACTIVE but " + instance.Status);
            return instance;
        }

        private static string FindUser(Instance instance, UserName userName)
        {
            if (!instance.Contents.Passwords.ContainsKey(userName.Value))
                throw Cloud.NotFound("User", userName.Value);
            return userName.Value;
        }

        private static string FindDatabase(Instance instance, DatabaseName databaseName)
        {
            if (!instance.Contents.Databases.ContainsKey(databaseName.Value))
                throw Cloud.NotFound("Database", databaseName.Value);
            return databaseName.Value;
        }

        private BackupRecord FindBackup(BackupId backupId)
        {
            var backup = Account().Backups.FirstOrDefault(b => b.Backup.Id.Equals(backupId));
            if (backup == null)
                throw Cloud.NotFound("Backup", backupId.Value);
            return backup;
        }

        private static DatabaseInstance Snapshot(Instance instance)
        {
            return new DatabaseInstance { Id = new DatabaseInstanceId(instance.Id), Name = instance.Name, Status = instance.Status };
        }

        private static Backup Snapshot(Backup backup)
        {
            return new Backup { Id = backup.Id, Name = backup.Name, Description = backup.Description, InstanceId = backup.InstanceId, Status = backup.Status };
        }

        private static DatabaseUser User(Instance instance, string userName)
        {
            var grants = instance.Contents.Grants[userName];
            return new DatabaseUser(new UserName(userName), grants.Select(d => new DatabaseName(d)).ToArray());
        }

        private static Page<T> Paged<T>(IEnumerable<T> items, Func<T, string> id, string marker, int? limit)
        {
            var after = Cloud.Page(items, id, marker, null);
            var page = limit.HasValue ? after.Take(limit.Value).ToList() : after;
            return new Page<T>(page, page.Count < after.Count);
        }

        #region Instances

        /// <summary>
        /// The progress argument is never reported to in this stub. The real provider, when it
        /// waits for completion, reports the instance's state through it.
        /// </summary>
        public Task<DatabaseInstance> CreateDatabaseInstanceAsync(DatabaseInstanceConfiguration configuration, AsyncCompletionOption completionOption, CancellationToken cancellationToken, IProgress<DatabaseInstance> progress)
        {
            return Task.Run(() =>
            {
                var flavorId = configuration.FlavorRef.Value.Substring(configuration.FlavorRef.Value.LastIndexOf('/') + 1);
                if (Flavors.All(f => f.Id.Value != flavorId))
                    throw new BadServiceRequestException("Flavor " + configuration.FlavorRef.Value + " could not be found.");
                var instance = new Instance
                {
                    Id = Guid.NewGuid().ToString(), Name = configuration.Name,
                    Status = DatabaseInstanceStatus.Build, Next = DatabaseInstanceStatus.Active
                };
                if (configuration.RestorePoint != null)
                {
                    var backup = FindBackup(configuration.RestorePoint.BackupId);
                    if (backup.Backup.Status != BackupStatus.Completed)
                        throw new BadServiceRequestException("Backup " + backup.Backup.Id.Value + " is not COMPLETED.");
                    instance.Contents = backup.Contents.Copy();
                }
                if (completionOption == AsyncCompletionOption.RequestCompleted)
                    Finish(instance);
                Account().Instances.Add(instance);
                return Snapshot(instance);
            }, cancellationToken);
        }

        private static void Finish(Instance instance)
        {
            instance.Status = instance.Next ?? instance.Status;
            instance.Next = null;
        }

        public Task<ReadOnlyCollectionPage<DatabaseInstance>> ListDatabaseInstancesAsync(DatabaseInstanceId marker, int? limit, CancellationToken cancellationToken)
        {
            return Task.Run(() => (ReadOnlyCollectionPage<DatabaseInstance>)Paged(Account().Instances.Select(Snapshot), i => i.Id.Value, marker?.Value, limit), cancellationToken);
        }

        /// <summary>The instance as it is now; a BUILD or REBOOT is then done.</summary>
        public Task<DatabaseInstance> GetDatabaseInstanceAsync(DatabaseInstanceId instanceId, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                var instance = Find(instanceId, false);
                var snapshot = Snapshot(instance);
                Finish(instance);
                return snapshot;
            }, cancellationToken);
        }

        /// <summary>
        /// The completionOption and progress arguments are ignored, and the instance is removed at
        /// once. The real provider, asked for RequestCompleted, waits until the service has deleted
        /// the instance.
        /// </summary>
        public Task RemoveDatabaseInstanceAsync(DatabaseInstanceId instanceId, AsyncCompletionOption completionOption, CancellationToken cancellationToken, IProgress<DatabaseInstance> progress)
        {
            return Task.Run(() => { Account().Instances.Remove(Find(instanceId, false)); }, cancellationToken);
        }

        public Task RestartDatabaseInstanceAsync(DatabaseInstanceId instanceId, AsyncCompletionOption completionOption, CancellationToken cancellationToken, IProgress<DatabaseInstance> progress)
        {
            return Task.Run(() =>
            {
                var instance = Find(instanceId);
                instance.Status = DatabaseInstanceStatus.Reboot;
                instance.Next = DatabaseInstanceStatus.Active;
                if (completionOption == AsyncCompletionOption.RequestCompleted)
                    Finish(instance);
            }, cancellationToken);
        }

        public Task<RootUser> EnableRootUserAsync(DatabaseInstanceId instanceId, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                Find(instanceId).RootEnabled = true;
                return new RootUser { Name = "root", Password = Cloud.NewPassword() };
            }, cancellationToken);
        }

        public Task<bool?> CheckRootEnabledStatusAsync(DatabaseInstanceId instanceId, CancellationToken cancellationToken)
        {
            return Task.Run(() => (bool?)Find(instanceId, false).RootEnabled, cancellationToken);
        }

        #endregion

        #region Databases, users and grants

        public Task CreateDatabaseAsync(DatabaseInstanceId instanceId, DatabaseConfiguration configuration, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                var databases = Find(instanceId).Contents.Databases;
                if (!databases.ContainsKey(configuration.Name.Value))
                    databases.Add(configuration.Name.Value, configuration);
            }, cancellationToken);
        }

        public Task<ReadOnlyCollectionPage<Database>> ListDatabasesAsync(DatabaseInstanceId instanceId, DatabaseName marker, int? limit, CancellationToken cancellationToken)
        {
            return Task.Run(() => (ReadOnlyCollectionPage<Database>)Paged(
                Find(instanceId).Contents.Databases.Values.Select(d => new Database { Name = d.Name }), d => d.Name.Value, marker?.Value, limit), cancellationToken);
        }

        public Task RemoveDatabaseAsync(DatabaseInstanceId instanceId, DatabaseName databaseName, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                var instance = Find(instanceId);
                instance.Contents.Databases.Remove(FindDatabase(instance, databaseName));
                foreach (var grants in instance.Contents.Grants.Values)
                    grants.Remove(databaseName.Value);
            }, cancellationToken);
        }

        public Task CreateUserAsync(DatabaseInstanceId instanceId, UserConfiguration user, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                var instance = Find(instanceId);
                if (instance.Contents.Passwords.ContainsKey(user.UserName.Value))
                    throw new BadServiceRequestException("User " + user.UserName.Value + " already exists.");
                var grants = new SortedSet<string>(user.Databases.Select(d => FindDatabase(instance, d)));
                instance.Contents.Passwords.Add(user.UserName.Value, user.Password);
                instance.Contents.Grants.Add(user.UserName.Value, grants);
            }, cancellationToken);
        }

        public Task<ReadOnlyCollectionPage<DatabaseUser>> ListDatabaseUsersAsync(DatabaseInstanceId instanceId, UserName marker, int? limit, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                var instance = Find(instanceId);
                return (ReadOnlyCollectionPage<DatabaseUser>)Paged(instance.Contents.Passwords.Keys.Select(u => User(instance, u)), u => u.UserName.Value, marker?.Value, limit);
            }, cancellationToken);
        }

        public Task<DatabaseUser> GetUserAsync(DatabaseInstanceId instanceId, UserName userName, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                var instance = Find(instanceId);
                return User(instance, FindUser(instance, userName));
            }, cancellationToken);
        }

        public Task RemoveUserAsync(DatabaseInstanceId instanceId, UserName userName, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                var instance = Find(instanceId);
                instance.Contents.Passwords.Remove(FindUser(instance, userName));
                instance.Contents.Grants.Remove(userName.Value);
            }, cancellationToken);
        }

        public Task SetUserPasswordAsync(DatabaseInstanceId instanceId, UserName userName, string password, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                var instance = Find(instanceId);
                instance.Contents.Passwords[FindUser(instance, userName)] = password;
            }, cancellationToken);
        }

        public Task<ReadOnlyCollection<DatabaseName>> ListUserAccessAsync(DatabaseInstanceId instanceId, UserName userName, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                var instance = Find(instanceId);
                return User(instance, FindUser(instance, userName)).Databases;
            }, cancellationToken);
        }

        public Task GrantUserAccessAsync(DatabaseInstanceId instanceId, DatabaseName databaseName, UserName userName, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                var instance = Find(instanceId);
                instance.Contents.Grants[FindUser(instance, userName)].Add(FindDatabase(instance, databaseName));
            }, cancellationToken);
        }

        public Task RevokeUserAccessAsync(DatabaseInstanceId instanceId, DatabaseName databaseName, UserName userName, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                var instance = Find(instanceId);
                if (!instance.Contents.Grants[FindUser(instance, userName)].Remove(databaseName.Value))
                    throw Cloud.NotFound("Access of user " + userName.Value + " to database", databaseName.Value);
            }, cancellationToken);
        }

        #endregion

        #region Flavors and backups

        public Task<ReadOnlyCollection<DatabaseFlavor>> ListFlavorsAsync(CancellationToken cancellationToken)
        {
            // Flavors come from the fixed table above rather than from the service, as they would
            // in the real provider. Account() is called only so that the identity still goes
            // through the sign-in check.
            return Task.Run(() =>
            {
                Account();
                return new ReadOnlyCollection<DatabaseFlavor>(Flavors);
            }, cancellationToken);
        }

        public Task<DatabaseFlavor> GetFlavorAsync(FlavorId flavorId, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                Account();
                var flavor = Flavors.FirstOrDefault(f => f.Id.Equals(flavorId));
                if (flavor == null)
                    throw Cloud.NotFound("Flavor", flavorId.Value);
                return flavor;
            }, cancellationToken);
        }

        public Task<Backup> CreateBackupAsync(BackupConfiguration configuration, AsyncCompletionOption completionOption, CancellationToken cancellationToken, IProgress<DatabaseInstance> progress)
        {
            return Task.Run(() =>
            {
                var instance = Find(configuration.InstanceId);
                var backup = new Backup
                {
                    Id = new BackupId(Guid.NewGuid().ToString()), Name = configuration.Name, Description = configuration.Description,
                    InstanceId = configuration.InstanceId,
                    Status = completionOption == AsyncCompletionOption.RequestCompleted ? BackupStatus.Completed : BackupStatus.New
                };
                Account().Backups.Add(new BackupRecord { Backup = backup, Contents = instance.Contents.Copy() });
                return Snapshot(backup);
            }, cancellationToken);
        }

        public Task<ReadOnlyCollection<Backup>> ListBackupsAsync(CancellationToken cancellationToken)
        {
            return Task.Run(() => new ReadOnlyCollection<Backup>(Account().Backups.Select(b => Snapshot(b.Backup)).ToList()), cancellationToken);
        }

        /// <summary>The backup as it is now; a NEW backup is then completed.</summary>
        public Task<Backup> GetBackupAsync(BackupId backupId, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                var backup = FindBackup(backupId).Backup;
                var snapshot = Snapshot(backup);
                backup.Status = BackupStatus.Completed;
                return snapshot;
            }, cancellationToken);
        }

        public Task RemoveBackupAsync(BackupId backupId, CancellationToken cancellationToken)
        {
            return Task.Run(() => { Account().Backups.Remove(FindBackup(backupId)); }, cancellationToken);
        }

        public Task<ReadOnlyCollection<Backup>> ListBackupsForInstanceAsync(DatabaseInstanceId instanceId, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                Find(instanceId, false);
                return new ReadOnlyCollection<Backup>(Account().Backups.Where(b => b.Backup.InstanceId.Equals(instanceId)).Select(b => Snapshot(b.Backup)).ToList());
            }, cancellationToken);
        }

        #endregion
    }
}
