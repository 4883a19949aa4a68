using System;
using System.Activities;
using System.ComponentModel;
using System.IO;
using Tasks.Automation.Common;

namespace Tasks.Automation.FileSystem
{
    /// <summary>
    /// Append specified text to text file at the end
    /// </summary>
    public class AppendTextToFile : VIPNativeActivity
    {
        /// <summary>
        /// Path to file to append text to
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<String> FilePath { get; set; }

        /// <summary>
        /// Text to be added
        /// </summary>
        [Category("Input Properties")]
        public InArgument<String> FileContent { get; set; }


        /// <summary>
        /// A path not found as given is retried under FlowExecutor.FlowDirectory. Path.Combine
        /// returns a rooted path unchanged, so a missing absolute path fails both checks.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            string filePath = FilePath.Get(context);
            if (!File.Exists(filePath))
            {
                filePath = Path.Combine(FlowExecutor.FlowDirectory, filePath);
                if (!File.Exists(filePath))
                {
                    // The message shows the path as supplied, not the combined one.
                    throw new Exception(string.Format("File at given path cannot be found: {0}", FilePath.Get(context)));
                }
            }

            // Only reached for an existing file, so this always appends and never creates a file.
            File.AppendAllText(filePath, FileContent.Get(context));
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
