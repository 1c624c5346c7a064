/*
 * Runs shell commands on a remote host through SSH.NET and records their standard output and error
 * text. To builds a ConnectionInfo from a URL and credentials, and the constructors pass it to
 * SshClient. Run starts a command asynchronously and repeatedly drains both streams through
 * Process until it finishes. It then stores the collected text in Outputs, Errors and
 * OutputsAndErrors. Open returns a fresh shell with the same connection settings.
 */
namespace TalleRex.Core
{
    using TalleRex.Extensions;
    using Renci.SshNet;
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;

    public class SshShell : SshClient, IOSShell, IShellOutput
    {
        public SshShell(ConnectionInfo connection)
            : base(connection)
        {
        }

        public static ConnectionInfo To(string url, string user, string password = null, string certificateFile = null)
        {
            if (!url.StartsWith("ssh:")) url = "ssh:" + url;
            var uri = new Uri(url);
            var methods = new System.Collections.Generic.List<AuthenticationMethod>();
            // Password and key authentication may both be added. If both are null, ConnectionInfo
            // refuses the empty list.
            if (password != null) methods.Add(new PasswordAuthenticationMethod(user, password));
            if (certificateFile != null) methods.Add(new PrivateKeyAuthenticationMethod(user, new PrivateKeyFile(certificateFile)));
            return new ConnectionInfo(uri.DnsSafeHost, uri.Port, user, methods.ToArray());
        }

        public SshShell(string url, string user, string password = null, string certificateFile = null) : this(To(url, user, password, certificateFile))
        {
        }

        public Action<string> OnError { get; set; }
        public string Errors { get; set; }
        public int ExitCode { get; set; }
        public Action<string> OnOutput { get; set; }
        public string Outputs { get; set; }
        public string OutputsAndErrors { get; set; }
        public Action<int> OnProgress { get; set; }
        public bool Success { get; set; }
        public string CurrentDirectory { get; set; }
        /// <summary>
        /// Reads each stream to its end and appends the text to the caller's builders. It passes
        /// each chunk to the callbacks, invoking them even when a chunk is empty.
        /// </summary>
        private void Process(StreamReader outputReader, StreamReader errorReader, StringBuilder output, StringBuilder error, StringBuilder outAndErr)
        {
            var s1 = outputReader.ReadToEnd();
            var s2 = errorReader.ReadToEnd();

            output.Append(s1);
            error.Append(s2);
            outAndErr.Append(s1);
            outAndErr.Append(s2);
            if (OnOutput != null) OnOutput(s1);
            if (OnError != null) OnError(s2);
        }

        /// <summary>
        /// The outputFile and append arguments are not used. The return value is the command's
        /// output, as Outputs holds it.
        /// </summary>
        public string Run(string scriptcontent, string outputFile = null, bool append = false)
        {
            var cmd = this.CreateCommand(scriptcontent);
            cmd.CommandTimeout = 20.Minutes();

            var ac = cmd.BeginExecute();
            using (var outputReader = new StreamReader(cmd.OutputStream))
            using(var errorReader = new StreamReader(cmd.ExtendedOutputStream))
            {
                var output = new StringBuilder();
                var error = new StringBuilder();
                var outAndErr = new StringBuilder();
                // Polls until the asynchronous execution reports completion, accumulating text on
                // every pass.
                while (!ac.IsCompleted)
                {
                    Process(outputReader, errorReader, output, error, outAndErr);
                }
                cmd.EndExecute(ac);
                // A last pass collects whatever arrived after the final poll.
                Process(outputReader, errorReader, output, error, outAndErr);
                this.Outputs = output.ToString();
                this.Errors = error.ToString();
                // Built from the finished strings, so all standard output comes before all error
                // text.
                OutputsAndErrors = Outputs + Environment.NewLine + Errors;
                return Outputs;
            }
        }

        public string Execute(string cmd, string args, string outputFile = null, bool append = false)
        {
            // Joins command and arguments with one space, without quoting.
            return this.Run(cmd + " " + args);
        }

        IOSShell IOSShell.Open()
        {
            // Gives a new, separate client with the same settings, and it is not connected here.
            return new SshShell(this.ConnectionInfo);
        }

        public SshShell Open()
        {
            return new SshShell(this.ConnectionInfo);
        }

        public static SshShell Open(ConnectionInfo connection)
        {
            return new SshShell(connection);
        }

        public void Open(string url)
        {
            throw new NotSupportedException("Opening documents is not allowed over SshShell.");
        }
    }
}
