using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using net.openstack.Core.Collections;
using net.openstack.Core.Exceptions;
using net.openstack.Core.Exceptions.Response;
using net.openstack.Providers.Rackspace.Objects.Response;
using Tasks.Automation.OpenStack;
using Xunit;

namespace Tasks.Automation.Tests.OpenStack
{
    /// <summary>
    /// Cloud Files activities throw on failure, so errors are checked with Fails rather than an
    /// output flag.
    /// </summary>
    public class CloudFilesTests : OpenStackChain
    {
        private IDictionary<string, object> CreateContainer(string name)
        {
            // Metadata headers use the X-Container-Meta- prefix. Key deletion below names the keys
            // without it.
            return Run(new CloudFilesCreateContainer(), new { ContainerName = name, CommaSeparatedHeaderKeyValues = "X-Container-Meta-Owner=me,X-Container-Meta-Web-Index=index.html" });
        }

        private void Copy(string fromContainer, string fromObject, string toContainer, string toObject)
        {
            Run(new CloudFilesCopyObject(), new { SourceContainer = fromContainer, SourceObjectName = fromObject, DestinationContainer = toContainer, DestinationObjectName = toObject });
        }

        [Fact]
        public void ContainersAreCreatedOnceAndDeletedWithTheirKeys()
        {
            Assert.Equal(true, CreateContainer("photos")["IsCreated"]);
            // A second create reports the existing container instead of failing.
            var again = CreateContainer("photos");
            Assert.Equal(new object[] { false, true }, new[] { again["IsCreated"], again["IsAlreadyExisted"] });
            Run(new CloudFilesDeleteContainerKeys(), new { Container = "photos", CommaSeparatedKeys = "Owner,Web-Index" });
            Run(new CloudFilesDeleteContainer(), new { Container = "photos" });
            Assert.Equal(true, CreateContainer("photos")["IsCreated"]);
            Run(new CloudFilesDeleteContainer(), new { Container = "photos" });
            // After deletion, both key removal and deletion throw ItemNotFoundException.
            Fails<ItemNotFoundException>(new CloudFilesDeleteContainerKeys(), new { Container = "photos", CommaSeparatedKeys = "Owner" });
            Fails<ItemNotFoundException>(new CloudFilesDeleteContainer(), new { Container = "photos" });
        }

        [Fact]
        public void ObjectsAreUploadedCopiedExtractedAndDeleted()
        {
            var work = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                CreateContainer("docs");
                CreateContainer("backup");
                File.WriteAllText(Path.Combine(work, "a.txt"), "hello");
                Run(new CloudFilesCreateObjectFromFile(), new { Container = "docs", ObjectName = "notes/a.txt", ContentType = "text/plain", FilePath = Path.Combine(work, "a.txt") });
                // A missing local file throws before anything is uploaded.
                Assert.StartsWith("File at given path", Fails<Exception>(new CloudFilesCreateObjectFromFile(), new { Container = "docs", ObjectName = "x", FilePath = Path.Combine(work, "none") }).Message);
                Copy("docs", "notes/a.txt", "backup", "a-copy.txt");
                Copy("docs", "notes/a.txt", "docs", "b.txt");
                // A container holding objects cannot be deleted.
                Fails<ContainerNotEmptyException>(new CloudFilesDeleteContainer(), new { Container = "backup" });
                Run(new CloudFilesDeleteContainerObject(), new { Container = "backup", ObjectName = "a-copy.txt" });
                Run(new CloudFilesDeleteContainer(), new { Container = "backup" });

                Directory.CreateDirectory(Path.Combine(work, "site", "css"));
                File.WriteAllText(Path.Combine(work, "site", "index.html"), "<p/>");
                File.WriteAllText(Path.Combine(work, "site", "css", "main.css"), "p{}");
                // Needs tar on the PATH. The archive holds site/index.html and site/css/main.css,
                // so two files are created under docs/web/site.
                Process.Start("tar", "czf " + Path.Combine(work, "site.tgz") + " -C " + work + " site").WaitForExit();
                var extracted = Out<ExtractArchiveResponse>(new CloudFilesExtractArchiveFromFile(), new { FilePath = Path.Combine(work, "site.tgz"), UploadPath = "docs/web", InArchiveFormat = "targz" }, "Response");
                Assert.Equal(2, extracted.CreatedFiles);
                Copy("docs", "web/site/css/main.css", "docs", "main.css");

                Run(new CloudFilesBulkDelete(), new { CommaSeparatedItemKeyValues = "docs=web/site/index.html,docs=web/site/css/main.css" });
                // A name that does not exist does not stop the batch.
                Run(new CloudFilesDeleteContainerObjects(), new { Container = "docs", CommaSeparatedObjectNames = "notes/a.txt,b.txt,missing.txt" });
                Fails<ItemNotFoundException>(new CloudFilesCopyObject(), new { SourceContainer = "docs", SourceObjectName = "web/site/index.html", DestinationContainer = "docs", DestinationObjectName = "i.html" });
                Fails<ItemNotFoundException>(new CloudFilesDeleteContainerObject(), new { Container = "docs", ObjectName = "b.txt" });
                Fails<ContainerNotEmptyException>(new CloudFilesDeleteContainer(), new { Container = "docs" });
                // DeleteObjects lets a container that still holds main.css be deleted.
                Run(new CloudFilesDeleteContainer(), new { Container = "docs", DeleteObjects = true });
            }
            finally
            {
                Directory.Delete(work, true);
            }
        }

        [Fact]
        public void CdnStaticWebAndFormPostOnAContainer()
        {
            CreateContainer("site");
            CreateContainer("plain");
            var cdn = Out<Dictionary<string, string>>(new CloudFilesEnableCDNOnContainer(), new { Container = "site", TimeToLive = (long?)3600, LogRetention = (bool?)true }, "Response");
            Assert.Equal(new[] { "True", "3600", "True" }, new[] { cdn["X-Cdn-Enabled"], cdn["X-Ttl"], cdn["X-Log-Retention"] });
            // Omitting the TTL keeps the CDN URI but resets the TTL to 259200.
            var logOnly = Out<Dictionary<string, string>>(new CloudFilesEnableCDNOnContainer(), new { Container = "site", LogRetention = (bool?)false }, "Response");
            Assert.Equal(new[] { cdn["X-Cdn-Uri"], "259200", "False" }, new[] { logOnly["X-Cdn-Uri"], logOnly["X-Ttl"], logOnly["X-Log-Retention"] });
            Assert.Equal("900", Out<Dictionary<string, string>>(new CloudFilesEnableCDNOnContainer(), new { Container = "site", TimeToLive = (long?)900 }, "Response")["X-Ttl"]);
            // At least one of TTL or log retention is required.
            Assert.Equal("Either Time to Live or Log Retention value is required", Fails<Exception>(new CloudFilesEnableCDNOnContainer(), new { Container = "site" }).Message);

            Run(new CloudFilesDisableCDNOnContainer(), new { Container = "site" });
            Run(new CloudFilesDisableStaticWebOnContainer(), new { Container = "site" });
            // A container that was never CDN-enabled throws.
            Fails<ItemNotFoundException>(new CloudFilesDisableCDNOnContainer(), new { Container = "plain" });

            var post = Out<Tuple<Uri, ReadOnlyDictionary<string, string>>>(new CloudFilesCreateFromPostUri(), new
            {
                Container = "site", ObjectPrefix = "uploads/", Key = "secret", ExpirationDate = DateTimeOffset.FromUnixTimeSeconds(2000000000),
                Url = "https://example.com/done", MaxFileSizeInBytes = 1024L, MaxFileCount = 3
            }, "Response");
            // The form posts into the prefix inside the container.
            Assert.EndsWith("/site/uploads/", post.Item1.AbsolutePath);
            // expires is the Unix time in seconds.
            Assert.Equal(new[] { "2000000000", "1024", "3", "https://example.com/done" }, new[] { post.Item2["expires"], post.Item2["max_file_size"], post.Item2["max_file_count"], post.Item2["redirect"] });
            // 40 lowercase hex digits, a 160-bit signature.
            Assert.Matches("^[0-9a-f]{40}$", post.Item2["signature"]);
        }
    }
}
