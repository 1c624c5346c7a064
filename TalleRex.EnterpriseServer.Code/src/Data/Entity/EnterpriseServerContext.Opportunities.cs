using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        // The CRM opportunities Office365LicensesController opens for unlicensed mailboxes and expiring subscriptions.
        public DbSet<MailboxLicenseOpportunitiesEntity> MailboxLicenseOpportunities { get; set; }
        public DbSet<O365SubscriptionOpportunitiesEntity> O365SubscriptionOpportunities { get; set; }
    }
}
