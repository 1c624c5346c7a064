/*
 * Holds the read-side view of a pending active-user request. It records who the request is for and
 * where it came from. It also records who submitted and processed it, and its current status.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.PendingActiveUserRequests;

public class ActiveUserRequestDetails
{
    public int Id { get; set; }

    public string Organization { get; set; }

    public ActiveUserRequestType Type { get; set; }
    
    public string Username { get; set; }
    
    public string Email { get; set; }
    
    public ActiveUserRequestSource Source { get; set; }

    public string SubmittedBy { get; set; }
    
    public DateTimeOffset CreatedDate { get; set; }
    
    public ActiveUserRequestStatus Status { get; set; }
    
    public string ProcessedBy { get; set; }
    
    /// <summary>
    /// Nullable, so a request can carry no processed date.
    /// </summary>
    public DateTimeOffset? ProcessedDate { get; set; }

    public string RejectionReason { get; set; }

    /// <summary>
    /// Starts as an empty dictionary, so readers can enumerate or index it without a null check
    /// unless a caller assigns null.
    /// </summary>
    public Dictionary<string, string> PayloadFields { get; set; } = new();
}
