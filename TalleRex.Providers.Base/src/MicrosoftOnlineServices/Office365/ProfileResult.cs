/*
 * Result object carrying an O365Profile value, with no added members.
 */
using System.Runtime.Serialization;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    [DataContract]
    [AutoDataContract]
    public class ProfileResult : ValueResultObject<O365Profile>
    {
    }
}
