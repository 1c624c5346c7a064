/*
 * Reports the header facts of email files attached to a ConnectWise ticket through one authorized
 * POST action, recording each call as a logged task. The task is opened for the organization's
 * item ID before the header service runs, and it stays open until the action returns. The ticket
 * number and the message and note counts are written into it. An UnauthorizedAccessException from
 * the service becomes a warning plus an otherwise empty result that carries the refusal text in
 * Notes, so the caller still gets a normal response. Any other exception propagates.
 */
using System.ComponentModel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services.TicketEmail;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Controllers;

[Authorize]
[Route("[controller]/[action]")]
public class esTicketEmailController(
    ITicketEmailHeaderService ticketEmailHeaderService,
    ITaskManager taskManager)
    : ControllerBase
{
    [HttpPost]
    [Access(PeerPerm.OrgUser_Evaluation_ResellerToHostingPermitted)]
    [AiExposed("Returns the header facts of the .eml and .msg files attached to a ConnectWise ticket of the organization's customer: header From, envelope sender (Return-Path), Message-ID, subject, date, recipients, Authentication-Results, Received-SPF, DKIM signing domains and selectors, the public IPs of the Received chain, the links found in the message text and the attachment names; messages forwarded as attachments inside the file are listed too. Facts only: never the message text and never attachment contents. Refuses a ticket that does not belong to the organization's ConnectWise company. Use this to read what a customer forwarded as a suspicious message before looking the message up in the message trace, quarantine or SpamExperts log.")]
    public async Task<TicketEmailHeaders> GetTicketEmailHeaders(
        [Description("Hosting item ID of the organization the investigation is for")]
        [OrgItemId] int itemId,
        [Description("ConnectWise ticket number")]
        int ticketId)
    {
        // The using declaration keeps the task open for the whole method, so every Write and
        // WriteWarning below goes to this task before it is disposed.
        using var task = taskManager.StartTask("CONNECT_WISE", "BOT_TICKET_EMAIL_HEADERS", itemId);
        taskManager.Write("Ticket: {0}", ticketId.ToString());
        try
        {
            var headers = await ticketEmailHeaderService.GetTicketEmailHeadersAsync(itemId, ticketId);
            taskManager.Write("Messages: {0}, notes: {1}", headers.Messages.Count.ToString(), headers.Notes.Count.ToString());
            return headers;
        }
        catch (UnauthorizedAccessException ex)
        {
            taskManager.WriteWarning("Refused: " + ex.Message);
            // The collection initializer adds the message to the Notes collection the object
            // already holds rather than assigning a new one.
            return new TicketEmailHeaders { TicketId = ticketId, OrgItemId = itemId, Notes = { ex.Message } };
        }
    }
}
