using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ScheduleTaskParameters: a parameter a scheduler task takes, with its data type (TalleRex.EnterpriseServer.DataBase's migrations
    /// insert them as TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder).
    /// </summary>
    [PrimaryKey(nameof(TaskID), nameof(ParameterID))]
    public partial class ScheduleTaskParametersEntity
    {
        public string TaskID { get; set; }
        public string ParameterID { get; set; }
        public string DataTypeID { get; set; }
        public string DefaultValue { get; set; }
        public int ParameterOrder { get; set; }
    }
}
