/*
 * Pairs an enabled flag with an optional PartnerOrgUserId, which is null when absent.
 */
namespace TalleRex.EnterpriseServer.Base.Documentation.Passwords;

public class PasswordManagerButton
{
    public bool Enabled { get; set; }
    public int? PartnerOrgUserId { get; set; }
}
