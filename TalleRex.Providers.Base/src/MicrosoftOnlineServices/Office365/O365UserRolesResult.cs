/*
 * Result object whose value is an O365UserRoles; it adds no members of its own.
 */
using System.Runtime.Serialization;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    [DataContract]
    [AutoDataContract]
    public class O365UserRolesResult : ValueResultObject<O365UserRoles>
    {
    }
}
