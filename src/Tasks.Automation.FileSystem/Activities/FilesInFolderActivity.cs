using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Tasks.Automation.Common;

namespace Tasks.Automation.FileSystem
{
    /// <summary>
    /// Provides a lost of files from an input folder. Additionally lets the user specify the search pattern for filtering files as well as whether
    /// the files from all the inner directories should be included in the returned output as well.
    /// </summary>
    public class FilesInFolderActivity : VIPNativeActivity
    {
        /// <summary>
        /// Path to the folder for which to return files
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<String> FolderPath { get; set; }

        /// <summary>
        /// Search option param
        /// Given a filePath: "D:\Work\test.txt" 
        /// and searchPattern: ".txt"
        /// Would not pass this test because of the wildcards
        /// "." and "*.txt" match everything
        /// "*" would match all
        /// </summary>
        [Category("Input Properties")]
        public InArgument<String> SearchPattern { get; set; }

        /// <summary>
        /// Whether to include all files fom all inner folders starting recursively from the input folder
        /// </summary>
        [Category("Input Properties")]
        public InArgument<bool> IncludeInnerDirectories { get; set; }

        /// <summary>
        /// List of files in the folder that match the given input specifications
        /// </summary>
        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<List<string>> FilesInFolder { get; set; }

        // constructor
        public FilesInFolderActivity()
        {
            // The bool converts to an InArgument, so an unbound value lists only the top folder.
            this.IncludeInnerDirectories = false;
            this.BackgroundColorName = BackgroundColors.Green;
        }

        /// <summary>
        /// Execute activity code
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // TopDirectoryOnly is the default. AllDirectories walks every subfolder, and an
            // unreadable subfolder makes the whole call throw.
            SearchOption searchOption = SearchOption.TopDirectoryOnly;
            if (IncludeInnerDirectories.Get(context))
            {
                searchOption = SearchOption.AllDirectories;
            }

            // A null or empty pattern falls back to "*", which returns every file.
            if (string.IsNullOrEmpty(SearchPattern.Get(context)))
            {
                // GetFiles returns full paths built from FolderPath, not bare file names. For
                // example, "C:\In" with a file a.txt gives "C:\In\a.txt".
                FilesInFolder.Set(context, Directory.GetFiles(FolderPath.Get(context), "*", searchOption).ToList());
            }
            else
            {
                FilesInFolder.Set(context, Directory.GetFiles(FolderPath.Get(context), SearchPattern.Get(context), searchOption).ToList());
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
