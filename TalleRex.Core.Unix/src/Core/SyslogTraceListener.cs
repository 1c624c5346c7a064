/*
 * Forwards System.Diagnostics trace output to the local syslog through SyslogNet. The TraceData
 * and TraceEvent overrides first apply the optional Filter, then flatten their arguments into one
 * string and hand it to Message. Message maps the TraceEventType to a syslog severity and sends
 * the text under the SystemDaemons facility, with Name as the app name. One sender is created per
 * listener and reused for every message.
 */
using System.Globalization;
using System.Text;
using System.Diagnostics;
using SyslogNet.Client;
using SyslogNet.Client.Transport;

namespace TalleRex.Core
{
    public class SyslogTraceListener : TraceListener
    {

        /// <summary>
        /// Created once per listener and used by every call to Message.
        /// </summary>
        private SyslogLocalSender Sender = new SyslogLocalSender();

        public SyslogTraceListener(string source)
        : base(source)
        {
           
            // The name is the fixed prefix joined to the source, so "Setup" gives
            // "TalleRexServerSetup" as the syslog app name.
            Name = "TalleRexServer"+source;
        }

        /// <summary>
        /// A plain auto-property, so the value set in the constructor replaces the name given to
        /// the base constructor, and Message sends it as the app name.
        /// </summary>
        public override string Name
        {
            get;
            
            set;
        }


        public override void TraceData(TraceEventCache eventCache,
            string source,
            TraceEventType severity,
            int id,
            params object[] data)
        {
            // The filter gets only data, with message and args null, to match this overload's
            // inputs; a false result drops the entry.
            if (Filter != null &&
                !Filter.ShouldTrace(eventCache, source, severity, id, null, null, null, data))
                return;

            var sb = new StringBuilder();
            if (data != null)
            {
                // Items are joined with ", " and a null item leaves an empty slot, so { "a", null,
                // 3 } gives "a, , 3"; a null array gives an empty message.
                for (var i = 0; i < data.Length; i++)
                {
                    if (i != 0)
                        sb.Append(", ");

                    if (data[i] != null)
                        sb.Append(data[i]);
                }
            }

            Message(severity, sb.ToString());
        }

        public override void TraceData(TraceEventCache eventCache,
            string source,
            TraceEventType severity,
            int id,
            object data)
        {
            if (Filter != null &&
                !Filter.ShouldTrace(eventCache, source, severity, id, null, null, data, null))
                return;

            // The object's own ToString is the whole message.
            Message(severity, data.ToString());
        }

        public override void TraceEvent(TraceEventCache eventCache,
            string source,
            TraceEventType severity,
            int id,
            string message)
        {
            if (Filter != null &&
                !Filter.ShouldTrace(eventCache, source, severity, id, message, null, null, null))
                return;

            Message(severity, message);
        }


        public override void TraceEvent(TraceEventCache eventCache,
            string source,
            TraceEventType severity,
            int id,
            string format,
            params object[] args)
        {
            if (Filter != null &&
                !Filter.ShouldTrace(eventCache, source, severity, id, format, args, null, null))
                return;

            // With no format, the arguments are joined rather than formatted, so args { 1, "x" }
            // gives "1, x".
            if (string.IsNullOrEmpty(format))
            {
                var arguments = new object[args.Length];

                for (var i = 0; i < args.Length; i++)
                {
                    arguments[i] = args[i].ToString();
                }

                Message(severity, string.Join(", ", arguments));
            }
            else
            {
                // Invariant culture keeps the output independent of the process culture, so 1.5
                // stays "1.5" rather than "1,5".
                Message(severity, string.Format(CultureInfo.InvariantCulture, format, args));
            }
        }

        public override void Write(string message)
        {
            // Write skips the filter and is always reported as Information.
            Message(TraceEventType.Information, message);
        }

        public override void WriteLine(string message)
        {
            // No newline is added; each call becomes its own syslog message.
            Write(message);
        }

        public override void Close()
        {
            
        }

        protected override void Dispose(bool disposing)
        {
            // Close runs only on explicit disposal, not from a finalizer.
            if (disposing)
            {
                Close();
            }
        }


        private void Message(TraceEventType severity, string message)
        {
            Severity server;
            // Start, Stop, Suspend, Resume and Transfer fall to the default case and are sent as
            // Informational; Verbose becomes Debug.
            switch (severity)
            {
                case TraceEventType.Information:
                    {
                        server = Severity.Informational;
                        break;
                    }
                case TraceEventType.Error:
                    {
                        server = Severity.Error;
                        break;
                    }
                case TraceEventType.Critical:
                    {
                        server = Severity.Critical;
                        break;
                    }
                case TraceEventType.Warning: 
                    {
                        server = Severity.Warning;
                        break;
                    }
                case TraceEventType.Verbose:
                    {
                        server = Severity.Debug;
                        break;
                    }
                default:
                    {
                        server = Severity.Informational;
                        break;
                    }
            }
            var msg = new SyslogMessage(Facility.SystemDaemons, server, Name, message);
            Sender.Send(msg);
        }
    }
}
