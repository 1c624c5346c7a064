/*
 * Result of looking up a link's type: a success flag, the type if one was found, and whether the
 * link has expired.
 */
namespace TalleRex.EnterpriseServer.Base.PublicLinks;

public class PublicLinkTypeResponse
{
    public bool Succeeded { get; set; }
    public PublicLinkType? PublicLinkType { get; set; }
    public bool IsExpired { get; set; }
}
