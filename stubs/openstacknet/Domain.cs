// Stands in for openstack.net's net.openstack.Core.Domain: identity, servers, images, flavors and their states.
using System;
using System.Collections.Generic;
using System.Net;
using net.openstack.Core;

namespace net.openstack.Core.Domain
{
    /// <summary>The credentials of a cloud account.</summary>
    public class CloudIdentity
    {
        public string Username { get; set; }

        public string Password { get; set; }

        public string APIKey { get; set; }
    }

    /// <summary>The answer of a successful sign-in.</summary>
    public class UserAccess
    {
        internal UserAccess(string token)
        {
            Token = token;
        }

        /// <summary>
        /// Token here is a plain string set once through the internal constructor, unlike
        /// openstack.net, where UserAccess.Token is an IdentityToken object that carries the token
        /// id together with its expiry.
        /// </summary>
        public string Token { get; }
    }

    /// <summary>
    /// This stub lists only the two container-creation results, unlike openstack.net's ObjectStore,
    /// which also has outcomes for other container and object operations.
    /// </summary>
    public enum ObjectStore
    {
        ContainerCreated,
        ContainerExists
    }

    public class Metadata : Dictionary<string, string>
    {
        public Metadata() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        internal Metadata(IDictionary<string, string> values) : base(values, StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    public sealed class ServerState : ExtensibleEnum<ServerState>
    {
        private ServerState(string name) : base(name)
        {
        }

        public static ServerState FromName(string name)
        {
            return FromName(name, n => new ServerState(n));
        }

        public static readonly ServerState Active = FromName("ACTIVE");
        public static readonly ServerState Build = FromName("BUILD");
        public static readonly ServerState Deleted = FromName("DELETED");
        public static readonly ServerState Error = FromName("ERROR");
        public static readonly ServerState HardReboot = FromName("HARD_REBOOT");
        public static readonly ServerState Migrating = FromName("MIGRATING");
        public static readonly ServerState Password = FromName("PASSWORD");
        public static readonly ServerState PrepRescue = FromName("PREP_RESCUE");
        public static readonly ServerState PrepUnrescue = FromName("PREP_UNRESCUE");
        public static readonly ServerState Reboot = FromName("REBOOT");
        public static readonly ServerState Rebuild = FromName("REBUILD");
        public static readonly ServerState Rescue = FromName("RESCUE");
        public static readonly ServerState Resize = FromName("RESIZE");
        public static readonly ServerState RevertResize = FromName("REVERT_RESIZE");
        public static readonly ServerState Suspended = FromName("SUSPENDED");
        public static readonly ServerState Unknown = FromName("UNKNOWN");
        public static readonly ServerState VerifyResize = FromName("VERIFY_RESIZE");
    }

    public sealed class ImageState : ExtensibleEnum<ImageState>
    {
        private ImageState(string name) : base(name)
        {
        }

        public static ImageState FromName(string name)
        {
            return FromName(name, n => new ImageState(n));
        }

        public static readonly ImageState Active = FromName("ACTIVE");
        public static readonly ImageState Deleted = FromName("DELETED");
        public static readonly ImageState Error = FromName("ERROR");
        public static readonly ImageState Saving = FromName("SAVING");
        public static readonly ImageState Unknown = FromName("UNKNOWN");
    }

    public sealed class ImageType : ExtensibleEnum<ImageType>
    {
        private ImageType(string name) : base(name)
        {
        }

        public static ImageType FromName(string name)
        {
            return FromName(name, n => new ImageType(n));
        }

        public static readonly ImageType Base = FromName("BASE");
        public static readonly ImageType Snapshot = FromName("SNAPSHOT");
    }

    public sealed class RebootType : ExtensibleEnum<RebootType>
    {
        private RebootType(string name) : base(name)
        {
        }

        public static RebootType FromName(string name)
        {
            return FromName(name, n => new RebootType(n));
        }

        public static readonly RebootType Hard = FromName("HARD");
        public static readonly RebootType Soft = FromName("SOFT");
    }

    public sealed class DiskConfiguration : ExtensibleEnum<DiskConfiguration>
    {
        private DiskConfiguration(string name) : base(name)
        {
        }

        public static DiskConfiguration FromName(string name)
        {
            return FromName(name, n => new DiskConfiguration(n));
        }

        public static readonly DiskConfiguration Auto = FromName("AUTO");
        public static readonly DiskConfiguration Manual = FromName("MANUAL");
    }

    public class SimpleServer
    {
        public string Id { get; internal set; }

        public string Name { get; internal set; }
    }

    public class Server : SimpleServer
    {
        public ServerState Status { get; internal set; }

        public Flavor Flavor { get; internal set; }

        public SimpleServerImage Image { get; internal set; }

        public IPAddress AccessIPv4 { get; internal set; }

        public IPAddress AccessIPv6 { get; internal set; }
    }

    /// <summary>The answer to a server creation: the new server's id and its administrator password.</summary>
    public class NewServer
    {
        public string Id { get; internal set; }

        public string AdminPassword { get; internal set; }
    }

    public class SimpleServerImage
    {
        public string Id { get; internal set; }

        public string Name { get; internal set; }
    }

    public class ServerImage : SimpleServerImage
    {
        public ImageState Status { get; internal set; }
    }

    public class Flavor
    {
        public string Id { get; internal set; }

        public string Name { get; internal set; }
    }

    public class FlavorDetails : Flavor
    {
        public int RAMInMB { get; internal set; }

        public int DiskSizeInGB { get; internal set; }
    }

    /// <summary>A block storage volume attached to a server.</summary>
    public class ServerVolume
    {
        public string Id { get; internal set; }

        public string ServerId { get; internal set; }

        public string VolumeId { get; internal set; }

        public string Device { get; internal set; }
    }

    public class VirtualInterface
    {
        public string Id { get; internal set; }

        public string MACAddress { get; internal set; }
    }

    /// <summary>The addresses of a server by network label.</summary>
    public class ServerAddresses : Dictionary<string, IPAddress[]>
    {
    }

    /// <summary>A file injected into a new server.</summary>
    public class Personality
    {
    }
}
