using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TalleRex.Core;
using Xunit;

namespace TalleRex.Providers.Small.Tests
{
    /// <summary>
    /// Runs commands over SSH on this machine: an sshd of its own on 127.0.0.1, with a key made
    /// for the test. Does nothing where no sshd is installed or the test is not root.
    /// </summary>
    public class SshShellTests : IDisposable
    {
        private readonly string dir = Directory.CreateTempSubdirectory("ssh").FullName;
        private Process sshd;

        public void Dispose()
        {
            if (sshd != null && !sshd.HasExited) sshd.Kill();
            sshd?.Dispose();
            Directory.Delete(dir, true);
        }

        private static void Run(string program, string args)
        {
            using var p = Process.Start(new ProcessStartInfo(program, args) { RedirectStandardOutput = true, RedirectStandardError = true });
            p.WaitForExit();
        }

        private int StartSshd()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Run("ssh-keygen", $"-q -t ed25519 -N \"\" -f {dir}/host_key");
            Run("ssh-keygen", $"-q -t ed25519 -N \"\" -f {dir}/client_key");
            File.Copy($"{dir}/client_key.pub", $"{dir}/authorized_keys");
            File.WriteAllText($"{dir}/sshd_config", $"Port {port}\nListenAddress 127.0.0.1\nHostKey {dir}/host_key\nAuthorizedKeysFile {dir}/authorized_keys\n" +
                "PermitRootLogin prohibit-password\nPasswordAuthentication no\nStrictModes no\nUsePAM no\n" + $"PidFile {dir}/sshd.pid\n");
            Directory.CreateDirectory("/run/sshd");
            sshd = Process.Start(new ProcessStartInfo("/usr/sbin/sshd", $"-D -e -f {dir}/sshd_config") { RedirectStandardError = true });
            for (var i = 0; i < 50; i++)
            {
                try { using var c = new TcpClient("127.0.0.1", port); return port; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new TimeoutException("sshd did not start");
        }

        [Fact]
        public void ACommandRunsOnTheServerAndItsOutputAndErrorsComeBack()
        {
            if (!File.Exists("/usr/sbin/sshd") || Environment.UserName != "root") return;
            var port = StartSshd();

            using var shell = new SshShell($"ssh://127.0.0.1:{port}", "root", certificateFile: $"{dir}/client_key");
            shell.Connect();

            Assert.Equal("hello there\n", shell.Execute("echo", "hello there"));
            Assert.Equal("hello there\n", shell.Outputs);
            shell.Execute("ls", "/no/such/folder");
            Assert.Equal("", shell.Outputs);
            Assert.Contains("No such file", shell.Errors);
        }
    }
}
