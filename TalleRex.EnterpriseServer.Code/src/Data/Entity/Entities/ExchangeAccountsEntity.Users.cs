namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ExchangeAccountsEntity
    {
        /// <summary>
        /// The panel user the account is linked to (PeerId, TalleRex.EnterpriseServer.DataBase Migration4046's FK to Users), read through the UsersDecrypted
        /// view, as CheckInApprovalService.BulkAndOvertimeMails reads a request owner's names.
        /// </summary>
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(PeerId))]
        public UsersDecryptedEntity Users { get; set; }
    }
}
