namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class TeamsUsersEntity
    {
        // The user's plan (TeamsUsers.TeamsUserPlanId); EsMapper leaves it out, so a plan and its users never map in a circle.
        [Riok.Mapperly.Abstractions.MapperIgnore]
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(TeamsUserPlanId))]
        public TeamsUserPlansEntity TeamsUserPlan { get; set; }
    }
}
