using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of SupportServiceLevels (LevelID as TalleRex.EnterpriseServer.DataBase's account procedures join it; LevelName and LevelDescription as
    /// DataProvider.AddSupportServiceLevel writes them). Only the columns the UserRoles name lookups read.
    /// </summary>
    public partial class SupportServiceLevelsEntity
    {
        [Key]
        public int LevelID { get; set; }
        public string LevelName { get; set; }
        public string LevelDescription { get; set; }
    }
}
