using System;
using System.Diagnostics;
using System.IO;

namespace Tasks.Automation.Tests.Email
{
    /// <summary>
    /// Debian's dovecot (IMAP, IMAPS, POP3) on 127.0.0.1 with its own configuration in a temporary folder:
    /// one passwd-file user per mailbox, mail written straight into the user's Maildir.
    /// </summary>
    public class DovecotServer : IDisposable
    {
        public const string Password = "secret";

        private readonly string dir = Path.Combine(Path.GetTempPath(), "dovecot-" + Guid.NewGuid().ToString("N"));

        public DovecotServer()
        {
            // All three ports are picked before dovecot starts; a freed port stays unheld until
            // dovecot binds it.
            ImapPort = LocalServer.FreePort();
            ImapsPort = LocalServer.FreePort();
            Pop3Port = LocalServer.FreePort();
            Directory.CreateDirectory(Path.Combine(dir, "run"));
            Directory.CreateDirectory(Path.Combine(dir, "users"));
            // A self-signed certificate for localhost, valid for two days, written into dir as the
            // working folder. The tests rely on clients refusing it unless told to accept all.
            Run("openssl", "req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=localhost -keyout key.pem -out cert.pem");
            // Plaintext auth is allowed, so the plain IMAP and POP3 ports take passwords. Each
            // login reads users/<name>, and pop3s on port 0 is not opened.
            File.WriteAllText(Path.Combine(dir, "dovecot.conf"), string.Join("\n",
                "protocols = imap pop3", "listen = 127.0.0.1", "base_dir = " + dir + "/run", "state_dir = " + dir + "/run",
                "log_path = " + dir + "/dovecot.log", "ssl = yes", "ssl_cert = <" + dir + "/cert.pem", "ssl_key = <" + dir + "/key.pem",
                "disable_plaintext_auth = no", "first_valid_uid = 1", "mail_location = maildir:~/Maildir",
                "passdb {", "driver = passwd-file", "args = " + dir + "/users/%u", "}",
                "userdb {", "driver = static", "args = uid=dovecot gid=dovecot home=" + dir + "/home/%u", "}",
                "service imap-login {", "inet_listener imap {", "port = " + ImapPort, "}", "inet_listener imaps {", "port = " + ImapsPort, "}", "}",
                "service pop3-login {", "inet_listener pop3 {", "port = " + Pop3Port, "}", "inet_listener pop3s {", "port = 0", "}", "}", ""));
            // Lets the dovecot user, which owns the mail, reach the home folders inside this temp
            // folder.
            Run("chmod", "755 .");
            Run("dovecot", "-c dovecot.conf");
            // IMAPS is not waited for separately.
            LocalServer.WaitForPort(ImapPort, 30);
            LocalServer.WaitForPort(Pop3Port, 30);
        }

        public int ImapPort { get; }

        public int ImapsPort { get; }

        public int Pop3Port { get; }

        /// <summary>Makes a user whose inbox holds these messages (RFC 822 text), oldest first; returns the user name.</summary>
        public string Mailbox(params string[] messages)
        {
            // "u" plus 8 hex digits, new on every call, so tests sharing one server never share a
            // mailbox.
            string user = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string maildir = Path.Combine(dir, "home", user, "Maildir");
            Directory.CreateDirectory(Path.Combine(maildir, "new"));
            Directory.CreateDirectory(Path.Combine(maildir, "tmp"));
            Directory.CreateDirectory(Path.Combine(maildir, "cur"));
            for (int i = 0; i < messages.Length; i++)
            {
                // dovecot numbers new mail by the time its file name starts with
                File.WriteAllText(Path.Combine(maildir, "new", (1600000000 + i) + ".M" + i + ".test"), messages[i].Replace("\n", "\r\n"));
            }
            // dovecot moves files from new to cur as the dovecot user, so that user must own them.
            Run("chown", "-R dovecot:dovecot home/" + user);
            // a passwd file of its own: dovecot does not see a change to a file within the second it read it
            File.WriteAllText(Path.Combine(dir, "users", user), user + ":{PLAIN}" + Password + "\n");
            return user;
        }

        private void Run(string fileName, string arguments)
        {
            // not redirected: the dovecot daemon would hold the pipes open
            var process = Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false, WorkingDirectory = dir });
            // Fails on a non-zero exit, or when the tool is still running after 60 seconds.
            if (!process.WaitForExit(60000) || process.ExitCode != 0)
            {
                throw new InvalidOperationException(fileName + " " + arguments + " exited with " + process.ExitCode);
            }
        }

        public void Dispose()
        {
            // Stopped before the delete, so dovecot no longer writes logs or state under dir. A
            // delete that still fails is ignored.
            Run("dovecot", "-c dovecot.conf stop");
            try
            {
                Directory.Delete(dir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
