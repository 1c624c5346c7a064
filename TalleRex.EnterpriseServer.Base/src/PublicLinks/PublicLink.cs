/*
 * Generic envelope for a public link, holding its owner, link string, type, creation and expiry
 * times, and a type-specific data object.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.PublicLinks;

/// <summary>
/// TData is limited to reference types, such as PasswordPublicLinkData or BookMeetingData.
/// </summary>
public class PublicLink<TData> where TData : class
{
    public int Id { get; set; }
    public int UserId { get; set; }
    public string Link { get; set; }
    public PublicLinkType LinkType { get; set; }
    public DateTimeOffset CreatedDate { get; set; }
    public DateTimeOffset ExpirationDate { get; set; }
    public TData Data { get; set; }
}
