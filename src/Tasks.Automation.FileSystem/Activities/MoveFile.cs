using System;
using System.Activities;
using System.ComponentModel;
using System.IO;
using Tasks.Automation.Common;

namespace Tasks.Automation.FileSystem
{
    /// <summary>
    /// Move file from source file name to destination file name
    /// </summary>
    public class MoveFile : VIPNativeActivity
    {
        /// <summary>
        /// Full path including name and extension of the source file
        /// </summary>
        [Category("Input Properties")]
        public InArgument<String> SourceFileName { get; set; }

        /// <summary>
        /// Full path including name and extension of the destination file
        /// </summary>
        [Category("Input Properties")]
        public InArgument<String> DestinationFileName { get; set; }


        /// <summary>
        /// This File.Move overload has no overwrite option, so an existing destination throws.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // A missing source throws FileNotFoundException. The destination may be on another
            // volume.
            File.Move(SourceFileName.Get(context), DestinationFileName.Get(context));
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
