/*
 * Process-wide email signature defaults: user control allowed and signature ID zero.
 */
namespace TalleRex.EnterpriseServer.Base.Users
{
    public static class OrganizationDefaultEmailSignatureSettings
    {
        public static readonly bool AllowUserControl = true;
        public static readonly int SignatureId = 0;
    }
}
