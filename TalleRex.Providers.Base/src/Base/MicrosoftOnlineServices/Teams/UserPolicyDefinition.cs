/*
 * A user policy definition that carries only a name.
 */
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Teams
{
    public class UserPolicyDefinition
    {
        [PsObjectProperty]
        public string Name { get; set; }
    }
}
