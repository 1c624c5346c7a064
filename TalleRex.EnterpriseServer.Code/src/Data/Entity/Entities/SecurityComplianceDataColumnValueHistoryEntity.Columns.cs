namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // SecurityComplianceDataColumnValueHistory's columns (TalleRex.EnterpriseServer.DataBase Migration4635), which UserController reads and writes.
    public partial class SecurityComplianceDataColumnValueHistoryEntity
    {
        public int Id { get; set; }
        public int ItemId { get; set; }
        public int ColumnId { get; set; }
        public string NewValue { get; set; }
        public string OldValue { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
