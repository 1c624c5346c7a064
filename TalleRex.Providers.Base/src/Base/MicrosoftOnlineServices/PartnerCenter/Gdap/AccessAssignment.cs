/*
 * GDAP access assignment: an id, a status and timestamps held as strings, linked to an access
 * container and to details that list unified roles.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap {
    public class AccessAssignment {

        public string Id { get; set; }
        public string Status { get; set; }
        public string CreateDateTime { get; set; }
        public string LastModifiedDateTime { get; set; }
        public AccessContainer AccessContainer { get; set; }
        public AccessDetails AccessDetails { get; set; }
    }
}
