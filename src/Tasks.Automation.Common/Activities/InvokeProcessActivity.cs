using System;
using System.Activities;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;

namespace Tasks.Automation.Common
{
    /// <summary>
    /// Runs an executable, waits for it and returns everything it wrote to standard output as one
    /// string.
    /// </summary>
    public class InvokeProcessActivity : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> ExecutablePath { get; set; }

        [Category("Input Properties")]
        public InArgument<string> Arguments { get; set; }
        [Category("Input Properties")]
        public InArgument<int?> Timeout { get; set; }
        [Category("Output Properties")]
        public OutArgument<string> StdOut { get; set; }
        /// <summary>
        /// This buffer is shared by the runs of this instance, so it is cleared at the start of
        /// each run.
        /// </summary>
        private StringBuilder sb = new StringBuilder();

        public InvokeProcessActivity()
        {
            this.BackgroundColorName = BackgroundColors.Tan;
        }

        /// <summary>
        /// Invoke Windows process
        /// </summary>
        /// <param name="context">The workflow context</param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            sb.Clear();
            Process p = new Process();

            if (string.IsNullOrEmpty(Arguments.Get(context)))
            {
                p.StartInfo = new ProcessStartInfo(ExecutablePath.Get(context));
            }
            else
            {
                p.StartInfo = new ProcessStartInfo(ExecutablePath.Get(context), Arguments.Get(context));
            }

            // Configure redirection of StdOut to capture the output of the process
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            // Lines arrive on a thread-pool thread and are appended to sb by the handler.
            p.OutputDataReceived += new DataReceivedEventHandler(process_OutputDataReceived);
            p.Start();

            // Asynchronously start reading the contents of StdOut
            p.BeginOutputReadLine();

            // Wait for the process to complete if timeout is not specified. Wait at most Timeout milliseconds if 
            // timeout is specified.
            if (Timeout.Get(context).GetValueOrDefault() > 0)
            {
                // once the process has ended, the wait without a limit is what waits for the redirected output to be read
                if (p.WaitForExit(Timeout.Get(context).GetValueOrDefault()))
                {
                    p.WaitForExit();
                }
            }
            else
            {
                p.WaitForExit();
            }

            // Stop reading the outputs
            p.CancelOutputRead();

            // Set StdOut
            StdOut.Set(context, sb.ToString());
        }

        private void process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Lines are joined with Environment.NewLine. For example, "a" then "b" gives "a" +
            // NewLine + "b". The null that marks end of stream appends nothing.
            sb.Append(sb.Length > 0 && e.Data != null ? Environment.NewLine + e.Data : e.Data);
            Logger.LogMessage(e.Data, LoggingMode.Debug);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
