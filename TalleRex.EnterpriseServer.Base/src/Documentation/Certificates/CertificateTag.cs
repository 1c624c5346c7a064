/*
 * A flat certificate-with-tag row that puts certificate fields next to tag fields such as tag
 * type, tag type id and tagged item id. Most tag fields are nullable, so a row can leave its tag
 * values null.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Documentation.Certificates;

public class CertificateTag
{
    public int? Id { get; set; }
    public DateTime CreatedDate { get; set; }
    public bool? IsPrivate { get; set; }
    public string Description { get; set; }
    public int? UserId { get; set; }
    public int? TagItemId { get; set; }
    public int? TagItemTypeInt { get; set; }
    public int? TagTypeInt { get; set; }
    public int? TagTypeId { get; set; }
    public string UserName { get; set; }
    public long? TaggedItemId { get; set; }
    public string TagTypeName { get; set; }
    public int CreatedBy { get; set; }
    public int UpdatedBy { get; set; }
    public string ObjectName { get; set; }
    public DateTime UpdatedDate { get; set; }
    public string PasswordName { get; set; }
    public DateTime? Expires { get; set; }
    public string Subject { get; set; }
    public string SubjectAlternativeNames { get; set; }
}
