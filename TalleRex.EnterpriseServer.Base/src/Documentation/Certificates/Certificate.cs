/*
 * A documentation certificate record implementing IAccess. It holds ownership, privacy, access
 * status, audit fields, a soft-delete time and tags, plus password-style and certificate fields
 * such as subject, alternative names and expiry.
 */
using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;

namespace TalleRex.EnterpriseServer.Base.Documentation.Certificates;

public class Certificate : IAccess
{
    public int Id { get; set; }
    public int UserId { get; set; }
    public string UserName { get; set; }
    public string Description { get; set; }
    public DateTime CreatedDate { get; set; }
    public DateTime UpdatedDate { get; set; }
    public bool IsPrivate { get; set; }
    public AccessStatus Access { get; set; }
    public int CreatedBy { get; set; }
    public string CreatedByUsername { get; set; }
    public int UpdatedBy { get; set; }
    public string UpdatedByUsername { get; set; }
    public string Version { get; set; }
    public string ObjectName { get; set; }
    /// <summary>
    /// A null DeletedAt means that no deletion time has been set.
    /// </summary>
    public DateTime? DeletedAt { get; set; }
    /// <summary>
    /// This list has no initializer, so it is null until assigned.
    /// </summary>
    public List<TaggedItem> TagItemModels { get; set; }
    // Password fields
    public string PasswordName { get; set; }
    public DateTime? Expires { get; set; }

    // Certificate fields
    public string Subject { get; set; }
    public string SubjectAlternativeNames { get; set; }
}
