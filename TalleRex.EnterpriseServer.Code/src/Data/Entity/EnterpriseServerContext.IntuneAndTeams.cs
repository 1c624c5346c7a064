using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        // The organizations the Intune sync services and OrgContextFactory read the organization id of.
        public DbSet<ExchangeOrganizationsEntity> ExchangeOrganizations { get; set; }

        // The Enrollment Status Page profiles the Intune app sync adds the Autopilot app to.
        public DbSet<IntuneEspProfileEntity> IntuneEspProfile { get; set; }

        // The Teams user plans, their users and the PSTN usages TeamsController keeps.
        public DbSet<TeamsUserPlansEntity> TeamsUserPlans { get; set; }
        public DbSet<TeamsUsersEntity> TeamsUsers { get; set; }
        public DbSet<TeamsOnlinePstnUsagesEntity> TeamsOnlinePstnUsages { get; set; }
    }
}
