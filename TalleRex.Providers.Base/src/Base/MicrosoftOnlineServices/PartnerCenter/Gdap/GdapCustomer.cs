/*
 * Customer side of a GDAP relationship; TenantId is held as a string, not a GUID.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap {
    public class GdapCustomer {

        public string TenantId { get; set; }
        public string DisplayName { get; set; }
    }
}
