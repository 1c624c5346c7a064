using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.Exchange.Data.Mime;
using Microsoft.Exchange.Data.Transport;
using Microsoft.Exchange.Data.Transport.Email;
using Microsoft.Exchange.Data.Transport.Routing;

// Usage: SbrAgentHost.exe <path to TalleRex.SbrAgent.dll> <sender> <recipient> <recipient>...
// The organization accepts mail for the sender's domain; the agent's settings are the .config beside its DLL.
class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.Error.WriteLine("usage: SbrAgentHost.exe <TalleRex.SbrAgent.dll> <sender> <recipient> <recipient>...");
            return 2;
        }
        var sender = new RoutingAddress(args[1]);
        var server = new SmtpServer(new[] { new AcceptedDomain(sender.DomainPart) });
        var host = new TransportHost(args[0], "TalleRex.SbrAgent.SbrRoutingAgentFactory", server);

        var mail = new MailItem(sender, args.Skip(2).Select(a => new EnvelopeRecipient(new RoutingAddress(a))),
            new EmailMessage("<" + Guid.NewGuid().ToString("N") + "@" + sender.DomainPart + ">", "SbrAgentHost",
                new MimeDocument(new MimePart(new HeaderList { new Header("X-MS-Exchange-Organization-AuthAs", "Internal") }))));
        // The agent writes its lines to the Application event log (under Mono only with MONO_EVENTLOG_TYPE=local:<dir>).
        var log = new EventLog("Application");
        Func<int> count = () => EventLog.Exists("Application") ? log.Entries.Count : 0;
        var logged = count();
        var source = host.Submit(mail);

        foreach (var recipient in mail.Recipients)
        {
            var routing = source.GetRoutingOverride(recipient);
            Console.WriteLine(recipient.Address + ": " + (routing == null ? "routed normally"
                : "routed to " + routing.RoutingDomain + " (" + routing.DeliveryQueueDomain + ")"));
        }
        for (var i = logged; i < count(); i++)
            Console.WriteLine("agent log, " + log.Entries[i].EntryType + ": " + log.Entries[i].Message.Split('\n')[0]);
        return 0;
    }
}
