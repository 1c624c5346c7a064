/*
 * Public-link data giving a customer access to a domain, with an access type and a flag recording
 * whether notification was sent.
 */
namespace TalleRex.EnterpriseServer.Base.PublicLinks;

public class DomainAccessPublicLinkData
{
    public int DomainId { get; set; }
    public int CustomerId { get; set; }
    public DomainAccessTypeEnum AccessType { get; set; }
    public bool IsNotificationSent { get; set; }
}
