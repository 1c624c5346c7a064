using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        // The Entra ID user sync's last run and delta link per organization, and the ConnectWise
        // tickets of expiring GDAP relationships (MicrosoftOnlineServicesController).
        public DbSet<AzureUsersSyncResultEntity> AzureUsersSyncResult { get; set; }
        public DbSet<GdapTicketsEntity> GdapTickets { get; set; }
    }
}
