/*
 * A stored password entry implementing IAccess, with its value, version, object name, soft-delete
 * time, tags, an access-notification flag and a nullable MFA-secret flag.
 */
using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;

namespace TalleRex.EnterpriseServer.Base.Documentation.Passwords;

public class Password : IAccess
{
    /// <summary>
    /// A fixed eight-asterisk constant; nothing in this class writes it into Value.
    /// </summary>
    public const string MaskedValue = "********";
    public int Id { get; set; }
    public int UserId { get; set; }
    public string UserName { get; set; }
    public string Description { get; set; }
    public DateTime CreatedDate { get; set; }
    public DateTime UpdatedDate { get; set; }
    public bool IsPrivate { get; set; }
    public int CreatedBy { get; set; }
    public string CreatedByUsername { get; set; }
    public int UpdatedBy { get; set; }
    public string UpdatedByUsername { get; set; }
    public string Value { get; set; }
    public string Version { get; set; }
    public string ObjectName { get; set; }
    public DateTime? DeletedAt { get; set; }
    public List<TaggedItem> TagItemModels { get; set; }
    public bool NotifyOnAccess { get; set; }
    /// <summary>
    /// Nullable, so null records that no answer was set, which is distinct from both true and
    /// false.
    /// </summary>
    public bool? ContainsMfaSecretKey { get; set; }

	public AccessStatus Access { get; set; }

}
