namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ExchangeAccountsEntity
    {
        /// <summary>The panel user of the account as CheckInApprovalService.3 reads it: no 018 column links the two, so it is not mapped.</summary>
        [global::System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public UsersDecryptedEntity Users { get; set; }
    }
}
