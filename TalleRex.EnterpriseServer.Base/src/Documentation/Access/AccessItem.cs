/*
 * Records one user's access to a linked documentation item, with status, review result, expiry and
 * viewing hours. It implements IAccessUserId and is marked Serializable.
 */
using System;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;

namespace TalleRex.EnterpriseServer.Base.Documentation.Access;

[Serializable]
public class AccessItem : IAccessUserId
{
    public int Id { get; set; }
    public LinkedItemType LinkedItemType { get; set; }
    public int LinkedItemId { get; set; }
    public DateTime CreatedDate { get; set; }
    public AccessStatus AccessStatus { get; set; }

    public int AccessUserId { get; set; }
    public string AccessUserName { get; set; }
    public string AccessUserFullName { get; set; }
    public string Comment { get; set; }
    public int UpdatedBy { get; set; }
    public DateTime UpdatedDate { get; set; }
    public DateTime? SettedAccessAvailable { get; set; }
    public int? ViewAvaialbleHours { get; set; }
    public string IPAddress { get; set; }
    public DateTime? ExpirationDate { get; set; }
    public bool? RequestReviewedResult { get; set; }

	/// <summary>
	/// For example, AccessUserName "ops" with ViewAvaialbleHours 4 gives "ops - 4 hours". A null
	/// hours value interpolates as empty text, which gives "ops -  hours".
	/// </summary>
	public override string ToString()
	{
        return $"{AccessUserName} - {ViewAvaialbleHours} hours";
    }
}
