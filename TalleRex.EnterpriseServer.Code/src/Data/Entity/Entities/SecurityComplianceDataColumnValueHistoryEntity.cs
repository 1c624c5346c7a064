using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of SecurityComplianceDataColumnValueHistory (the columns EsMapper copies to and from ()).
    /// </summary>
    public partial class SecurityComplianceDataColumnValueHistoryEntity
    {
    }
}
