// Stands in for System.Net.FtpClient.FtpClient (package System.Net.FtpClient, not served): FluentFTP, its served fork,
// has the same members (Host, Port, Credentials, timeouts, SocketKeepAlive, Connect, CreateDirectory).
namespace System.Net.FtpClient
{
    public class FtpClient : FluentFTP.FtpClient
    {
        /// <summary>Throws, as System.Net.FtpClient did, when the directory was not created; FluentFTP answers false.</summary>
        public new void CreateDirectory(string path, bool force)
        {
            if (!base.CreateDirectory(path, force))
            {
                var reply = LastReply;
                if (!DirectoryExists(path))
                {
                    throw new FluentFTP.FtpCommandException(reply);
                }
            }
        }
    }
}
