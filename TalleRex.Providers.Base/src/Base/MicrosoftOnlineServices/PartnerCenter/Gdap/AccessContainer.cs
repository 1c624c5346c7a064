/*
 * Identifies an access container by id, name and type, all held as strings.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap {
    public class AccessContainer {

        public string AccessContainerId { get; set; }
        public string AccessContainerName { get; set; }
        public string AccessContainerType { get; set; }
    }
}
