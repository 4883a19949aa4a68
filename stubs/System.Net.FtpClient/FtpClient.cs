// Stands in for System.Net.FtpClient.FtpClient (package System.Net.FtpClient, not served): FluentFTP, its served fork,
// has the same members (Host, Port, Credentials, timeouts, SocketKeepAlive, Connect, CreateDirectory).
namespace System.Net.FtpClient
{
    public class FtpClient : FluentFTP.FtpClient
    {
    }
}
