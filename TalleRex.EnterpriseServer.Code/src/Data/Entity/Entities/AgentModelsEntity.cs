using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AgentModels (columns as TalleRex.EnterpriseServer.DataBase's migrations create them; ReasoningLevel, Type and IsDefaultEmbedding
    /// as AgentModelsController reads and writes them).
    /// </summary>
    public partial class AgentModelsEntity
    {
        [Key]
        public int AgentModelId { get; set; }
        public string Name { get; set; }
        public bool IsReasoning { get; set; }
        public bool IsDefault { get; set; }
        public string AgentModelEndpointsData { get; set; }
        public int UserID { get; set; }
        public string Description { get; set; }
        public int Provider { get; set; }
        public int ReasoningLevel { get; set; }
        public int Type { get; set; }
        public bool IsDefaultEmbedding { get; set; }
    }
}
