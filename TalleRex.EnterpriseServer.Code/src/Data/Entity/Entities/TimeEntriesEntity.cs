using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of TimeEntries: one check-in day of an account (TalleRex.EnterpriseServer.DataBase's migrations 4226, 4244, 4255, 4265, 4274);
    /// the account sits in the UserId column.
    /// </summary>
    public partial class TimeEntriesEntity
    {
        [Key]
        public int Id { get; set; }
        [Column("UserId")]
        public int AccountId { get; set; }
        public int Type { get; set; }
        public DateTimeOffset StartDate { get; set; }
        public DateTimeOffset? EndDate { get; set; }
        public string Comment { get; set; }
        public DateTimeOffset? LunchStartDate { get; set; }
        public DateTimeOffset? LunchEndDate { get; set; }
        public int Site { get; set; }
        public string IpAddress { get; set; }
        public int? EditorId { get; set; }
        public DateTimeOffset LastUpdated { get; set; }

        [ForeignKey(nameof(AccountId))]
        public virtual ExchangeAccountsEntity Account { get; set; }

        [ForeignKey(nameof(EditorId))]
        public virtual UsersEntity Editor { get; set; }

        [InverseProperty(nameof(TimeEntryPointsEntity.TimeEntry))]
        public virtual ICollection<TimeEntryPointsEntity> TimeEntryPoints { get; set; } = new List<TimeEntryPointsEntity>();
    }
}
