using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using Tasks.Automation.Common;

namespace Tasks.Automation.FileSystem
{
    /// <summary>
    /// Read contents of a text file
    /// </summary>
    public class ReadFileContent : VIPNativeActivity
    {
        /// <summary>
        /// Path of file to read
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<String> FilePath { get; set; }

        /// <summary>
        /// File encoding
        /// </summary>
        [Category("Input Properties")]
        public InArgument<int> CodePage { get; set; }

        /// <summary>
        /// Content of the text file as plain text
        /// </summary>
        [Category("Output Properties")]
        [OverloadGroup("Plain Text")]
        public OutArgument<String> OutFileContent { get; set; }

        /// <summary>
        /// Content of the text file as a list of lines
        /// </summary>
        [Category("Output Properties")]
        [OverloadGroup("Per Line")]
        public OutArgument<List<String>> OutFileContentPerLine { get; set; }

        // constructor
        public ReadFileContent()
        {
            this.BackgroundColorName = BackgroundColors.Green;
        }

        /// <summary>
        /// Execute activity code
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            string filePath = FilePath.Get(context);
            // A path that is not found as given is retried relative to FlowExecutor.FlowDirectory.
            // The error message shows the path as it was passed in.
            if (!File.Exists(filePath))
            {
                filePath = Path.Combine(FlowExecutor.FlowDirectory, filePath);
                if (!File.Exists(filePath))
                {
                    throw new Exception(string.Format("File at given path cannot be found: {0}", FilePath.Get(context)));
                }
            }

            // An unset CodePage is 0, and GetEncoding(0) gives the system default code page.
            var encoding = Encoding.GetEncoding(CodePage.Get(context));

            // The two outputs are in separate overload groups. Plain text is produced only when
            // OutFileContent is bound, otherwise a list of lines.
            if (OutFileContent.Expression != null)
            {
                StringBuilder sb = new StringBuilder();

                // FileShare.ReadWrite allows reading a file that another process still has open
                // for writing.
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = new StreamReader(stream, encoding))
                {
                    while (!reader.EndOfStream)
                    {
                        // AppendLine rewrites line endings to Environment.NewLine and adds one
                        // after the last line, so "a\nb" becomes "a\r\nb\r\n" on Windows.
                        sb.AppendLine(reader.ReadLine());
                    }
                    reader.Close();
                    stream.Close();
                }
                OutFileContent.Set(context, sb.ToString());
            }
            else
            {
                // ReadLines drops line terminators, and ToList reads to the end so the file is
                // closed before returning.
                OutFileContentPerLine.Set(context, File.ReadLines(filePath, encoding).ToList());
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
