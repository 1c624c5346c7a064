using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class TeamsUserPlansEntity
    {
        // The users holding the plan (their TeamsUserPlanId); EsMapper leaves it out, as it does the users' plan.
        [Riok.Mapperly.Abstractions.MapperIgnore]
        [global::System.ComponentModel.DataAnnotations.Schema.InverseProperty(nameof(TeamsUsersEntity.TeamsUserPlan))]
        public ICollection<TeamsUsersEntity> TeamsUsers { get; set; } = new List<TeamsUsersEntity>();
    }
}
