namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // SecurityComplianceDataColumnValue's columns (TalleRex.EnterpriseServer.DataBase Migration4635), which UserController reads and writes.
    public partial class SecurityComplianceDataColumnValueEntity
    {
        public int Id { get; set; }
        public int ItemId { get; set; }
        public int ColumnId { get; set; }
        public string Value { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? UpdatedDate { get; set; }
    }
}
