using System.Activities;
using System.ComponentModel;
using System.Net;
using Tasks.Automation.Common;
using System.Net.FtpClient;

namespace Tasks.Automation.FileSystem
{
    /// <summary>
    /// Builds an FtpClient, connects it and outputs it for later FTP activities. The client is not
    /// disposed here.
    /// </summary>
    public class FtpConnect : VIPNativeActivity
    {
        /// <summary>
        /// Hostname e.g. ftp.example.com
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> Host { get; set; }

        /// <summary>
        /// Username of the ftp account
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> Username { get; set; }

        /// <summary>
        /// Password of the ftp account
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> Password { get; set; }

        /// <summary>
        /// Connect Timeout in secs. Default is 15secs
        /// </summary>
        [Category("Input Properties")]
        [Description("Connect Timeout in secs. Default is 15secs")]
        public InArgument<int> ConnectTimeout { get; set; }

        /// <summary>
        /// Length of time in secs for data connection to be established before giving up. Default is 15secs
        /// </summary>
        [Category("Input Properties")]
        [Description("Length of time in secs for data connection to be established before giving up. Default is 15secs")]
        public InArgument<int> DataConnectionConnectTimeout { get; set; }

        /// <summary>
        /// Length of time in secs data channel should wait for server to send data. Default is 15secs
        /// </summary>
        [Category("Input Properties")]
        [Description("Length of time in secs data channel should wait for server to send data. Default is 15secs")]
        public InArgument<int> DataConnectionReadTimeout { get; set; }

        /// <summary>
        /// Port FTP is running on. Default is 21
        /// </summary>
        [Category("Input Properties")]
        public InArgument<int> Port { get; set; }

        /// <summary>
        /// Toggles the keep alive feature of the socket
        /// </summary>
        [Category("Input Properties")]
        public InArgument<bool> SocketKeepAlive { get; set; }


        /// <summary>
        /// FtpClient object
        /// </summary>
        [Category("Output Properties")]
        public OutArgument<FtpClient> OutClient { get; set; }


        /// <summary>
        /// Timeout inputs are in seconds and port 0 means unset. A value of zero or less keeps the
        /// client's own setting.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            string host = Host.Get(context);
            string username = Username.Get(context);
            string password = Password.Get(context);

            FtpClient client = new FtpClient();

            // The value is multiplied by 1000 into milliseconds, so 30 becomes 30000. The product
            // must fit an int, so the limit is 2147483 seconds.
            if (ConnectTimeout.Get(context) > 0)
            {
                client.ConnectTimeout = ConnectTimeout.Get(context)*1000;
            }

            client.Host = host;
            client.Credentials = new NetworkCredential(username, password);

            if (DataConnectionConnectTimeout.Get(context) > 0)
            {
                // Converted from seconds to milliseconds the same way, so 15 becomes 15000.
                client.DataConnectionConnectTimeout = DataConnectionConnectTimeout.Get(context)*1000;
            }

            if (DataConnectionReadTimeout.Get(context) > 0)
            {
                // Converted from seconds to milliseconds the same way, so 15 becomes 15000.
                client.DataConnectionReadTimeout = DataConnectionReadTimeout.Get(context)*1000;
            }

            if (Port.Get(context) > 0)
            {
                client.Port = Port.Get(context);
            }

            // Always assigned, so an unset argument turns keep-alive off.
            client.SocketKeepAlive = SocketKeepAlive.Get(context);

            // Every setting above is applied before connecting. If Connect throws, OutClient is
            // never set.
            client.Connect();

            OutClient.Set(context, client);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
