/*
 * Describes an access request for confirmation: the requester, item, owner, value, tags and IP
 * address, along with the expiry flag and review outcome.
 */
using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;

namespace TalleRex.EnterpriseServer.Base.Documentation.Confirmation;

public class ConfirmModel
{
    /// <summary>
    /// Gives Tags an empty list, so a new instance has non-null Tags unless a caller sets it to
    /// null.
    /// </summary>
    public ConfirmModel()
    {
        Tags = [];
    }

    public int ItemId { get; set; }

    public int RequestAccesUserId { get; set; }
    public string AccessRequestUser { get; set; }
    public string TypeOfViewItem { get; set; }
	public List<ConfirmModelTag> Tags { get; set; }
	public string ItemOwner { get; set; }
	public string ItemValue { get; set; }
    public string Comment { get; set; }
    public string IPAddress { get; set; }

    public bool IsExpired { get; set; }

    public DateTime? ReviewedAt { get; set; }
    public string ReviewedBy { get; set; }
    public bool? ReviewedResult { get; set; }
}
