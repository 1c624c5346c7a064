namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ExchangeAccountsEntity
    {
        // The account's last user role compliance check (UserRoleComplianceStatus, keyed by AccountId).
        [global::System.ComponentModel.DataAnnotations.Schema.InverseProperty(nameof(UserRoleComplianceStatusEntity.Account))] public UserRoleComplianceStatusEntity UserRoleComplianceStatus { get; set; }
    }
}
