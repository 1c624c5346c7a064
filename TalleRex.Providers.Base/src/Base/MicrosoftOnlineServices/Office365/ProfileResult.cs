/*
 * Result type whose value is an O365Profile; it adds no members.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365
{
    public class ProfileResult : ResultObjects.ValueResultObject<O365Profile>
    {
    }
}
