using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;
using System.Net.FtpClient;

namespace Tasks.Automation.FileSystem
{
    /// <summary>
    /// Create directory from ftp
    /// </summary>
    public class FtpCreateDirectory : VIPNativeActivity
    {
        /// <summary>
        /// Connected ftp client
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<FtpClient> Client { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> Path { get; set; }

        //create all non existent paths
        [Description("Tries to create all non-existent paths to be created")]
        [Category("Input Properties")]
        public InArgument<bool> Force { get; set; }

        /// <summary>
        /// Client must already be connected, as FtpConnect outputs it. Path is a path on the FTP
        /// server.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // With Force true, missing parent directories are created too. With false, the parent
            // must already exist.
            Client.Get(context).CreateDirectory(Path.Get(context), Force.Get(context));
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
