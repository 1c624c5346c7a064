namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class UserRoleAssignmentsEntity
    {
        // The assigned account (UserRoleAssignments.AccountId, TalleRex.EnterpriseServer.DataBase's Migration4923); the UserRoles services filter
        // assignments by its organization (ItemID) and type.
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(AccountId))] public ExchangeAccountsEntity Account { get; set; }
    }
}
