// Stands in for openstack.net's CloudServersProvider (Rackspace Cloud Servers): servers, images, flavors, volumes,
// virtual interfaces and metadata of an in-memory cloud. A server or image in a passing state (BUILD, RESIZE,
// SAVING, ...) reaches the next state after it has been looked at once more, as a poll of the real service would see.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using net.openstack.Core.Domain;
using net.openstack.Core.Exceptions;
using net.openstack.Core.Exceptions.Response;

namespace net.openstack.Providers.Rackspace
{
    public class CloudServersProvider
    {
        private const string PublicNetwork = "00000000-0000-0000-0000-000000000000";
        private const string ServiceNetwork = "11111111-1111-1111-1111-111111111111";

        // States change per poll here, so a wait needs no long delay between polls.
        private static readonly TimeSpan DefaultRefreshDelay = TimeSpan.FromMilliseconds(100);

        private static readonly FlavorDetails[] Flavors =
        {
            new FlavorDetails { Id = "2", Name = "512MB Standard Instance", RAMInMB = 512, DiskSizeInGB = 20 },
            new FlavorDetails { Id = "3", Name = "1GB Standard Instance", RAMInMB = 1024, DiskSizeInGB = 40 },
            new FlavorDetails { Id = "4", Name = "2GB Standard Instance", RAMInMB = 2048, DiskSizeInGB = 80 },
            new FlavorDetails { Id = "5", Name = "4GB Standard Instance", RAMInMB = 4096, DiskSizeInGB = 160 },
            new FlavorDetails { Id = "6", Name = "8GB Standard Instance", RAMInMB = 8192, DiskSizeInGB = 320 },
            new FlavorDetails { Id = "7", Name = "15GB Standard Instance", RAMInMB = 15360, DiskSizeInGB = 620 },
            new FlavorDetails { Id = "8", Name = "30GB Standard Instance", RAMInMB = 30720, DiskSizeInGB = 1200 }
        };

        private static readonly string[,] BaseImages =
        {
            { "5cc098a5-7286-4b96-b3a2-49f4c4f82537", "Ubuntu 22.04 LTS (Jammy Jellyfish)" },
            { "8a3a9f96-b997-46fd-b7a8-a9e740796ffd", "Debian 12 (Bookworm)" },
            { "e4f1a3c7-2b5d-4e8f-9c6a-0d7b8e9f1a2b", "CentOS Stream 9" }
        };

        private class Vif
        {
            public string Id, MACAddress, Network;
            public IPAddress[] Addresses;
        }

        private class ServerRecord
        {
            public string Id, Name, ImageId, FlavorId, OldFlavorId, AdminPassword;
            public ServerState Status, Next;
            public DiskConfiguration DiskConfig;
            public IPAddress AccessIPv4, AccessIPv6;
            public DateTimeOffset Updated = DateTimeOffset.UtcNow;
            public Metadata Metadata = new Metadata();
            public List<Vif> Interfaces = new List<Vif>();
            public List<ServerVolume> Volumes = new List<ServerVolume>();
        }

        private class ImageRecord
        {
            public string Id, Name, ServerId;
            public ImageType Type;
            public ImageState Status, Next;
            public DateTimeOffset Updated = DateTimeOffset.UtcNow;
            public Metadata Metadata = new Metadata();
        }

        private class State
        {
            public List<ServerRecord> Servers = new List<ServerRecord>();
            public List<ImageRecord> Images = new List<ImageRecord>();
            public int LastAddress;

            public State()
            {
                for (var i = 0; i < BaseImages.GetLength(0); i++)
                    Images.Add(new ImageRecord { Id = BaseImages[i, 0], Name = BaseImages[i, 1], Type = ImageType.Base, Status = ImageState.Active });
            }
        }

        private readonly CloudIdentity _defaultIdentity;

        public CloudServersProvider(CloudIdentity defaultIdentity)
        {
            _defaultIdentity = defaultIdentity;
        }

        private State Account(string region, CloudIdentity identity)
        {
            return Cloud.State(identity ?? _defaultIdentity, region, key => new State());
        }

        private ServerRecord Find(string serverId, string region, CloudIdentity identity)
        {
            var server = Account(region, identity).Servers.FirstOrDefault(s => s.Id == serverId);
            if (server == null)
                throw Cloud.NotFound("Instance", serverId);
            return server;
        }

        private ServerRecord Find(string serverId, ServerState requiredState, string action, string region, CloudIdentity identity)
        {
            var server = Find(serverId, region, identity);
            if (server.Status != requiredState)
                throw new ServiceConflictException(string.Format("Cannot '{0}' instance {1} while it is in state {2}", action, serverId, server.Status));
            return server;
        }

        private ImageRecord FindImage(string imageId, string region, CloudIdentity identity)
        {
            var image = Account(region, identity).Images.FirstOrDefault(i => i.Id == imageId);
            if (image == null)
                throw Cloud.NotFound("Image", imageId);
            return image;
        }

        private static FlavorDetails FindFlavor(string id)
        {
            var flavor = Flavors.FirstOrDefault(f => f.Id == id);
            if (flavor == null)
                throw Cloud.NotFound("Flavor", id);
            return flavor;
        }

        private static void Change(ServerRecord server, ServerState status, ServerState next)
        {
            server.Status = status;
            server.Next = next;
            server.Updated = DateTimeOffset.UtcNow;
        }

        /// <summary>
        /// Only the ID, name, status, access addresses, flavor and image are filled in; the other
        /// properties of the returned Server are left unset. The real provider's Server objects
        /// carry the service's full description of the server, including its addresses, metadata
        /// and progress.
        /// </summary>
        private Server Snapshot(ServerRecord s, string region, CloudIdentity identity)
        {
            var flavor = FindFlavor(s.FlavorId);
            var image = Account(region, identity).Images.FirstOrDefault(i => i.Id == s.ImageId);
            return new Server
            {
                Id = s.Id, Name = s.Name, Status = s.Status, AccessIPv4 = s.AccessIPv4, AccessIPv6 = s.AccessIPv6,
                Flavor = new Flavor { Id = flavor.Id, Name = flavor.Name },
                Image = new SimpleServerImage { Id = s.ImageId, Name = image?.Name }
            };
        }

        private Vif NewInterface(State state, string network)
        {
            var n = ++state.LastAddress;
            var label = network == PublicNetwork ? "public" : network == ServiceNetwork ? "private" : network;
            var v4 = label == "public" ? "198.51.100." : label == "private" ? "10.176." + (n / 250) + "." : "192.168." + (n / 250) + ".";
            var addresses = new List<IPAddress> { IPAddress.Parse(v4 + (n % 250 + 1)) };
            if (label == "public")
                addresses.Add(IPAddress.Parse("2001:db8::" + n.ToString("x")));
            return new Vif { Id = Guid.NewGuid().ToString(), MACAddress = "BC:76:4E:00:" + (n / 256).ToString("X2") + ":" + (n % 256).ToString("X2"), Network = label, Addresses = addresses.ToArray() };
        }

        #region Servers

        public IEnumerable<SimpleServer> ListServers(string imageId, string flavorId, string name, ServerState status, string markerId, int? limit, DateTimeOffset? changesSince, string region, CloudIdentity identity)
        {
            return ListServersWithDetails(imageId, flavorId, name, status, markerId, limit, changesSince, region, identity)
                .Select(s => new SimpleServer { Id = s.Id, Name = s.Name }).ToList();
        }

        public IEnumerable<Server> ListServersWithDetails(string imageId, string flavorId, string name, ServerState status, string markerId, int? limit, DateTimeOffset? changesSince, string region, CloudIdentity identity)
        {
            var servers = Account(region, identity).Servers.Where(s =>
                s.Status != ServerState.Deleted
                && (imageId == null || s.ImageId == imageId)
                && (flavorId == null || s.FlavorId == flavorId)
                && (name == null || s.Name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
                && (status == null || s.Status == status)
                && (changesSince == null || s.Updated >= changesSince));
            return Cloud.Page(servers, s => s.Id, markerId, limit).Select(s => Snapshot(s, region, identity)).ToList();
        }

        /// <summary>
        /// The personality files passed here are never stored or applied, and the disk
        /// configuration is kept but never reported back. The real provider sends the personality
        /// files to the service to be written onto the new server.
        /// </summary>
        public NewServer CreateServer(string cloudServerName, string imageName, string flavor, DiskConfiguration diskConfig, Metadata metadata, Personality[] personality, bool attachToServiceNetwork, bool attachToPublicNetwork, IEnumerable<string> networks, string region, CloudIdentity identity)
        {
            if (string.IsNullOrEmpty(cloudServerName))
                throw new ArgumentNullException(nameof(cloudServerName));
            var state = Account(region, identity);
            var image = state.Images.FirstOrDefault(i => i.Id == imageName);
            if (image == null || image.Status != ImageState.Active)
                throw new BadServiceRequestException("Can not find requested image " + imageName);
            if (Flavors.All(f => f.Id != flavor))
                throw new BadServiceRequestException("Flavor's ID " + flavor + " could not be found.");

            var server = new ServerRecord
            {
                Id = Guid.NewGuid().ToString(), Name = cloudServerName, ImageId = imageName, FlavorId = flavor,
                AdminPassword = Cloud.NewPassword(), DiskConfig = diskConfig ?? DiskConfiguration.Auto,
                Status = ServerState.Build, Next = ServerState.Active
            };
            if (metadata != null)
                server.Metadata = new Metadata(metadata);
            if (attachToPublicNetwork)
                server.Interfaces.Add(NewInterface(state, PublicNetwork));
            if (attachToServiceNetwork)
                server.Interfaces.Add(NewInterface(state, ServiceNetwork));
            foreach (var network in networks ?? Enumerable.Empty<string>())
                server.Interfaces.Add(NewInterface(state, network));
            state.Servers.Add(server);
            return new NewServer { Id = server.Id, AdminPassword = server.AdminPassword };
        }

        /// <summary>The server as it is now; a passing state then moves on, and a deleted server then goes away.</summary>
        public Server GetDetails(string serverId, string region, CloudIdentity identity)
        {
            var server = Find(serverId, region, identity);
            var details = Snapshot(server, region, identity);
            if (server.Status == ServerState.Deleted)
                Account(region, identity).Servers.Remove(server);
            else if (server.Next != null)
                Change(server, server.Next, null);
            return details;
        }

        public bool UpdateServer(string serverId, string name, IPAddress accessIPv4, IPAddress accessIPv6, string region, CloudIdentity identity)
        {
            var server = Find(serverId, region, identity);
            server.Name = string.IsNullOrEmpty(name) ? server.Name : name;
            server.AccessIPv4 = accessIPv4 ?? server.AccessIPv4;
            server.AccessIPv6 = accessIPv6 ?? server.AccessIPv6;
            server.Updated = DateTimeOffset.UtcNow;
            return true;
        }

        public bool DeleteServer(string serverId, string region, CloudIdentity identity)
        {
            var server = Find(serverId, region, identity);
            server.Volumes.Clear();
            Change(server, ServerState.Deleted, null);
            return true;
        }

        /// <summary>
        /// The progress callback is never invoked in this stub. The real provider reports the
        /// server's progress to it on each poll while waiting.
        /// </summary>
        public Server WaitForServerState(string serverId, ServerState expectedState, ServerState[] errorStates, int refreshCount, TimeSpan? refreshDelay, Action<int> progressUpdatedCallback, string region, CloudIdentity identity)
        {
            var details = GetDetails(serverId, region, identity);
            for (var count = 0; details.Status != expectedState && !errorStates.Contains(details.Status) && count < refreshCount; count++)
            {
                Thread.Sleep(refreshDelay ?? DefaultRefreshDelay);
                details = GetDetails(serverId, region, identity);
            }
            if (errorStates.Contains(details.Status))
                throw new ServerEnteredErrorStateException(details.Status);
            return details;
        }

        public Server WaitForServerActive(string serverId, int refreshCount, TimeSpan? refreshDelay, Action<int> progressUpdatedCallback, string region, CloudIdentity identity)
        {
            return WaitForServerState(serverId, ServerState.Active, new[] { ServerState.Error, ServerState.Unknown, ServerState.Suspended }, refreshCount, refreshDelay, progressUpdatedCallback, region, identity);
        }

        public void WaitForServerDeleted(string serverId, int refreshCount, TimeSpan? refreshDelay, Action<int> progressUpdatedCallback, string region, CloudIdentity identity)
        {
            try
            {
                WaitForServerState(serverId, ServerState.Deleted, new[] { ServerState.Error, ServerState.Unknown, ServerState.Suspended }, refreshCount, refreshDelay, progressUpdatedCallback, region, identity);
            }
            catch (ItemNotFoundException)
            {
                // the server is gone
            }
        }

        #endregion

        #region Server actions

        public bool ChangeAdministratorPassword(string serverId, string password, string region, CloudIdentity identity)
        {
            var server = Find(serverId, ServerState.Active, "changePassword", region, identity);
            server.AdminPassword = password;
            Change(server, ServerState.Password, ServerState.Active);
            return true;
        }

        public bool RebootServer(string serverId, RebootType rebootType, string region, CloudIdentity identity)
        {
            var server = Find(serverId, ServerState.Active, "reboot", region, identity);
            Change(server, rebootType == RebootType.Hard ? ServerState.HardReboot : ServerState.Reboot, ServerState.Active);
            return true;
        }

        /// <summary>
        /// The personality argument is ignored, and the administrator password is replaced even
        /// when the argument is null. The real provider passes the personality to the service with
        /// the rebuild request.
        /// </summary>
        public Server RebuildServer(string serverId, string serverName, string imageName, string flavor, string adminPassword, IPAddress accessIPv4, IPAddress accessIPv6, Metadata metadata, DiskConfiguration diskConfig, Personality personality, string region, CloudIdentity identity)
        {
            var server = Find(serverId, ServerState.Active, "rebuild", region, identity);
            if (FindImage(imageName, region, identity).Status != ImageState.Active)
                throw new BadServiceRequestException("Image " + imageName + " is not active.");
            server.FlavorId = string.IsNullOrEmpty(flavor) ? server.FlavorId : FindFlavor(flavor).Id;
            server.Name = string.IsNullOrEmpty(serverName) ? server.Name : serverName;
            server.ImageId = imageName;
            server.AdminPassword = adminPassword;
            server.AccessIPv4 = accessIPv4 ?? server.AccessIPv4;
            server.AccessIPv6 = accessIPv6 ?? server.AccessIPv6;
            server.DiskConfig = diskConfig ?? server.DiskConfig;
            if (metadata != null)
                server.Metadata = new Metadata(metadata);
            Change(server, ServerState.Rebuild, ServerState.Active);
            return Snapshot(server, region, identity);
        }

        public bool ResizeServer(string serverId, string serverName, string flavor, DiskConfiguration diskConfig, string region, CloudIdentity identity)
        {
            var server = Find(serverId, ServerState.Active, "resize", region, identity);
            if (FindFlavor(flavor).Id == server.FlavorId)
                throw new BadServiceRequestException("When resizing, instances must change flavor!");
            server.OldFlavorId = server.FlavorId;
            server.FlavorId = flavor;
            server.Name = string.IsNullOrEmpty(serverName) ? server.Name : serverName;
            server.DiskConfig = diskConfig ?? server.DiskConfig;
            Change(server, ServerState.Resize, ServerState.VerifyResize);
            return true;
        }

        public bool ConfirmServerResize(string serverId, string region, CloudIdentity identity)
        {
            Change(Find(serverId, ServerState.VerifyResize, "confirmResize", region, identity), ServerState.Active, null);
            return true;
        }

        public bool RevertServerResize(string serverId, string region, CloudIdentity identity)
        {
            var server = Find(serverId, ServerState.VerifyResize, "revertResize", region, identity);
            server.FlavorId = server.OldFlavorId;
            Change(server, ServerState.RevertResize, ServerState.Active);
            return true;
        }

        /// <summary>Puts the server in rescue mode; returns the rescue system's administrator password.</summary>
        public string RescueServer(string serverId, string region, CloudIdentity identity)
        {
            Change(Find(serverId, ServerState.Active, "rescue", region, identity), ServerState.Rescue, null);
            return Cloud.NewPassword();
        }

        public bool UnRescueServer(string serverId, string region, CloudIdentity identity)
        {
            Change(Find(serverId, ServerState.Rescue, "unrescue", region, identity), ServerState.PrepUnrescue, ServerState.Active);
            return true;
        }

        #endregion

        #region Addresses, virtual interfaces and volumes

        public ServerAddresses ListAddresses(string serverId, string region, CloudIdentity identity)
        {
            var addresses = new ServerAddresses();
            foreach (var vif in Find(serverId, region, identity).Interfaces)
                addresses[vif.Network] = vif.Addresses;
            return addresses;
        }

        public IEnumerable<IPAddress> ListAddressesByNetwork(string serverId, string network, string region, CloudIdentity identity)
        {
            var vif = Find(serverId, region, identity).Interfaces.FirstOrDefault(v => v.Network == network);
            if (vif == null)
                throw Cloud.NotFound("Network", network);
            return vif.Addresses.ToList();
        }

        public IEnumerable<VirtualInterface> ListVirtualInterfaces(string serverId, string region, CloudIdentity identity)
        {
            return Find(serverId, region, identity).Interfaces.Select(v => new VirtualInterface { Id = v.Id, MACAddress = v.MACAddress }).ToList();
        }

        public VirtualInterface CreateVirtualInterface(string serverId, string networkId, string region, CloudIdentity identity)
        {
            var server = Find(serverId, region, identity);
            var vif = NewInterface(Account(region, identity), networkId);
            if (server.Interfaces.Any(v => v.Network == vif.Network))
                throw new BadServiceRequestException("Server " + serverId + " already has an interface on network " + networkId);
            server.Interfaces.Add(vif);
            return new VirtualInterface { Id = vif.Id, MACAddress = vif.MACAddress };
        }

        public bool DeleteVirtualInterface(string serverId, string virtualInterfaceId, string region, CloudIdentity identity)
        {
            if (Find(serverId, region, identity).Interfaces.RemoveAll(v => v.Id == virtualInterfaceId) == 0)
                throw Cloud.NotFound("Virtual interface", virtualInterfaceId);
            return true;
        }

        public ServerVolume AttachServerVolume(string serverId, string volumeId, string storageDevice, string region, CloudIdentity identity)
        {
            var server = Find(serverId, region, identity);
            if (Account(region, identity).Servers.Any(s => s.Volumes.Any(v => v.VolumeId == volumeId)))
                throw new ServiceConflictException("Volume " + volumeId + " is already attached.");
            var volume = new ServerVolume
            {
                Id = volumeId, ServerId = serverId, VolumeId = volumeId,
                Device = string.IsNullOrEmpty(storageDevice) ? "/dev/xvd" + (char)('b' + server.Volumes.Count) : storageDevice
            };
            server.Volumes.Add(volume);
            return volume;
        }

        public IEnumerable<ServerVolume> ListServerVolumes(string serverId, string region, CloudIdentity identity)
        {
            return Find(serverId, region, identity).Volumes.ToList();
        }

        public ServerVolume GetServerVolumeDetails(string serverId, string volumeId, string region, CloudIdentity identity)
        {
            var volume = Find(serverId, region, identity).Volumes.FirstOrDefault(v => v.Id == volumeId);
            if (volume == null)
                throw Cloud.NotFound("Volume attachment", volumeId);
            return volume;
        }

        public bool DetachServerVolume(string serverId, string volumeId, string region, CloudIdentity identity)
        {
            var server = Find(serverId, region, identity);
            server.Volumes.Remove(GetServerVolumeDetails(serverId, volumeId, region, identity));
            return true;
        }

        #endregion

        #region Flavors and images

        public IEnumerable<Flavor> ListFlavors(int? minDiskInGB, int? minRamInMB, string markerId, int? limit, string region, CloudIdentity identity)
        {
            return ListFlavorsWithDetails(minDiskInGB, minRamInMB, markerId, limit, region, identity).Select(f => new Flavor { Id = f.Id, Name = f.Name }).ToList();
        }

        public IEnumerable<FlavorDetails> ListFlavorsWithDetails(int? minDiskInGB, int? minRamInMB, string markerId, int? limit, string region, CloudIdentity identity)
        {
            Account(region, identity);
            return Cloud.Page(Flavors.Where(f => f.DiskSizeInGB >= minDiskInGB.GetValueOrDefault() && f.RAMInMB >= minRamInMB.GetValueOrDefault()), f => f.Id, markerId, limit);
        }

        public FlavorDetails GetFlavor(string id, string region, CloudIdentity identity)
        {
            Account(region, identity);
            return FindFlavor(id);
        }

        public bool CreateImage(string serverId, string imageName, Metadata metadata, string region, CloudIdentity identity)
        {
            Find(serverId, ServerState.Active, "createImage", region, identity);
            Account(region, identity).Images.Add(new ImageRecord
            {
                Id = Guid.NewGuid().ToString(), Name = imageName, ServerId = serverId, Type = ImageType.Snapshot,
                Status = ImageState.Saving, Next = ImageState.Active, Metadata = new Metadata(metadata ?? new Metadata())
            });
            return true;
        }

        public IEnumerable<SimpleServerImage> ListImages(string server, string imageName, ImageState imageStatus, DateTimeOffset? changesSince, string markerId, int? limit, ImageType imageType, string region, CloudIdentity identity)
        {
            return ListImagesWithDetails(server, imageName, imageStatus, changesSince, markerId, limit, imageType, region, identity)
                .Select(i => new SimpleServerImage { Id = i.Id, Name = i.Name }).ToList();
        }

        public IEnumerable<ServerImage> ListImagesWithDetails(string server, string imageName, ImageState imageStatus, DateTimeOffset? changesSince, string markerId, int? limit, ImageType imageType, string region, CloudIdentity identity)
        {
            var images = Account(region, identity).Images.Where(i =>
                (server == null || i.ServerId == server)
                && (imageName == null || i.Name == imageName)
                && (imageStatus == null || i.Status == imageStatus)
                && (changesSince == null || i.Updated >= changesSince)
                && (imageType == null || i.Type == imageType));
            return Cloud.Page(images, i => i.Id, markerId, limit).Select(i => new ServerImage { Id = i.Id, Name = i.Name, Status = i.Status }).ToList();
        }

        /// <summary>The image as it is now; a passing state then moves on, and a deleted image then goes away.</summary>
        public ServerImage GetImage(string imageId, string region, CloudIdentity identity)
        {
            var image = FindImage(imageId, region, identity);
            var details = new ServerImage { Id = image.Id, Name = image.Name, Status = image.Status };
            if (image.Status == ImageState.Deleted)
                Account(region, identity).Images.Remove(image);
            else if (image.Next != null)
            {
                image.Status = image.Next;
                image.Next = null;
                image.Updated = DateTimeOffset.UtcNow;
            }
            return details;
        }

        public bool DeleteImage(string imageId, string region, CloudIdentity identity)
        {
            var image = FindImage(imageId, region, identity);
            image.Status = ImageState.Deleted;
            image.Next = null;
            image.Updated = DateTimeOffset.UtcNow;
            return true;
        }

        /// <summary>
        /// The progress callback is never invoked here either. The real provider reports the
        /// image's progress to it on each poll while waiting.
        /// </summary>
        public ServerImage WaitForImageState(string imageId, ImageState expectedState, ImageState[] errorStates, int refreshCount, TimeSpan? refreshDelay, Action<int> progressUpdatedCallback, string region, CloudIdentity identity)
        {
            var details = GetImage(imageId, region, identity);
            for (var count = 0; details.Status != expectedState && !errorStates.Contains(details.Status) && count < refreshCount; count++)
            {
                Thread.Sleep(refreshDelay ?? DefaultRefreshDelay);
                details = GetImage(imageId, region, identity);
            }
            if (errorStates.Contains(details.Status))
                throw new ImageEnteredErrorStateException(details.Status);
            return details;
        }

        public ServerImage WaitForImageActive(string imageId, int refreshCount, TimeSpan? refreshDelay, Action<int> progressUpdatedCallback, string region, CloudIdentity identity)
        {
            return WaitForImageState(imageId, ImageState.Active, new[] { ImageState.Error, ImageState.Unknown }, refreshCount, refreshDelay, progressUpdatedCallback, region, identity);
        }

        public void WaitForImageDeleted(string imageId, int refreshCount, TimeSpan? refreshDelay, Action<int> progressUpdatedCallback, string region, CloudIdentity identity)
        {
            try
            {
                WaitForImageState(imageId, ImageState.Deleted, new[] { ImageState.Error, ImageState.Unknown }, refreshCount, refreshDelay, progressUpdatedCallback, region, identity);
            }
            catch (ItemNotFoundException)
            {
                // the image is gone
            }
        }

        #endregion

        #region Metadata

        private static string Item(Metadata metadata, string key)
        {
            string value;
            if (!metadata.TryGetValue(key, out value))
                throw Cloud.NotFound("Metadata item", key);
            return value;
        }

        private static bool Replace(Metadata target, Metadata metadata, bool clear)
        {
            if (metadata == null)
                throw new ArgumentNullException(nameof(metadata));
            if (clear)
                target.Clear();
            foreach (var pair in metadata)
                target[pair.Key] = pair.Value;
            return true;
        }

        public Metadata ListServerMetadata(string serverId, string region, CloudIdentity identity)
        {
            return new Metadata(Find(serverId, region, identity).Metadata);
        }

        public bool SetServerMetadata(string serverId, Metadata metadata, string region, CloudIdentity identity)
        {
            return Replace(Find(serverId, region, identity).Metadata, metadata, true);
        }

        public bool UpdateServerMetadata(string serverId, Metadata metadata, string region, CloudIdentity identity)
        {
            return Replace(Find(serverId, region, identity).Metadata, metadata, false);
        }

        public string GetServerMetadataItem(string serverId, string key, string region, CloudIdentity identity)
        {
            return Item(Find(serverId, region, identity).Metadata, key);
        }

        public bool SetServerMetadataItem(string serverId, string key, string value, string region, CloudIdentity identity)
        {
            Find(serverId, region, identity).Metadata[key] = value;
            return true;
        }

        public bool DeleteServerMetadataItem(string serverId, string key, string region, CloudIdentity identity)
        {
            var metadata = Find(serverId, region, identity).Metadata;
            return metadata.Remove(key) || Item(metadata, key) == null;
        }

        public Metadata ListImageMetadata(string imageId, string region, CloudIdentity identity)
        {
            return new Metadata(FindImage(imageId, region, identity).Metadata);
        }

        public bool SetImageMetadata(string imageId, Metadata metadata, string region, CloudIdentity identity)
        {
            return Replace(FindImage(imageId, region, identity).Metadata, metadata, true);
        }

        public bool UpdateImageMetadata(string imageId, Metadata metadata, string region, CloudIdentity identity)
        {
            return Replace(FindImage(imageId, region, identity).Metadata, metadata, false);
        }

        public string GetImageMetadataItem(string imageId, string key, string region, CloudIdentity identity)
        {
            return Item(FindImage(imageId, region, identity).Metadata, key);
        }

        public bool SetImageMetadataItem(string imageId, string key, string value, string region, CloudIdentity identity)
        {
            FindImage(imageId, region, identity).Metadata[key] = value;
            return true;
        }

        public bool DeleteImageMetadataItem(string imageId, string key, string region, CloudIdentity identity)
        {
            var metadata = FindImage(imageId, region, identity).Metadata;
            return metadata.Remove(key) || Item(metadata, key) == null;
        }

        #endregion
    }
}
