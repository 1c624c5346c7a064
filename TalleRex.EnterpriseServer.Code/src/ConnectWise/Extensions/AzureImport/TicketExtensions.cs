/*
 * Extension helpers for ticket import: one checks whether a ticket is still within a given age,
 * one turns a ticket payload into a Service Bus message, and two strip embedded base64 data and
 * markdown links from text.
 */
using Azure.Messaging.ServiceBus;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.AzureImport;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Extensions.AzureImport;

public static partial class TicketExtensions
{
    public static bool CreatedLessThanXMinutesAgo(this TicketIndex ticket, int minutes)
    {
        DateTimeOffset entered = DateTimeOffset.Parse(ticket.DateEntered, global::System.Globalization.CultureInfo.InvariantCulture);
        // Entered at 10:00 with minutes 15 and now 10:10 gives 10:15 >= 10:10, so true.
        return entered.AddMinutes(minutes) >= DateTimeOffset.UtcNow;
    }

    public static ServiceBusMessage ConvertToBusMessage(this TicketBusMessage ticket)
    {
        // With a delay, the message is scheduled to enqueue that many minutes from now; both
        // branches use TicketId as MessageId.
        if (ticket.DelayMinutes.HasValue)
        {
            ServiceBusMessage message = new(ticket.MessageData)
            {
                MessageId = ticket.TicketId,
                ScheduledEnqueueTime = DateTimeOffset.UtcNow.AddMinutes(ticket.DelayMinutes.Value)
            };

            return message;
        }

        return new(ticket.MessageData)
        {
            MessageId = ticket.TicketId,
        };
    }

    public static string RemoveImages(this string str)
    {
        return RemovingImagesRegex().Replace(str, string.Empty);
    }

    /// <summary>
    /// Removes only the parenthesised data part, so the "![alt]" text before it remains.
    /// </summary>
    [GeneratedRegex(@"\(data:(.*?);base64,(.*?)\)")]
    private static partial Regex RemovingImagesRegex();

    /// <summary>
    /// Removes both image and plain links whole, including the bracketed text.
    /// </summary>
    [GeneratedRegex(@"!\[.*?\]\(.*?\)|\[.*?\]\(.*?\)")]
    private static partial Regex RemoveMarkdownLinksRegex();
    
    public static string RemoveMarkdownLinks(this string input)
    {
        return RemoveMarkdownLinksRegex().Replace(input, string.Empty);
    }
}
