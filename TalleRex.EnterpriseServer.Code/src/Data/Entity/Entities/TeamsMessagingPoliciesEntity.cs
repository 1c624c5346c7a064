using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of TeamsMessagingPolicies (the columns EsMapper copies to and from MessagingPolicy).
    /// </summary>
    [Table("TeamsMessagingPolicies")]
    public partial class TeamsMessagingPoliciesEntity
    {
        public bool AllowUrlPreviews { get; set; }
        public bool AllowOwnerDeleteMessage { get; set; }
        public bool AllowUserEditMessage { get; set; }
        public bool AllowUserDeleteMessage { get; set; }
        public bool AllowUserChat { get; set; }
        public bool AllowGiphy { get; set; }
        public string GiphyRatingType { get; set; }
        public bool AllowMemes { get; set; }
        public bool AllowStickers { get; set; }
        public bool AllowUserTranslation { get; set; }
        public bool AllowImmersiveReader { get; set; }
        public bool AllowRemoveUser { get; set; }
        public bool AllowPriorityMessages { get; set; }
        public bool AllowSmartReply { get; set; }
        public string ReadReceiptsEnabledType { get; set; }
        public int AudioMessageEnabledType { get; set; }
        public int ChannelsInChatListEnabledType { get; set; }
        [Key]
        public int Id { get; set; }
        public int TeamsUserPlanId { get; set; }
        public bool UseDefault { get; set; }
        public string OriginName { get; set; }
        public bool CanBeDefinedOnlyInsideOrg { get; set; }
        public string Name { get; set; }
    }
}
