using System;
using System.Activities;
using System.ComponentModel;
using System.IO;
using Tasks.Automation.Common;

namespace Tasks.Automation.FileSystem
{
    /// <summary>
    /// Move a directory from the srouce path to the specified destination path
    /// </summary>
    public class MoveDirectory : VIPNativeActivity
    {
        /// <summary>
        /// Source directory path
        /// </summary>
        [Category("Input Properties")]
        public InArgument<String> SourceDirectoryPath { get; set; }

        /// <summary>
        /// Destination directory path
        /// </summary>
        [Category("Input Properties")]
        public InArgument<String> DestinationDirectoryPath { get; set; }


        /// <summary>
        /// The destination must not already exist. Directory.Move also requires both paths on the
        /// same volume.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // A missing source throws. Moving a directory into its own subfolder also throws.
            Directory.Move(SourceDirectoryPath.Get(context), DestinationDirectoryPath.Get(context));
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
