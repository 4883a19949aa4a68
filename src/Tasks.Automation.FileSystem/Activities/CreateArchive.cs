using System;
using System.Activities;
using System.ComponentModel;
using System.IO;
using SharpCompress.Common;
using SharpCompress.Writers;
using Tasks.Automation.Common;

namespace Tasks.Automation.FileSystem
{
    /// <summary>
    /// Create an archive file with files from specified directory
    /// </summary>
    public class CreateArchive : VIPNativeActivity
    {
        /// <summary>
        /// Directory from which to compress files into an archive file
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<String> SourceDirectory { get; set; }

        /// <summary>
        /// Search pattern for specifying which files to add to the newly created archive.
        /// Accepted values: "*.mp3", "*.doc", "*", "myfile.txt". Will add all files by default.
        /// </summary>
        [Category("Input Properties")]
        public InArgument<String> SearchPattern { get; set; }

        /// <summary>
        /// Specify which compression mechanism to use.
        /// Accepted values: "GZIP", "RAR", "Tar", "SEVENZIP", "ZIP". Will use zip if not specified.
        /// </summary>
        [Category("Input Properties")]
        public InArgument<String> TypeOfArchive { get; set; }

        /// <summary>
        /// Full path and name of the new archive file
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<String> DestinationFilePath { get; set; }

        /// <summary>
        /// Archives the matching files of SourceDirectory and its subdirectories into
        /// DestinationFilePath.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // search pattern
            if (string.IsNullOrEmpty(SearchPattern.Get(context)))
            {
                // An empty pattern selects every file.
                SearchPattern.Set(context, "*");
            }

            // archive type
            ArchiveType archiveType = ArchiveType.Zip;
            // Zip with Deflate is the default and is also used for any unrecognised type name.
            CompressionType compressionType = CompressionType.Deflate;
            if (!string.IsNullOrEmpty(TypeOfArchive.Get(context)))
            {
                // Matching is done on the lower-cased name, so "ZIP", "Zip" and "zip" are the
                // same; "7zip" and "7-zip" are aliases for sevenzip.
                switch (TypeOfArchive.Get(context).ToLower())
                {
                    case "gzip":
                        archiveType = ArchiveType.GZip;
                        compressionType = CompressionType.GZip;
                        break;
                    case "rar":
                        archiveType = ArchiveType.Rar;
                        break;
                    case "sevenzip":
                    case "7zip":
                    case "7-zip":
                        archiveType = ArchiveType.SevenZip;
                        break;
                    case "tar":
                        archiveType = ArchiveType.Tar;
                        // Tar is written without compression.
                        compressionType = CompressionType.None;
                        break;
                    case "zip":
                        archiveType = ArchiveType.Zip;
                        break;
                    default:
                        // unknown, zip
                        break;
                }
            }

            // creation
            using (Stream destFileStream = File.Create(DestinationFilePath.Get(context)))
            using (var writer = WriterFactory.Open(destFileStream, archiveType, compressionType))
            {
                // Includes all subdirectories; File.Create has already emptied any existing file
                // at the destination.
                writer.WriteAll(SourceDirectory.Get(context), SearchPattern.Get(context), SearchOption.AllDirectories);
            }
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
