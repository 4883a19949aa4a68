using System;
using System.Activities;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Tasks.Automation.Common;

namespace Tasks.Automation.FileSystem
{
    /// <summary>
    /// List all folders names in specified directory
    /// </summary>
    public class FoldersInFolder : VIPNativeActivity
    {
        /// <summary>
        /// Path of the directory from which to return folders from it
        /// </summary>
        [Category("Input Properties")]
        public InArgument<String> DirectoryPath { get; set; }

        /// <summary>
        /// Child folders in the specified directory
        /// </summary>
        [Category("Output Properties")]
        public OutArgument<List<String>> Folders { get; set; }


        /// <summary>
        /// Lists only the immediate child directories.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Entries are paths joined to DirectoryPath, not bare names. ToList runs the
            // enumeration here, so a missing directory throws in this activity.
            Folders.Set(context, Directory.EnumerateDirectories(DirectoryPath.Get(context)).ToList());
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
