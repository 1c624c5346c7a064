using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of BackgroundTaskParameters: a named parameter of a background task (TaskID).
    /// </summary>
    public partial class BackgroundTaskParametersEntity
    {
        [Key]
        public int ParameterID { get; set; }
        public int TaskID { get; set; }
        public string Name { get; set; }
        public string SerializerValue { get; set; }
        public string TypeName { get; set; }
    }
}
