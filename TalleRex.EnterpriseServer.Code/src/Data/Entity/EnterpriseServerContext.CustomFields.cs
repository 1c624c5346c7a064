using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    // The organizations' custom fields (Migration 3396 dropped their procedures).
    public partial class EnterpriseServerContext
    {
        public DbSet<CustomFieldsEntity> CustomFields { get; set; }
    }
}
