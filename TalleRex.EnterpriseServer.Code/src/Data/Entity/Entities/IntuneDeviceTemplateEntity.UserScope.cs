using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class IntuneDeviceTemplateEntity
    {
        /// <summary>
        /// The user scope WindowsAgentController.CreateIntuneDeviceTemplate (.45) copies from the template. No TalleRex.EnterpriseServer.DataBase
        /// migration gives IntuneDeviceTemplate a column for it, so it is not mapped: the row is stored without it.
        /// </summary>
        [NotMapped]
        public int? UserScopeId { get; set; }
    }
}
