/*
 * Public-link data carrying an invite code, which defaults to an empty string.
 */
namespace TalleRex.EnterpriseServer.Base.PublicLinks;

public class PeerChangePasswordData
{
    public string InviteCode { get; set; } = string.Empty;
}
