using System;
using System.Activities;
using System.ComponentModel;
using System.IO;
using System.Security.Policy;
using SharpCompress.Common;
using SharpCompress.Readers;
using Tasks.Automation.Common;

namespace Tasks.Automation.FileSystem
{
    /// <summary>
    /// Extracts files from an archive. Supported archive types: RAR, Tar, Zip, 7Zip, GZip, BZip2
    /// </summary>
    public class ExtractArchive : VIPNativeActivity
    {
        /// <summary>
        /// Path of to the archive file
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<String> FilePath { get; set; }

        /// <summary>
        /// Directory path to which to extract files
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<String> DestinationDirectory { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // The destination is created first so that extraction has a root to write into; an
            // existing directory is kept as it is.
            Directory.CreateDirectory(DestinationDirectory.Get(context));
            using (Stream stream = File.OpenRead(FilePath.Get(context)))
            {
                // ReaderFactory detects the format from the stream contents, not from the file
                // extension. Entries are read forward-only, in archive order.
                IReader reader = ReaderFactory.Open(stream, new ReaderOptions { LeaveStreamOpen = true });
                while (reader.MoveToNextEntry())
                {
                    // Directory entries are skipped because ExtractFullPath recreates their
                    // folders from the file keys.
                    if (!reader.Entry.IsDirectory)
                    {
                        // Each file entry is checked just before it is written. One entry that
                        // resolves outside the destination aborts the run, but files written
                        // before it stay on disk.
                        if (!IsInsideDirectory(DestinationDirectory.Get(context), reader.Entry.Key))
                        {
                            throw new Exception(string.Format("Archive entry would be extracted outside of the destination directory: {0}", reader.Entry.Key));
                        }

                        // Overwrite replaces files that already exist at the target path.
                        reader.WriteEntryToDirectory(DestinationDirectory.Get(context),
                          new ExtractionOptions { ExtractFullPath = true, Overwrite = true });
                    }
                }
            }
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }

        /// <summary>
        /// Resolves the entry key against the destination and compares the two paths
        /// case-insensitively. The trailing separator stops "C:\out" from matching "C:\output\x".
        /// Example: key "..\a.txt" under "C:\out\" resolves to "C:\a.txt" and is rejected.
        /// </summary>
        private static bool IsInsideDirectory(string baseDirectory, string entryKey)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? Directory.GetCurrentDirectory() : baseDirectory);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }

            string target = Path.GetFullPath(Path.Combine(root, entryKey ?? string.Empty));
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

    }
}
