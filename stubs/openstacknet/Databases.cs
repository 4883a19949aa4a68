// Stands in for openstack.net's net.openstack.Providers.Rackspace.Objects.Databases: the identifiers, configurations
// and answers of Rackspace Cloud Databases.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using net.openstack.Core;

namespace net.openstack.Core
{
    /// <summary>Base of the typed identifiers: a non-empty string value, compared by value.</summary>
    public abstract class ResourceIdentifier<T> where T : ResourceIdentifier<T>
    {
        protected ResourceIdentifier(string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            if (value.Length == 0)
                throw new ArgumentException("value cannot be empty", nameof(value));
            Value = value;
        }

        public string Value { get; }

        public override bool Equals(object obj)
        {
            return obj is T other && other.Value == Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value;
        }
    }
}

namespace net.openstack.Providers.Rackspace.Objects.Databases
{
    public sealed class DatabaseInstanceId : ResourceIdentifier<DatabaseInstanceId>
    {
        public DatabaseInstanceId(string id) : base(id)
        {
        }
    }

    public sealed class DatabaseName : ResourceIdentifier<DatabaseName>
    {
        public DatabaseName(string name) : base(name)
        {
        }
    }

    public sealed class UserName : ResourceIdentifier<UserName>
    {
        public UserName(string name) : base(name)
        {
        }
    }

    public sealed class BackupId : ResourceIdentifier<BackupId>
    {
        public BackupId(string id) : base(id)
        {
        }
    }

    public sealed class FlavorId : ResourceIdentifier<FlavorId>
    {
        public FlavorId(string id) : base(id)
        {
        }
    }

    /// <summary>A flavor's id or its href (…/flavors/id).</summary>
    public sealed class FlavorRef : ResourceIdentifier<FlavorRef>
    {
        public FlavorRef(string id) : base(id)
        {
        }
    }

    public sealed class DatabaseInstanceStatus : ExtensibleEnum<DatabaseInstanceStatus>
    {
        private DatabaseInstanceStatus(string name) : base(name)
        {
        }

        public static DatabaseInstanceStatus FromName(string name)
        {
            return FromName(name, n => new DatabaseInstanceStatus(n));
        }

        public static readonly DatabaseInstanceStatus Active = FromName("ACTIVE");
        public static readonly DatabaseInstanceStatus Build = FromName("BUILD");
        public static readonly DatabaseInstanceStatus Reboot = FromName("REBOOT");
    }

    public sealed class BackupStatus : ExtensibleEnum<BackupStatus>
    {
        private BackupStatus(string name) : base(name)
        {
        }

        public static BackupStatus FromName(string name)
        {
            return FromName(name, n => new BackupStatus(n));
        }

        public static readonly BackupStatus New = FromName("NEW");
        public static readonly BackupStatus Completed = FromName("COMPLETED");
    }

    public class DatabaseConfiguration
    {
        public DatabaseConfiguration(DatabaseName name) : this(name, null, null)
        {
        }

        public DatabaseConfiguration(DatabaseName name, string characterSet, string collate)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));
            Name = name;
            CharacterSet = characterSet;
            Collate = collate;
        }

        public DatabaseName Name { get; }

        public string CharacterSet { get; }

        public string Collate { get; }
    }

    public class DatabaseVolumeConfiguration
    {
        public DatabaseVolumeConfiguration(int size)
        {
            if (size <= 0)
                throw new ArgumentOutOfRangeException(nameof(size));
            Size = size;
        }

        public int Size { get; }
    }

    public class RestorePoint
    {
        public RestorePoint(BackupId backupId)
        {
            if (backupId == null)
                throw new ArgumentNullException(nameof(backupId));
            BackupId = backupId;
        }

        public BackupId BackupId { get; }
    }

    public class DatabaseInstanceConfiguration
    {
        public DatabaseInstanceConfiguration(FlavorRef flavorRef, DatabaseVolumeConfiguration volume, string name)
            : this(flavorRef, volume, name, null)
        {
        }

        public DatabaseInstanceConfiguration(FlavorRef flavorRef, DatabaseVolumeConfiguration volume, string name, RestorePoint restorePoint)
        {
            if (flavorRef == null)
                throw new ArgumentNullException(nameof(flavorRef));
            if (volume == null)
                throw new ArgumentNullException(nameof(volume));
            FlavorRef = flavorRef;
            Volume = volume;
            Name = name;
            RestorePoint = restorePoint;
        }

        public FlavorRef FlavorRef { get; }

        public DatabaseVolumeConfiguration Volume { get; }

        public string Name { get; }

        public RestorePoint RestorePoint { get; }
    }

    public class UserConfiguration
    {
        public UserConfiguration(UserName userName, string password, params DatabaseName[] databases)
        {
            if (userName == null)
                throw new ArgumentNullException(nameof(userName));
            UserName = userName;
            Password = password;
            Databases = new ReadOnlyCollection<DatabaseName>(databases ?? new DatabaseName[0]);
        }

        public UserName UserName { get; }

        public string Password { get; }

        public ReadOnlyCollection<DatabaseName> Databases { get; }
    }

    /// <summary>A user of a database instance as the service lists it (without password).</summary>
    public class DatabaseUser : UserConfiguration
    {
        internal DatabaseUser(UserName userName, DatabaseName[] databases) : base(userName, null, databases)
        {
        }
    }

    public class BackupConfiguration
    {
        public BackupConfiguration(DatabaseInstanceId instanceId, string name, string description)
        {
            if (instanceId == null)
                throw new ArgumentNullException(nameof(instanceId));
            InstanceId = instanceId;
            Name = name;
            Description = description;
        }

        public DatabaseInstanceId InstanceId { get; }

        public string Name { get; }

        public string Description { get; }
    }

    /// <summary>
    /// In openstack.net this answer also carries more fields, such as flavor, volume and host name;
    /// this stub keeps only id, name and status.
    /// </summary>
    public class DatabaseInstance
    {
        public DatabaseInstanceId Id { get; internal set; }

        public string Name { get; internal set; }

        public DatabaseInstanceStatus Status { get; internal set; }
    }

    public class Database
    {
        public DatabaseName Name { get; internal set; }
    }

    public class RootUser
    {
        public string Name { get; internal set; }

        public string Password { get; internal set; }
    }

    public class Backup
    {
        public BackupId Id { get; internal set; }

        public string Name { get; internal set; }

        public string Description { get; internal set; }

        public DatabaseInstanceId InstanceId { get; internal set; }

        public BackupStatus Status { get; internal set; }
    }

    public class DatabaseFlavor
    {
        public FlavorId Id { get; internal set; }

        public string Name { get; internal set; }

        public int Memory { get; internal set; }
    }
}
