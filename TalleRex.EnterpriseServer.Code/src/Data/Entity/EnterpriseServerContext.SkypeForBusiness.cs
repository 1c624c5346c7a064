using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        // An organization's Skype for Business plans and the users on them (OrganizationDeleteCleanup; TalleRex.EnterpriseServer.DataBase Migration4654 renamed the Lync tables).
        public DbSet<SkypeForBusinessUserPlansEntity> SkypeForBusinessUserPlans { get; set; }
        public DbSet<SkypeForBusinessUsersEntity> SkypeForBusinessUsers { get; set; }
    }
}
