using System;
using System.Activities;
using System.ComponentModel;
using System.IO;
using Tasks.Automation.Common;

namespace Tasks.Automation.FileSystem
{
    /// <summary>
    /// Delete a directory at specified path
    /// </summary>
    public class DeleteDirectory : VIPNativeActivity
    {
        /// <summary>
        /// Directory path of the directory to be delete
        /// </summary>
        [Category("Input Properties")]
        public InArgument<String> DirectoryPath { get; set; }


        /// <summary>
        /// Deletes the directory with all its files and subfolders. A missing or null path is
        /// skipped without error.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            if (Directory.Exists(DirectoryPath.Get(context)))
            {
                // The true flag deletes the contents too. Without it, a non-empty directory would
                // throw.
                Directory.Delete(DirectoryPath.Get(context), true);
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
