using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ScheduleParameters: the value a schedule gives one parameter of its task (NVARCHAR(MAX) since
    /// Migration 4647).
    /// </summary>
    [PrimaryKey(nameof(ScheduleID), nameof(ParameterID))]
    public partial class ScheduleParametersEntity
    {
        public int ScheduleID { get; set; }
        public string ParameterID { get; set; }
        public string ParameterValue { get; set; }
    }
}
