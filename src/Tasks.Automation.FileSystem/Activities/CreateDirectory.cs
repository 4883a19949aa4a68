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
    /// Create a new directory located at the specified path
    /// </summary>
    public class CreateDirectory : VIPNativeActivity
    {
        /// <summary>
        /// Directory path of the directory to be created
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<String> DirectoryPath { get; set; }


        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Directory.CreateDirectory also creates every missing parent folder, and does nothing
            // when the directory already exists, so repeated runs do not fail.
            Directory.CreateDirectory(DirectoryPath.Get(context));
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
