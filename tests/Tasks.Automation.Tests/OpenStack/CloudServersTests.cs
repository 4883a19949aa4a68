using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using net.openstack.Core.Domain;
using net.openstack.Core.Exceptions;
using net.openstack.Core.Exceptions.Response;
using Tasks.Automation.OpenStack;
using Xunit;

namespace Tasks.Automation.Tests.OpenStack
{
    /// <summary>
    /// Each test builds a new instance of this class, so each test signs in a new account and sees
    /// only the servers it created itself.
    /// </summary>
    public class CloudServersTests : OpenStackChain
    {
        [Fact]
        public void SignInAndProvidersRefuseAnotherKeyForTheSameUser()
        {
            // Authenticates the chain's own identity, which only has an API key.
            var access = Out<UserAccess>(new AuthenticateCloudIdentity(), new { CloudIdentity = Identity }, "OutUserAccess");
            Assert.False(string.IsNullOrEmpty(access.Token));
            // Reading each property creates and caches that provider, so this checks that every
            // provider can be built for the account.
            Assert.All(new object[] { Servers, Files, Databases }, Assert.NotNull);

            // An identity holding the same key plus a password must still authenticate.
            var withPassword = Out<CloudIdentity>(new InitializeCloudIdentity(), new { Username = Identity.Username, APIKey = "key", Password = "secret" }, "OutCloudIdentity");
            Assert.NotNull(Run(new AuthenticateCloudIdentity(), new { CloudIdentity = withPassword })["OutUserAccess"]);
            // Same username with a different key must be refused.
            var wrongKey = Out<CloudIdentity>(new InitializeCloudIdentity(), new { Username = Identity.Username, APIKey = "other" }, "OutCloudIdentity");
            Fails<UserNotAuthorizedException>(new AuthenticateCloudIdentity(), new { CloudIdentity = wrongKey });
            // A username with neither key nor password must be refused.
            var noSecret = Out<CloudIdentity>(new InitializeCloudIdentity(), new { Username = "nobody" }, "OutCloudIdentity");
            Fails<UserNotAuthorizedException>(new AuthenticateCloudIdentity(), new { CloudIdentity = noSecret });
        }

        [Fact]
        public void ServerLifecycleFromBuildToDeleted()
        {
            // Flavor "3" is checked again after the update below, which must leave it unchanged.
            var web = Out<NewServer>(new CloudServerCreateServer(), new { CloudServerName = "web", ImageName = Debian, Flavor = "3", DiskConfigurationValue = "manual" }, "OutNewServer");
            // Every call reads the server's details again; nothing is cached.
            Func<string> status = () => Out<Server>(new CloudServerGetServerDetails(), new { ServerId = web.Id }, "OutServer").Status.Name;
            // The array elements are evaluated left to right. The test expects BUILD on the first
            // read and ACTIVE on the second, so no other details read of web may come before
            // these.
            Assert.Equal(new[] { "BUILD", "ACTIVE" }, new[] { status(), status() });
            var db = ActiveServer("db");

            // "we" must match "web" and not "db", so the name filter is not an exact match.
            var named = Out<List<SimpleServer>>(new ListServers(), new { Name = "we" }, "OutServers");
            Assert.Equal(web.Id, Assert.Single(named).Id);
            // Both servers are active by now; only the flavor filter keeps web out.
            var active = Out<List<SimpleServer>>(new CloudServerListServers(), new { InServerState = "active", FlavorId = "2" }, "OutSimpleServers");
            Assert.Equal(db, Assert.Single(active).Id);

            Assert.True(Out<bool>(new CloudServerUpdateServer(), new { ServerId = web.Id, ServerName = "www", IP4 = "203.0.113.7" }, "OutIsServerUpdated"));
            // Both servers use the Debian image, so this returns both, and web is picked by id.
            var details = Out<List<Server>>(new CloudServerListServerDetails(), new { ImageId = Debian }, "OutServers");
            var www = details.Single(s => s.Id == web.Id);
            Assert.Equal(new object[] { "www", "3", IPAddress.Parse("203.0.113.7") }, new object[] { www.Name, www.Flavor.Id, www.AccessIPv4 });

            Assert.True(Out<bool>(new CloudServerDeleteServer(), new { ServerId = web.Id }, "OutServerMarkedForDeletion"));
            Run(new CloudServerWaitForServerDeleted(), new { ServerId = web.Id });
            // With no filter, only db is left; the account holds nothing else.
            Assert.Equal(db, Assert.Single(Out<List<SimpleServer>>(new ListServers(), new { }, "OutServers")).Id);
            Fails<ItemNotFoundException>(new CloudServerGetServerDetails(), new { ServerId = web.Id });
            // An unknown flavor is rejected when the server is created, before any build starts.
            Fails<BadServiceRequestException>(new CloudServerCreateServer(), new { CloudServerName = "big", ImageName = Debian, Flavor = "99" });
        }

        [Fact]
        public void ServerActionsResizeRescueRebootAndRebuild()
        {
            var id = ActiveServer("app");
            var input = new { ServerId = id };
            // The expected state and error states are given in lower case as a comma-separated
            // list; Status.Name comes back in upper case, e.g. "verifyresize" gives VERIFY_RESIZE.
            Func<string, Server> waitFor = state => Out<Server>(new CloudServerWaitForServerState(), new { ServerId = id, ExpectedServerState = state, InServerErrorStates = "error,unknown" }, "OutServer");

            Assert.True(Out<bool>(new CloudServerResizeServer(), new { ServerId = id, ServerName = "app", FlavorId = "4" }, "OutIsResizing"));
            Assert.Equal("VERIFY_RESIZE", waitFor("verifyresize").Status.Name);
            Assert.True(Out<bool>(new CloudServerConfirmServerResize(), input, "OutIsResized"));
            Assert.Equal("4", waitFor("active").Flavor.Id);

            // The second resize, to flavor 5, is reverted, so the flavor stays "4".
            Run(new CloudServerResizeServer(), new { ServerId = id, ServerName = "app", FlavorId = "5" });
            waitFor("verifyresize");
            Assert.True(Out<bool>(new CloudServerRevertServerResize(), input, "OutIsResizeRequestReverted"));
            Assert.Equal("4", waitFor("active").Flavor.Id);
            // Confirming when no resize is pending conflicts.
            Fails<ServiceConflictException>(new CloudServerConfirmServerResize(), input);

            Assert.False(string.IsNullOrEmpty(Out<string>(new CloudServerRescueServer(), input, "OutResponse")));
            // A reboot while in rescue conflicts.
            Fails<ServiceConflictException>(new CloudServerRebootServer(), new { ServerId = id, InRebootType = "soft" });
            Assert.True(Out<bool>(new CloudServerUnRescueServer(), input, "OutIsUnrescued"));
            Run(new CloudServerWaitForServerActive(), input);

            Assert.True(Out<bool>(new CloudServerRebootServer(), new { ServerId = id, InRebootType = "hard" }, "OutIsRebootRequestSubmitted"));
            // "active" is listed as an error state here. Reaching it after the hard reboot, before
            // "rescue", must raise ServerEnteredErrorStateException.
            Fails<ServerEnteredErrorStateException>(new CloudServerWaitForServerState(), new { ServerId = id, ExpectedServerState = "rescue", InServerErrorStates = "active" });

            // ImageName inputs take an image id, as ImageId returns, not the display name.
            var rebuilt = Out<Server>(new CloudServerRebuildServer(), new { ServerId = id, ServerName = "app2", ImageName = ImageId("CentOS Stream 9"), FlavorId = "4", AdminPassword = "pw", CommaSeparatedMetaData = "role=app" }, "OutRebuildingServer");
            Assert.Equal("REBUILD", rebuilt.Status.Name);
            Assert.Equal("CentOS Stream 9", waitFor("active").Image.Name);
            Assert.True(Out<bool>(new CloudServerChangeAdminPassword(), new { ServerId = id, Password = "pw2" }, "OutIsPasswordChanged"));
            // Right after a password change the status is PASSWORD; the wait below brings it back
            // to active.
            Assert.Equal("PASSWORD", Out<Server>(new CloudServerGetServerDetails(), input, "OutServer").Status.Name);
            waitFor("active");
        }

        [Fact]
        public void AddressesAndVirtualInterfacesFollowTheNetworks()
        {
            // The service network shows up under the key "private" next to "public" and the named
            // network.
            var server = Out<NewServer>(new CloudServerCreateServer(), new { CloudServerName = "edge", ImageName = Debian, Flavor = "2", AttachToPublicNetwork = true, AttachToServiceNetwork = true, CommaSeparatedNetworks = "net-a" }, "OutNewServer");
            var input = new { ServerId = server.Id };
            Assert.Equal(new[] { "net-a", "private", "public" }, Out<ServerAddresses>(new CloudServerListAddresses(), input, "OutServerAddresses").Keys.OrderBy(k => k));
            var publicIps = Out<List<IPAddress>>(new CloudServerListAddressesByNetwork(), new { ServerId = server.Id, Network = "public" }, "OutIPAddresses");
            // The public network has one IPv4 and one IPv6 address, in that order.
            Assert.Equal(new[] { "InterNetwork", "InterNetworkV6" }, publicIps.Select(ip => ip.AddressFamily.ToString()));

            var vif = Out<VirtualInterface>(new CloudServerCreateVirtualInterface(), new { ServerId = server.Id, NetworkId = "net-b" }, "OutVirtualInterface");
            Assert.Single(Out<List<IPAddress>>(new CloudServerListAddressesByNetwork(), new { ServerId = server.Id, Network = "net-b" }, "OutIPAddresses"));
            // Four interfaces: public, private, net-a and the new net-b.
            Assert.Equal(4, Out<List<VirtualInterface>>(new CloudServerListServerVirtualInterfaces(), input, "OutVirtualInterfaces").Count);
            Assert.True(Out<bool>(new CloudServerDeleteVirtualInteface(), new { ServerId = server.Id, VirtualInterfaceId = vif.Id }, "OutVirtualInterfaceDeleted"));
            Assert.DoesNotContain(vif.Id, Out<List<VirtualInterface>>(new CloudServerListServerVirtualInterfaces(), input, "OutVirtualInterfaces").Select(v => v.Id));
            // Once net-b's interface is gone, asking for that network fails rather than returning
            // an empty list.
            Fails<ItemNotFoundException>(new CloudServerListAddressesByNetwork(), new { ServerId = server.Id, Network = "net-b" });
        }

        [Fact]
        public void VolumesAttachToOneServerAtATime()
        {
            var first = ActiveServer("one");
            var second = ActiveServer("two");
            // With no StorageDevice, the first attached volume gets /dev/xvdb; a given device is
            // used as is.
            Assert.Equal("/dev/xvdb", Out<ServerVolume>(new CloudServerAttachVolume(), new { ServerId = first, VolumeId = "vol-1" }, "OutServerVolume").Device);
            Run(new CloudServerAttachVolume(), new { ServerId = first, VolumeId = "vol-2", StorageDevice = "/dev/xvdf" });
            // Volumes are listed in attach order.
            Assert.Equal(new[] { "vol-1", "vol-2" }, Out<List<ServerVolume>>(new CloudServerListServerVolumes(), new { ServerId = first }, "OutServerVolumes").Select(v => v.VolumeId));
            Assert.Equal("/dev/xvdf", Out<ServerVolume>(new CloudServerGetServerVolumeDetails(), new { ServerId = first, VolumeId = "vol-2" }, "OutServerVolume").Device);
            // A volume attached to one server cannot be attached to another until it is detached.
            Fails<ServiceConflictException>(new CloudServerAttachVolume(), new { ServerId = second, VolumeId = "vol-2" });

            Assert.True(Out<bool>(new CloudServerDetachServerVolume(), new { ServerId = first, VolumeId = "vol-2" }, "OutServerVolumeDetached"));
            Run(new CloudServerAttachVolume(), new { ServerId = second, VolumeId = "vol-2" });
            Assert.Equal("vol-1", Assert.Single(Out<List<ServerVolume>>(new CloudServerListServerVolumes(), new { ServerId = first }, "OutServerVolumes")).VolumeId);
        }

        [Fact]
        public void FlavorsFilterAndPage()
        {
            // Only flavors with at least 4096 MB, in id order.
            var big = Out<List<Flavor>>(new CloudServerListFlavor(), new { MinRAMInMB = (int?)4096 }, "OutFlavors");
            Assert.Equal(new[] { "5", "6", "7", "8" }, big.Select(f => f.Id));
            // The page starts past marker "5", keeps only flavors of 80 GB disk or more, and holds
            // at most two.
            var page = Out<List<FlavorDetails>>(new CloudServerListFlavorWithDetails(), new { MinDiskInGB = (int?)80, MarkerId = "5", Limit = (int?)2 }, "OutFlavorDetails");
            Assert.Equal(new[] { 8192, 15360 }, page.Select(f => f.RAMInMB));
            Assert.Equal("1GB Standard Instance", Out<Flavor>(new CloudServerGetFlavorDetails(), new { FlavorId = "3" }, "OutFlavor").Name);
            Fails<ItemNotFoundException>(new CloudServerGetFlavorDetails(), new { FlavorId = "1" });
            // An unknown marker is a bad request, not an empty page.
            Fails<BadServiceRequestException>(new CloudServerListFlavor(), new { MarkerId = "x" });
        }

        [Fact]
        public void SnapshotImagesAreSavedListedAndDeleted()
        {
            var id = ActiveServer("app");
            // Creating the snapshot returns only a bool, so its id is looked up by name among
            // snapshot images.
            Assert.True(Out<bool>(new CloudServerCreateImage(), new { ServerId = id, ImageName = "app-snap", CommaSeparatedMetaData = "tier=web" }, "OutIsSnapshotImageCreated"));
            var imageId = ImageId("app-snap", "snapshot");
            var image = new { ImageId = imageId };
            Assert.Equal("SAVING", Out<ServerImage>(new CloudServerGetImageDetails(), image, "OutServerImage").Status.Name);
            Assert.Equal("ACTIVE", Out<ServerImage>(new CloudServerWaitForImageState(), new { ImageId = imageId, ExpectedImageState = "active", InImageErrorStates = "error" }, "OutServerImage").Status.Name);
            Run(new CloudServerWaitForImageActive(), image);

            // The type filter "base" leaves the new snapshot out.
            Assert.Equal(3, Out<List<SimpleServerImage>>(new CloudServerListImages(), new { InImageType = "base" }, "OutSimpleServerImages").Count);
            var ofServer = Out<List<ServerImage>>(new CloudServerListImagesWithDetails(), new { Server = id, InImageState = "active" }, "OutServerImages");
            Assert.Equal("app-snap", Assert.Single(ofServer).Name);

            Assert.True(Out<bool>(new CloudServerDeleteImage(), image, "OutImageDeleted"));
            Run(new CloudServerWaitForImageDeleted(), image);
            Fails<ItemNotFoundException>(new CloudServerGetImageDetails(), image);
            // The inner create runs first. Its server has not reached active, so snapshotting it
            // conflicts.
            Fails<ServiceConflictException>(new CloudServerCreateImage(), new { ServerId = Out<NewServer>(new CloudServerCreateServer(), new { CloudServerName = "new", ImageName = ImageId("CentOS Stream 9"), Flavor = "2" }, "OutNewServer").Id, ImageName = "too-early" });
        }

        /// <summary>
        /// Sorts by key so comparisons do not depend on the order the service returns. The "k=v"
        /// form joined by commas matches the CommaSeparatedMetaData input; empty metadata gives "".
        /// </summary>
        private static string Pairs(Metadata metadata)
        {
            return string.Join(",", metadata.OrderBy(m => m.Key).Select(m => m.Key + "=" + m.Value));
        }

        [Fact]
        public void ServerMetadataIsReplacedMergedAndEdited()
        {
            var server = Out<NewServer>(new CloudServerCreateServer(), new { CloudServerName = "meta", ImageName = Debian, Flavor = "2", CommaSeparatedMetaData = "a=1,b=2" }, "OutNewServer");
            var input = new { ServerId = server.Id };
            Func<string> list = () => Pairs(Out<Metadata>(new CloudServerListServerMetadata(), input, "OutServerMetadata"));
            Assert.Equal("a=1,b=2", list());
            // Update merges: b is overwritten, c is added, a is kept.
            Assert.True(Out<bool>(new CloudServerUpdateServerMetadata(), new { ServerId = server.Id, CommaSeparatedMetaData = "b=3,c=4" }, "OutIsMetadataSet"));
            Assert.Equal("a=1,b=3,c=4", list());
            // Set replaces everything, so a, b and c are gone and only x stays before y is added.
            Assert.True(Out<bool>(new CloudServerSetServerMetadata(), new { ServerId = server.Id, CommaSeparatedMetaData = "x=9" }, "OutIsMetadataSet"));
            Assert.True(Out<bool>(new CloudServerSetServerMetadataItem(), new { ServerId = server.Id, MetadataKey = "y", MetadataValue = "8" }, "OutIsMetadataSet"));
            Assert.Equal("x=9,y=8", list());
            Assert.Equal("8", Out<string>(new CloudServerGetServerMetadataItem(), new { ServerId = server.Id, MetadataKey = "y" }, "OutMetadataValue"));
            Assert.True(Out<bool>(new CloudServerDeleteServerMetadataItem(), new { ServerId = server.Id, MetadataKey = "y" }, "OutServerMetadataItemDeleted"));
            Fails<ItemNotFoundException>(new CloudServerGetServerMetadataItem(), new { ServerId = server.Id, MetadataKey = "y" });
            // Deleting a key that is already gone fails too.
            Fails<ItemNotFoundException>(new CloudServerDeleteServerMetadataItem(), new { ServerId = server.Id, MetadataKey = "y" });
        }

        [Fact]
        public void ImageMetadataIsReplacedMergedAndEdited()
        {
            var imageId = ImageId("Ubuntu 22.04 LTS (Jammy Jellyfish)");
            var input = new { ImageId = imageId };
            Func<string> list = () => Pairs(Out<Metadata>(new CloudServerListImageMetadata(), input, "OutMetadata"));
            // Set comes first so any metadata the shared image already had does not reach the
            // assertions.
            Assert.True(Out<bool>(new CloudServerSetImageMetadata(), new { ImageId = imageId, CommaSeparatedMetaData = "os=linux,ver=22" }, "OutIsMetadataSet"));
            Assert.True(Out<bool>(new CloudServerUpdateImageMetadata(), new { ImageId = imageId, CommaSeparatedMetaData = "ver=24,arch=x64" }, "OutIsMetadataSet"));
            Assert.Equal("arch=x64,os=linux,ver=24", list());
            Assert.True(Out<bool>(new CloudServerSetImageMetadataItem(), new { ImageId = imageId, MetadataKey = "os", MetadataValue = "gnu" }, "OutIsMetadataSet"));
            Assert.Equal("gnu", Out<string>(new CloudServerGetImageMetadataItem(), new { ImageId = imageId, MetadataKey = "os" }, "OutMetadataValue"));
            Assert.True(Out<bool>(new CloudServerDeleteImageMetadataItem(), new { ImageId = imageId, MetadataKey = "arch" }, "OutImageMetadataDeleted"));
            Assert.Equal("os=gnu,ver=24", list());
        }
    }
}
