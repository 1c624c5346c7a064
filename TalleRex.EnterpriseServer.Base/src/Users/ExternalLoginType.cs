/*
 * External sign-in kinds; Microsoft and its alias AzureAD share the value 1.
 */
namespace TalleRex.EnterpriseServer.Base.Users
{
    public enum ExternalLoginType
    {
        Microsoft = 1,
        AzureAD = Microsoft,
    }
}
