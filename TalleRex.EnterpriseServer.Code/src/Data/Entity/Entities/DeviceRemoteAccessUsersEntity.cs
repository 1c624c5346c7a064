using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of DeviceRemoteAccessUsers (columns as TalleRex.EnterpriseServer.DataBase's Migration4290 create them).
    /// </summary>
    public partial class DeviceRemoteAccessUsersEntity
    {
        [Key]
        public int Id { get; set; }
        public int AccountId { get; set; }
        public int DeviceId { get; set; }

        [ForeignKey(nameof(AccountId))] public ExchangeAccountsEntity Account { get; set; }
    }
}
