// Stand-in for the package SyslogNet.Client (which no registry here serves), with the members that
// TalleRex.Core.Unix's SyslogTraceListener calls. It does the work: a message goes to the local syslog daemon as
// an RFC 3164 datagram on the Unix socket /dev/log.
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SyslogNet.Client
{
    public enum Facility
    {
        KernelMessages = 0,
        UserLevelMessages = 1,
        MailSystem = 2,
        SystemDaemons = 3,
    }

    public enum Severity
    {
        Emergency = 0,
        Alert = 1,
        Critical = 2,
        Error = 3,
        Warning = 4,
        Notice = 5,
        Informational = 6,
        Debug = 7,
    }

    public class SyslogMessage
    {
        public SyslogMessage(Facility facility, Severity severity, string appName, string message)
        {
            Facility = facility;
            Severity = severity;
            AppName = appName;
            Message = message;
            DateTimeOffset = DateTimeOffset.Now;
        }

        public Facility Facility { get; }
        public Severity Severity { get; }
        public string AppName { get; }
        public string Message { get; }
        public DateTimeOffset DateTimeOffset { get; }

        /// <summary>"&lt;PRI&gt;Mmm dd hh:mm:ss APP: MESSAGE", PRI being facility * 8 + severity.</summary>
        public string ToRfc3164()
        {
            var priority = (int)Facility * 8 + (int)Severity;
            var time = DateTimeOffset.ToString("MMM", CultureInfo.InvariantCulture) + " "
                + DateTimeOffset.Day.ToString(CultureInfo.InvariantCulture).PadLeft(2) + " "
                + DateTimeOffset.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
            return "<" + priority + ">" + time + " " + AppName + ": " + Message;
        }
    }

    namespace Transport
    {
        /// <summary>Sends to the syslog daemon of this machine.</summary>
        public class SyslogLocalSender : IDisposable
        {
            private const string SocketPath = "/dev/log";

            public void Send(SyslogMessage message)
            {
                var bytes = Encoding.UTF8.GetBytes(message.ToRfc3164());
                using (var socket = new Socket(AddressFamily.Unix, SocketType.Dgram, ProtocolType.Unspecified))
                {
                    socket.SendTo(bytes, new UnixSocketEndPoint(SocketPath));
                }
            }

            public void Dispose()
            {
            }
        }

        /// <summary>The address of a Unix domain socket: the family, then the path and a NUL.</summary>
        internal class UnixSocketEndPoint : EndPoint
        {
            private readonly string path;

            public UnixSocketEndPoint(string path)
            {
                this.path = path;
            }

            public override AddressFamily AddressFamily => AddressFamily.Unix;

            public override SocketAddress Serialize()
            {
                var bytes = Encoding.UTF8.GetBytes(path);
                var address = new SocketAddress(AddressFamily.Unix, 2 + bytes.Length + 1);
                for (var i = 0; i < bytes.Length; i++)
                    address[2 + i] = bytes[i];
                address[2 + bytes.Length] = 0;
                return address;
            }

            public override EndPoint Create(SocketAddress socketAddress) => new UnixSocketEndPoint(path);
        }
    }
}
