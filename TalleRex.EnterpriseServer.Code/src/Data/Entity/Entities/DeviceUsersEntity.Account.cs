using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class DeviceUsersEntity
    {
        // The organization account the device user signed in with (DevicesReportTask's ticket contact).
        [ForeignKey(nameof(AccountID))] public ExchangeAccountsEntity Account { get; set; }
    }
}
