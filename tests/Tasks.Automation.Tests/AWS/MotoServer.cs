using System;
using System.Diagnostics;
using System.IO;
using Tasks.Automation.Tests.Email;

namespace Tasks.Automation.Tests.AWS
{
    /// <summary>
    /// moto_server (the machine's python) on 127.0.0.1 as the S3 and EC2 endpoint; stubs/flask_cors stands in for
    /// the flask_cors module that moto's server imports.
    /// </summary>
    public class MotoServer : IDisposable
    {
        private readonly Process process;

        public MotoServer()
        {
            // A free port is taken first so that it can be passed to moto_server and then waited
            // on.
            Port = LocalServer.FreePort();
            string pythonPath = Path.Combine(LocalServer.RepositoryRoot(), "stubs", "flask_cors");
            // moto is in the machine's (pyenv) python, whose shims a bare PATH may lack
            string shim = Path.Combine(Environment.GetEnvironmentVariable("PYENV_ROOT") ?? "/root/.pyenv", "shims", "moto_server");
            process = LocalServer.Start(File.Exists(shim) ? shim : "moto_server", "-H 127.0.0.1 -p " + Port,
                info => info.EnvironmentVariables["PYTHONPATH"] = pythonPath);
            LocalServer.WaitForPort(Port, 90);
        }

        public int Port { get; }

        public string ServiceURL => "http://127.0.0.1:" + Port;

        public void Dispose()
        {
            // Waiting after Kill lets the process end before disposal returns.
            process.Kill();
            process.WaitForExit();
        }
    }
}
