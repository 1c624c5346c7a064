using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using TalleRex.EnterpriseServer.Base.CheckIn;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of CheckInHistory: one change of an account's check-in with the values before and after it
    /// (TalleRex.EnterpriseServer.DataBase's migrations 4354, 4357, 4388, 4526, 4681). ChangeType holds a CheckInType.
    /// </summary>
    [Table("CheckInHistory")]
    public class CheckInHistoryEntity
    {
        [Key]
        public int Id { get; set; }
        public int CheckInAccountId { get; set; }
        public int? ChangeType { get; set; }
        public int? DurationBefore { get; set; }
        public int? DurationAfter { get; set; }
        public int? SiteBefore { get; set; }
        public int? SiteAfter { get; set; }
        public DateTime Date { get; set; }
        public int? EditorId { get; set; }
        public DateTime? CheckInDate { get; set; }
        public int? DeletedEditorId { get; set; }

        [ForeignKey(nameof(CheckInAccountId))]
        public virtual ExchangeAccountsEntity CheckInAccount { get; set; }

        [ForeignKey(nameof(EditorId))]
        public virtual UsersEntity Editor { get; set; }

        [ForeignKey(nameof(DeletedEditorId))]
        public virtual DeletedPeersEntity DeletedEditor { get; set; }

        public virtual ICollection<CheckInHistoryCustomersEntity> CheckInHistoryCustomers { get; set; } = new List<CheckInHistoryCustomersEntity>();

        public virtual ICollection<CheckInHistoryTicketsEntity> CheckInHistoryTickets { get; set; } = new List<CheckInHistoryTicketsEntity>();

        /// <summary>
        /// The change kinds CheckInService.TimeEntryPointUpdates records for a point: a new or changed point as a check-in
        /// added or changed; notes have no CheckInType and take the next free numbers.
        /// </summary>
        public static class CheckInHistoryChangeType
        {
            public const int AddTimeEntryPoint = (int)CheckInType.CheckInWasAdded;
            public const int UpdateTimeEntryPoint = (int)CheckInType.CheckInWasChanged;
            public const int AddNoteTimeEntryPoint = 7;
            public const int UpdateNoteTimeEntryPoint = 8;
            public const int UpdateManageNote = 9;
        }
    }

    [Table("CheckInHistoryCustomers")]
    public class CheckInHistoryCustomersEntity
    {
        [Key]
        public int Id { get; set; }
        public int CheckInHistoryId { get; set; }
        public int CustomerId { get; set; }
        public bool BeforeAfterFlag { get; set; }

        [ForeignKey(nameof(CheckInHistoryId))]
        public virtual CheckInHistoryEntity CheckInHistory { get; set; }

        [ForeignKey(nameof(CustomerId))]
        public virtual UsersEntity Customer { get; set; }
    }

    [Table("CheckInHistoryTickets")]
    public class CheckInHistoryTicketsEntity
    {
        [Key]
        public int Id { get; set; }
        public int CheckInHistoryId { get; set; }
        public int TicketId { get; set; }
        public bool BeforeAfterFlag { get; set; }

        [ForeignKey(nameof(CheckInHistoryId))]
        public virtual CheckInHistoryEntity CheckInHistory { get; set; }
    }
}
