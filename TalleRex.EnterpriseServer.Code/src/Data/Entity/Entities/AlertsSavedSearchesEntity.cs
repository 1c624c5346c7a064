using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AlertsSavedSearches (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class AlertsSavedSearchesEntity
    {
        [Key]
        public string Id { get; set; }
        public string QueryHash { get; set; }
        public string Query { get; set; }
    }
}
