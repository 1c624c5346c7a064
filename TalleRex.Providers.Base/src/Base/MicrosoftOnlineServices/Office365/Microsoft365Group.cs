/*
 * Plain group record with text identifiers, mail details and an array of owners.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365 {
    /// <summary>Represents a Microsoft 365 group.</summary>
    public class Microsoft365Group {
        public string DisplayName { get; set; }
        public string ObjectId { get; set; }
        public string Mail { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Nullable flags let an unset value differ from false.
        /// </summary>
        public System.Boolean? SecurityEnabled { get; set; }
        public System.Boolean? MailEnabled { get; set; }
        public string[] Owners { get; set; }
        public string MailNickname { get; set; }
    }
}
