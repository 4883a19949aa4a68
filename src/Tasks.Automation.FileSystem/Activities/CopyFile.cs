using System.Activities;
using System.ComponentModel;
using System.IO;
using Tasks.Automation.Common;

namespace Tasks.Automation.FileSystem
{
    /// <summary>
    /// Copies a single file. The source is left in place.
    /// </summary>
    public class CopyFile : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> SourceFileName { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> DestinationFileName { get; set; }

        [Category("Input Properties")]
        public InArgument<bool> Overwrite { get; set; }


        /// <summary>
        /// When Overwrite is false, File.Copy throws if the destination file already exists.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            File.Copy(SourceFileName.Get(context), DestinationFileName.Get(context), Overwrite.Get(context));
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
