using System;
using System.Diagnostics;
using System.IO;

namespace TalleRex.Core
{
    /// <summary>
    /// What a finished command leaves: its output, errors and exit code.
    /// </summary>
    public interface IShellOutput
    {
        string Errors { get; }
        string Outputs { get; }
        string OutputsAndErrors { get; }
        bool Success { get; }
        int ExitCode { get; }
    }

    /// <summary>
    /// A command shell of some system (the local one, or a remote one as SshShell).
    /// </summary>
    public interface IOSShell : IShellOutput
    {
        string CurrentDirectory { get; set; }

        /// <summary>Runs a script in the shell and returns its output.</summary>
        string Run(string script, string outputFile = null, bool append = false);

        /// <summary>Runs a program with its arguments and returns its output.</summary>
        string Execute(string cmd, string args, string outputFile = null, bool append = false);

        /// <summary>A new shell of the same system.</summary>
        IOSShell Open();

        /// <summary>Opens a document or url with the program the system gives it.</summary>
        void Open(string url);
    }

    /// <summary>
    /// The local shell: bash on Unix, cmd on Windows. Each instance keeps the output of its last
    /// command.
    /// </summary>
    public class Shell : IOSShell
    {
        public static Shell Bash => new Shell("/bin/bash");

        public static Shell Cmd => new Shell("cmd.exe");

        /// <summary>The shell of the system the process runs on.</summary>
        public static Shell Default => Runtime.IsWindows ? Cmd : Bash;

        public Shell(string shellProgram)
        {
            ShellProgram = shellProgram;
        }

        public string ShellProgram { get; }
        public string CurrentDirectory { get; set; }
        public string Errors { get; private set; }
        public string Outputs { get; private set; }
        public string OutputsAndErrors => Outputs + Errors;
        public int ExitCode { get; private set; }
        public bool Success => ExitCode == 0;

        /// <summary>
        /// The script is handed to cmd after /c, to other shells on their standard input. A failing
        /// or missing program shows in ExitCode and Errors, as in a terminal.
        /// </summary>
        public string Run(string script, string outputFile = null, bool append = false)
        {
            return ShellProgram == "cmd.exe"
                ? Start(ShellProgram, "/c " + script, null, outputFile, append)
                : Start(ShellProgram, "", script, outputFile, append);
        }

        /// <summary>Runs "cmd args" as a command line of the shell, as SshShell does.</summary>
        public string Execute(string cmd, string args, string outputFile = null, bool append = false)
        {
            return Run(cmd + " " + args, outputFile, append);
        }

        private string Start(string program, string args, string input, string outputFile, bool append)
        {
            var info = new ProcessStartInfo(program, args ?? "")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = input != null,
                CreateNoWindow = true,
                WorkingDirectory = CurrentDirectory ?? ""
            };
            using (var process = Process.Start(info))
            {
                if (input != null)
                {
                    process.StandardInput.Write(input);
                    process.StandardInput.Close();
                }
                var errors = process.StandardError.ReadToEndAsync();
                Outputs = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Errors = errors.Result;
                ExitCode = process.ExitCode;
            }
            if (outputFile != null)
            {
                if (append) File.AppendAllText(outputFile, Outputs);
                else File.WriteAllText(outputFile, Outputs);
            }
            return Outputs;
        }

        public IOSShell Open()
        {
            return new Shell(ShellProgram) { CurrentDirectory = CurrentDirectory };
        }

        public void Open(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
