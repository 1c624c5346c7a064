/*
 * Wraps the array of unified roles attached to an access grant.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap {
    public class AccessDetails {

        public UnifiedRole[] UnifiedRoles { get; set; }
    }
}
