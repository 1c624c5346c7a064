using System;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of EmployeeLockedWeeks: one account's week (by its Monday) locked as submitted, by whom and
    /// when (Migration 4445 adds LockedDateTime). An account locks
    /// a week once, so the account and the week start make the key.
    /// </summary>
    [Table("EmployeeLockedWeeks")]
    [PrimaryKey(nameof(AccountId), nameof(WeekStartDate))]
    public class EmployeeLockedWeeksEntity
    {
        public int AccountId { get; set; }
        public DateTime WeekStartDate { get; set; }
        public int? LockedByUserId { get; set; }
        public DateTime? LockedDateTime { get; set; }
    }
}
