/*
 * Carries the input for creating a pending active-user request. It identifies the organization and
 * submitter by id and attaches a payload of a caller-chosen type.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.PendingActiveUserRequests;

/// <summary>
/// TData is limited to reference types, so Payload may be left null.
/// </summary>
public class AddPendingActiveUserRequest<TData> where TData : class
{
    
    public int OrganizationId { get; set; }
    
    public ActiveUserRequestType Type { get; set; }
    
    public int SubmittedByUserId { get; set; }
    
    public string Username { get; set; }

    public string Email { get; set; }

    public ActiveUserRequestSource Source { get; set; }

    public TData Payload { get; set; }
    
    public DateTime? ActivationDate { get; set; }
    
    public DateTime? ScheduledDisableDate { get; set; }
}
