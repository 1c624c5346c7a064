using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    // The Azure alert templates' tables (AzureAlertsController).
    public partial class EnterpriseServerContext
    {
        public DbSet<AlertsTemplatesEntity> AlertsTemplates { get; set; }
        public DbSet<AlertsActivityLogAlertTemplatesEntity> AlertsActivityLogAlertTemplates { get; set; }
        public DbSet<AlertsMetricAlertTemplatesEntity> AlertsMetricAlertTemplates { get; set; }
        public DbSet<AlertsMetricCriteriasEntity> AlertsMetricCriterias { get; set; }
        public DbSet<AlertsLogAlertActionTemplatesEntity> AlertsLogAlertActionTemplates { get; set; }
        public DbSet<AlertsSavedSearchesEntity> AlertsSavedSearches { get; set; }
        public DbSet<AlertsActionGroupsEntity> AlertsActionGroups { get; set; }
        public DbSet<AlertsEmailReceiversEntity> AlertsEmailReceivers { get; set; }
    }
}
