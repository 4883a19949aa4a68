// Stands in for openstack.net's CloudFilesProvider (Rackspace Cloud Files, OpenStack Swift): containers are folders and
// objects are files under a local root (appSettings "CloudFilesRoot", default <temp>/CloudFiles), one folder per account
// and region; container metadata and CDN settings live in memory. Form POST uris point at the container folder.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using net.openstack.Core.Collections;
using net.openstack.Core.Domain;
using net.openstack.Core.Exceptions;
using net.openstack.Core.Exceptions.Response;
using net.openstack.Core.Providers;
using net.openstack.Providers.Rackspace.Objects;
using net.openstack.Providers.Rackspace.Objects.Response;

namespace net.openstack.Providers.Rackspace
{
    public class CloudFilesProvider
    {
        private const string ContainerMetaPrefix = "X-Container-Meta-";

        private static readonly string Root = ConfigurationManager.AppSettings["CloudFilesRoot"] ?? Path.Combine(Path.GetTempPath(), "CloudFiles");

        private class ContainerSettings
        {
            public Dictionary<string, string> Metadata = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public Dictionary<string, string> Cdn;
        }

        private class Account
        {
            public string Directory;
            public Dictionary<string, ContainerSettings> Containers = new Dictionary<string, ContainerSettings>();
        }

        private readonly CloudIdentity _defaultIdentity;

        /// <summary>
        /// The identityProvider argument is ignored, as is useInternalUrl in every method: calls
        /// touch local folders and memory instead of authenticating and calling Cloud Files.
        /// </summary>
        public CloudFilesProvider(CloudIdentity defaultIdentity, IIdentityProvider identityProvider)
        {
            _defaultIdentity = defaultIdentity;
        }

        private Account State(string region, CloudIdentity identity)
        {
            return Cloud.State(identity ?? _defaultIdentity, region, key => new Account { Directory = Path.Combine(Root, key) });
        }

        private string ContainerPath(string container, bool mustExist, string region, CloudIdentity identity)
        {
            if (string.IsNullOrEmpty(container))
                throw new ArgumentNullException(nameof(container));
            var path = Path.Combine(State(region, identity).Directory, container);
            if (mustExist && !Directory.Exists(path))
                throw Cloud.NotFound("Container", container);
            return path;
        }

        private ContainerSettings Settings(string container, string region, CloudIdentity identity)
        {
            ContainerPath(container, true, region, identity);
            var containers = State(region, identity).Containers;
            ContainerSettings settings;
            if (!containers.TryGetValue(container, out settings))
                containers.Add(container, settings = new ContainerSettings());
            return settings;
        }

        private static string ObjectPath(string containerPath, string objectName)
        {
            if (string.IsNullOrEmpty(objectName))
                throw new ArgumentNullException(nameof(objectName));
            return Path.Combine(containerPath, objectName.Replace('/', Path.DirectorySeparatorChar));
        }

        private static void CopyFile(string source, string target)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(source, target, true);
        }

        #region Containers

        public ObjectStore CreateContainer(string container, Dictionary<string, string> headers, string region, bool useInternalUrl, CloudIdentity identity)
        {
            var path = ContainerPath(container, false, region, identity);
            var result = Directory.Exists(path) ? ObjectStore.ContainerExists : ObjectStore.ContainerCreated;
            Directory.CreateDirectory(path);
            var metadata = Settings(container, region, identity).Metadata;
            foreach (var header in (headers ?? new Dictionary<string, string>()).Where(h => h.Key.StartsWith(ContainerMetaPrefix, StringComparison.OrdinalIgnoreCase)))
                metadata[header.Key.Substring(ContainerMetaPrefix.Length)] = header.Value;
            return result;
        }

        public void DeleteContainer(string container, bool deleteObjects, string region, bool useInternalUrl, CloudIdentity identity)
        {
            var path = ContainerPath(container, true, region, identity);
            if (!deleteObjects && Directory.EnumerateFiles(path, "*", SearchOption.AllDirectories).Any())
                throw new ContainerNotEmptyException("The container " + container + " is not empty.");
            Directory.Delete(path, true);
            State(region, identity).Containers.Remove(container);
        }

        public void DeleteContainerMetadata(string container, IEnumerable<string> keys, string region, bool useInternalUrl, CloudIdentity identity)
        {
            if (keys == null)
                throw new ArgumentNullException(nameof(keys));
            var metadata = Settings(container, region, identity).Metadata;
            foreach (var key in keys)
                metadata.Remove(key);
        }

        #endregion

        #region Objects

        public void CreateObjectFromFile(string container, string filePath, string objectName, string contentType, int chunkSize, Dictionary<string, string> headers, string region, Action<long> progressUpdated, bool useInternalUrl, CloudIdentity identity)
        {
            // The contentType, chunkSize and headers arguments are ignored, and progressUpdated is
            // called once with the file's full length. The real provider sends these with the
            // upload and reports progress as bytes are written.
            var target = ObjectPath(ContainerPath(container, true, region, identity), string.IsNullOrEmpty(objectName) ? Path.GetFileName(filePath) : objectName);
            CopyFile(filePath, target);
            progressUpdated?.Invoke(new FileInfo(target).Length);
        }

        public void CopyObject(string sourceContainer, string sourceObjectName, string destinationContainer, string destinationObjectName, string destinationContentType, Dictionary<string, string> headers, string region, bool useInternalUrl, CloudIdentity identity)
        {
            var source = ObjectPath(ContainerPath(sourceContainer, true, region, identity), sourceObjectName);
            if (!File.Exists(source))
                throw Cloud.NotFound("Object", sourceObjectName);
            CopyFile(source, ObjectPath(ContainerPath(destinationContainer, true, region, identity), destinationObjectName));
        }

        public void DeleteObject(string container, string objectName, Dictionary<string, string> headers, bool deleteSegments, string region, bool useInternalUrl, CloudIdentity identity)
        {
            // The deleteSegments argument is ignored, so no segments of a large object are
            // removed, as the real provider removes them when it is true.
            var path = ObjectPath(ContainerPath(container, true, region, identity), objectName);
            if (!File.Exists(path))
                throw Cloud.NotFound("Object", objectName);
            File.Delete(path);
        }

        public void DeleteObjects(string container, IEnumerable<string> objects, Dictionary<string, string> headers, string region, bool useInternalUrl, CloudIdentity identity)
        {
            BulkDelete(objects.Select(o => new KeyValuePair<string, string>(container, o)), headers, region, useInternalUrl, identity);
        }

        /// <summary>Deletes container/object pairs; pairs that are not there are counted as not found, as Swift's bulk delete does.</summary>
        public void BulkDelete(IEnumerable<KeyValuePair<string, string>> items, Dictionary<string, string> headers, string region, bool useInternalUrl, CloudIdentity identity)
        {
            foreach (var item in items)
            {
                var path = ObjectPath(ContainerPath(item.Key, false, region, identity), item.Value);
                if (File.Exists(path))
                    File.Delete(path);
            }
        }

        /// <summary>Uploads each file of a tar archive to uploadPath ("container" or "container/prefix"; empty: the archive's top folders are containers).</summary>
        public ExtractArchiveResponse ExtractArchiveFromFile(string filePath, string uploadPath, ArchiveFormat archiveFormat, string contentType, int chunkSize, Dictionary<string, string> headers, string region, Action<long> progressUpdated, bool useInternalUrl, CloudIdentity identity)
        {
            // The archive is unpacked locally, and progressUpdated, contentType, chunkSize and
            // headers are ignored. The real provider uploads the archive for the service to
            // extract and reports upload progress.
            var target = Path.Combine(State(region, identity).Directory, (uploadPath ?? "").Trim('/').Replace('/', Path.DirectorySeparatorChar));
            var created = 0;
            using (var file = File.OpenRead(filePath))
            using (var stream = archiveFormat == ArchiveFormat.Tar ? file
                : archiveFormat == ArchiveFormat.TarGz ? new GZipInputStream(file)
                : archiveFormat == ArchiveFormat.TarBz2 ? (Stream)new BZip2InputStream(file)
                : throw new BadServiceRequestException("Unsupported archive format " + archiveFormat))
            using (var archive = TarArchive.CreateInputTarArchive(stream, Encoding.UTF8))
            {
                archive.ProgressMessageEvent += (sender, entry, message) => created += entry.IsDirectory ? 0 : 1;
                Directory.CreateDirectory(target);
                archive.ExtractContents(target);
            }
            return new ExtractArchiveResponse(created);
        }

        #endregion

        #region CDN, static web and form POST

        public Dictionary<string, string> EnableCDNOnContainer(string container, long timeToLive, bool logRetention, string region, CloudIdentity identity)
        {
            if (timeToLive < 0)
                throw new ArgumentOutOfRangeException(nameof(timeToLive));
            var settings = Settings(container, region, identity);
            var host = settings.Cdn?["X-Cdn-Uri"].Substring(7) ?? Guid.NewGuid().ToString("N") + ".r1.cf1.rackcdn.com";
            settings.Cdn = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "X-Cdn-Enabled", "True" },
                { "X-Cdn-Uri", "http://" + host },
                { "X-Cdn-Ssl-Uri", "https://" + host.Replace(".r1.", ".ssl.") },
                { "X-Ttl", timeToLive.ToString() },
                { "X-Log-Retention", logRetention ? "True" : "False" }
            };
            return new Dictionary<string, string>(settings.Cdn);
        }

        public Dictionary<string, string> EnableCDNOnContainer(string container, bool logRetention, string region, CloudIdentity identity)
        {
            return EnableCDNOnContainer(container, 259200, logRetention, region, identity);
        }

        public Dictionary<string, string> EnableCDNOnContainer(string container, long timeToLive, string region, CloudIdentity identity)
        {
            return EnableCDNOnContainer(container, timeToLive, false, region, identity);
        }

        public Dictionary<string, string> DisableCDNOnContainer(string container, string region, CloudIdentity identity)
        {
            var settings = Settings(container, region, identity);
            if (settings.Cdn == null)
                throw Cloud.NotFound("CDN container", container);
            settings.Cdn["X-Cdn-Enabled"] = "False";
            return new Dictionary<string, string>(settings.Cdn);
        }

        public void DisableStaticWebOnContainer(string container, string region, bool useInternalUrl, CloudIdentity identity)
        {
            var metadata = Settings(container, region, identity).Metadata;
            foreach (var key in metadata.Keys.Where(k => k.StartsWith("Web-", StringComparison.OrdinalIgnoreCase)).ToList())
                metadata.Remove(key);
        }

        /// <summary>The uri and form fields of a Swift form POST (formpost middleware): HMAC-SHA1 of path, redirect, sizes and expiry.</summary>
        public Tuple<Uri, ReadOnlyDictionary<string, string>> CreateFormPostUri(string container, string objectPrefix, string key, DateTimeOffset expiration, Uri redirectUri, long maxFileSize, int maxFileCount, string region, bool useInternalUrl, CloudIdentity identity)
        {
            var uri = new Uri(new Uri(ContainerPath(container, false, region, identity) + "/"), objectPrefix);
            var expires = expiration.ToUnixTimeSeconds().ToString();
            string signature;
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key)))
            {
                var body = string.Join("\n", uri.AbsolutePath, redirectUri.AbsoluteUri, maxFileSize, maxFileCount, expires);
                signature = string.Concat(hmac.ComputeHash(Encoding.UTF8.GetBytes(body)).Select(b => b.ToString("x2")));
            }
            var fields = new Dictionary<string, string>
            {
                { "redirect", redirectUri.AbsoluteUri },
                { "max_file_size", maxFileSize.ToString() },
                { "max_file_count", maxFileCount.ToString() },
                { "expires", expires },
                { "signature", signature }
            };
            return Tuple.Create(uri, new ReadOnlyDictionary<string, string>(fields));
        }

        #endregion
    }
}

namespace net.openstack.Providers.Rackspace.Objects
{
    public sealed class ArchiveFormat : net.openstack.Core.ExtensibleEnum<ArchiveFormat>
    {
        private ArchiveFormat(string name) : base(name)
        {
        }

        public static ArchiveFormat FromName(string name)
        {
            return FromName(name, n => new ArchiveFormat(n));
        }

        public static readonly ArchiveFormat Tar = FromName("tar");
        public static readonly ArchiveFormat TarGz = FromName("tar.gz");
        public static readonly ArchiveFormat TarBz2 = FromName("tar.bz2");
    }
}

namespace net.openstack.Providers.Rackspace.Objects.Response
{
    public class ExtractArchiveResponse
    {
        internal ExtractArchiveResponse(int createdFiles)
        {
            CreatedFiles = createdFiles;
        }

        public int CreatedFiles { get; }
    }
}
