using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // AzureAlertsController's stored alert templates: the rows as TalleRex.EnterpriseServer.DataBase's tables hold them and the templates EsMapper makes
    // of them (no database runs here: the SQL is only generated).
    public class AzureAlertsTests
    {
        [Fact]
        public void LogAlertTemplateQueryReadsTheMigrationsLinkColumns()
        {
            using var ctx = new EnterpriseServerContext(databaseServerFetcher: () => "Server=localhost;Database=EnterpriseServer;User ID=es;Password=es;TrustServerCertificate=true");

            // GetAzureLogAlertActionTemplate: the row of a template, with its saved search, by the template's id.
            var sql = ctx.AlertsLogAlertActionTemplates.Include(t => t.AlertTemplate).Include(t => t.SavedSearchEntity)
                .Where(t => t.AlertTemplate.Id == 5).ToQueryString();

            Assert.Contains("[AlertTemplate_Id]", sql);
            Assert.Contains("[SavedSearchEntity_Id]", sql);
            Assert.Contains("FROM [AlertsLogAlertActionTemplates]", sql);
            Assert.DoesNotContain("PublishingType", ctx.AlertsTemplates.ToQueryString());
        }

        [Fact]
        public void MetricTemplateRowsBecomeTheTemplateWithItsReceiversAndFirstCriterion()
        {
            var group = new AlertsActionGroupsEntity { Id = 3 };
            group.AlertsEmailReceivers.Add(new AlertsEmailReceiversEntity { ActionGroupEntityId = 3, EmailAddress = "ops@contoso.com" });
            group.AlertsEmailReceivers.Add(new AlertsEmailReceiversEntity { ActionGroupEntityId = 3, EmailAddress = "admin@contoso.com" });
            var row = new AlertsMetricAlertTemplatesEntity
            {
                Id = 9, Severity = 2, WindowSize = "PT5M",
                AlertTemplate = new AlertsTemplatesEntity { Id = 4, Name = "CpuHigh", AlertType = (int)AlertType.MetricAlert, ActionGroupEntity = group }
            };
            // As EF's fix-up leaves them: the criterion points back at its template.
            row.AlertsMetricCriterias.Add(new AlertsMetricCriteriasEntity { Id = 1, MetricAlertTemplate = row, MetricName = "Percentage CPU", Threshold = 80.5m });

            var template = row.ToMetricAlertTemplate();

            Assert.Equal("admin@contoso.com;ops@contoso.com", template.AlertTemplate.EmailAddresses);
            Assert.Equal(AlertType.MetricsAlert, template.AlertTemplate.AlertType);
            Assert.Equal(PublishingType.Undefined, template.AlertTemplate.PublishingType);
            var criteria = Assert.Single(template.Criterias);
            Assert.Equal("Metric1", criteria.Name);
            Assert.Equal(80.5m, criteria.Threshold);
            Assert.Null(((AlertsMetricAlertTemplatesEntity)null).ToMetricAlertTemplate());
        }
    }
}
