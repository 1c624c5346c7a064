/*
 * Names one role by definition id and display name, both strings.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap {
    public class UnifiedRole {

        public string RoleDefinitionId { get; set; }
        public string RoleName { get; set; }
    }
}
