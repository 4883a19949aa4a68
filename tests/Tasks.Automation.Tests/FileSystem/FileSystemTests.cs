using System;
using System.Activities;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Tasks.Automation.Common;
using Tasks.Automation.FileSystem;
using Xunit;

namespace Tasks.Automation.Tests.FileSystem
{
    /// <summary>
    /// Each test gets its own folder under a fresh Guid in the temp path, deleted with its contents
    /// in Dispose, so no test sees another's files.
    /// </summary>
    public class FileSystemTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "fs-" + Guid.NewGuid());

        public FileSystemTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        string InFolder(params string[] parts)
        {
            // The folder is always the first segment: InFolder("src", "a.txt") gives
            // folder/src/a.txt.
            return Path.Combine(new[] { folder }.Concat(parts).ToArray());
        }

        static IDictionary<string, object> Run(Activity activity, params object[] namesAndValues)
        {
            var inputs = new Dictionary<string, object>();
            // Arguments alternate name, value. An odd count reads past the end of the array on the
            // last name.
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                inputs[(string)namesAndValues[i]] = namesAndValues[i + 1];
            }
            return WorkflowRunner.Run(activity, inputs);
        }

        [Fact]
        public void CopyMoveAppendReadAndDeleteFiles()
        {
            File.WriteAllText(InFolder("a.txt"), "one\n");
            // Only absolute paths are used until FlowDirectory is set below.
            Run(new CopyFile(), "SourceFileName", InFolder("a.txt"), "DestinationFileName", InFolder("b.txt"));
            Run(new MoveFile(), "SourceFileName", InFolder("b.txt"), "DestinationFileName", InFolder("c.txt"));
            Assert.False(File.Exists(InFolder("b.txt")));

            // relative paths resolve against the folder of the running flow
            FlowExecutor.FlowDirectory = folder;
            Run(new AppendTextToFile(), "FilePath", "c.txt", "FileContent", "two\n");
            // OutFileContent is bound to nothing here, so the content comes line by line
            Assert.Equal(new List<string> { "one", "two" }, Run(new ReadFileContent(), "FilePath", "c.txt")["OutFileContentPerLine"]);

            Run(new DeleteFile(), "FilePath", InFolder("a.txt"));
            // a.txt was deleted and b.txt moved away, so c.txt is the only file left.
            Assert.Equal(new[] { InFolder("c.txt") }, Directory.GetFiles(folder));
        }

        [Fact]
        public void AppendingToAFileThatDoesNotExistFails()
        {
            FlowExecutor.FlowDirectory = folder;
            // The message quotes the path as given, not as resolved against FlowDirectory.
            var error = Assert.Throws<Exception>(() => Run(new AppendTextToFile(), "FilePath", "none.txt", "FileContent", "x"));
            Assert.Equal("File at given path cannot be found: none.txt", error.Message);
        }

        [Fact]
        public void CopyOverAnExistingFileOnlyWithOverwrite()
        {
            File.WriteAllText(InFolder("a.txt"), "new");
            File.WriteAllText(InFolder("b.txt"), "old");
            // Overwrite is left unset, so copying onto the existing b.txt throws.
            Assert.Throws<IOException>(() => Run(new CopyFile(), "SourceFileName", InFolder("a.txt"), "DestinationFileName", InFolder("b.txt")));
            Run(new CopyFile(), "SourceFileName", InFolder("a.txt"), "DestinationFileName", InFolder("b.txt"), "Overwrite", true);
            Assert.Equal("new", File.ReadAllText(InFolder("b.txt")));
        }

        [Fact]
        public void CreateListMoveAndDeleteFolders()
        {
            // The missing parent src is created together with inner.
            Run(new CreateDirectory(), "DirectoryPath", InFolder("src", "inner"));
            File.WriteAllText(InFolder("src", "a.txt"), "a");
            File.WriteAllText(InFolder("src", "b.log"), "b");
            File.WriteAllText(InFolder("src", "inner", "c.txt"), "c");
            Run(new MoveDirectory(), "SourceDirectoryPath", InFolder("src"), "DestinationDirectoryPath", InFolder("dst"));

            // Only direct subfolders are listed, as full paths.
            Assert.Equal(new List<string> { InFolder("dst", "inner") }, Run(new FoldersInFolder(), "DirectoryPath", InFolder("dst"))["Folders"]);
            // By default the search stays at the top level, so inner/c.txt is not matched by
            // *.txt.
            Assert.Equal(new List<string> { InFolder("dst", "a.txt") }, Run(new FilesInFolderActivity(), "FolderPath", InFolder("dst"), "SearchPattern", "*.txt")["FilesInFolder"]);
            var all = (List<string>)Run(new FilesInFolderActivity(), "FolderPath", InFolder("dst"), "IncludeInnerDirectories", true)["FilesInFolder"];
            // The order of a recursive listing is not relied on, so both sides are sorted.
            Assert.Equal(new[] { InFolder("dst", "a.txt"), InFolder("dst", "b.log"), InFolder("dst", "inner", "c.txt") }, all.OrderBy(f => f));

            Run(new DeleteDirectory(), "DirectoryPath", InFolder("dst"));
            Assert.Empty(Directory.GetFileSystemEntries(folder));
        }

        [Theory]
        [InlineData("Zip")]
        [InlineData("Tar")]
        public void ArchiveRoundTrip(string type)
        {
            Directory.CreateDirectory(InFolder("src", "inner"));
            File.WriteAllText(InFolder("src", "a.txt"), "alpha");
            File.WriteAllText(InFolder("src", "inner", "b.txt"), "beta");
            // an older, longer archive at the destination is replaced
            File.WriteAllText(InFolder("out.arc"), new string('x', 100000));

            Run(new CreateArchive(), "SourceDirectory", InFolder("src"), "TypeOfArchive", type, "DestinationFilePath", InFolder("out.arc"));
            // A result shorter than 100000 bytes shows the old file was replaced, not written over
            // from its start.
            Assert.True(new FileInfo(InFolder("out.arc")).Length < 100000);
            // The nested destination new/dir does not exist beforehand.
            Run(new ExtractArchive(), "FilePath", InFolder("out.arc"), "DestinationDirectory", InFolder("new", "dir"));

            Assert.Equal("alpha", File.ReadAllText(InFolder("new", "dir", "a.txt")));
            Assert.Equal("beta", File.ReadAllText(InFolder("new", "dir", "inner", "b.txt")));
        }

        [Fact]
        public void GzipAndZipArchivesAreCompressed()
        {
            Directory.CreateDirectory(InFolder("src"));
            File.WriteAllText(InFolder("src", "a.txt"), new string('a', 100000));
            Run(new CreateArchive(), "SourceDirectory", InFolder("src"), "TypeOfArchive", "GZIP", "DestinationFilePath", InFolder("a.gz"));
            // No TypeOfArchive here, so the activity's default type is used.
            Run(new CreateArchive(), "SourceDirectory", InFolder("src"), "DestinationFilePath", InFolder("a.zip"));
            // 100000 identical characters compress to well under 1000 bytes, so a stored,
            // uncompressed copy would fail this check.
            Assert.True(new FileInfo(InFolder("a.gz")).Length < 1000);
            Assert.True(new FileInfo(InFolder("a.zip")).Length < 1000);

            // The .gz output is a plain gzip stream of the one file's content.
            using (var gzip = new StreamReader(new GZipStream(File.OpenRead(InFolder("a.gz")), CompressionMode.Decompress)))
            {
                Assert.Equal(new string('a', 100000), gzip.ReadToEnd());
            }
        }

        [Fact]
        public void ArchiveTypeWithoutAWriterFails()
        {
            Assert.Throws<NotSupportedException>(() => Run(new CreateArchive(), "SourceDirectory", folder, "TypeOfArchive", "RAR", "DestinationFilePath", InFolder("out.rar")));
        }
    }
}
