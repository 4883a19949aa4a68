using System;
using System.Activities;
using System.ComponentModel;
using System.IO;
using Tasks.Automation.Common;

namespace Tasks.Automation.FileSystem
{
    /// <summary>
    /// Delete a file at specified path
    /// </summary>
    public class DeleteFile : VIPNativeActivity
    {
        /// <summary>
        /// File path of the file to be deleted
        /// </summary>
        [Category("Input Properties")]
        public InArgument<String> FilePath { get; set; }


        /// <summary>
        /// A missing file is skipped without error. File.Exists is false for a null or empty path,
        /// so nothing is deleted then.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            if (File.Exists(FilePath.Get(context)))
            {
                File.Delete(FilePath.Get(context));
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
