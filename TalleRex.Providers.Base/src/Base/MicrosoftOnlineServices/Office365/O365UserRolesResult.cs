/*
 * Result type whose value is an O365UserRoles; it adds no members.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365
{
    public class O365UserRolesResult : ResultObjects.ValueResultObject<O365UserRoles>
    {
    }
}
