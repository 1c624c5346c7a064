using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // The tables the organization controller reads through EF: the model is built and the SQL generated without a
    // database, so a column the migrations do not create, or a missing key, fails here rather than at run time.
    public class OrganizationControllerDataTests
    {
        private static EnterpriseServerContext Context() =>
            new EnterpriseServerContext(databaseServerFetcher: () => "Server=localhost;Database=EnterpriseServer;User ID=es;Password=es;TrustServerCertificate=true");

        [Fact]
        public void OrganizationTablesTranslateToTheMigrationsColumns()
        {
            using var ctx = Context();

            // The default organization service level (Migration 4983's IsDefault) with its ConnectWise switches (4982).
            var level = ctx.OrganizationServiceLevels.Where(l => l.IsDefault).Select(l => new { l.Id, l.CwSyncContactsEnabled, l.CwTicketIncidentsEnabled }).ToQueryString();
            Assert.Contains("FROM [OrganizationServiceLevels]", level);
            Assert.Contains("[IsDefault]", level);
            Assert.Contains("[CwSyncContactsEnabled]", level);

            // Pending active user requests of an organization (Migrations 4652, 4808, 4891).
            var requests = ctx.PendingActiveUserRequests.Where(r => r.OrganizationId == 5 && r.Status == 0)
                .Select(r => new { r.Id, r.Payload, r.ActivationDate, r.RejectionReason }).ToQueryString();
            Assert.Contains("FROM [PendingActiveUserRequests]", requests);
            Assert.Contains("[RejectionReason]", requests);

            // Signature groups of an organization (Migration 4607) and baseline policy states.
            Assert.Contains("[OrgItemId]", ctx.EmailSignatureGroups.Where(g => g.OrgItemId == 5).ToQueryString());
            Assert.Contains("FROM [SecurityComplianceBaselinePolicySettingState]", ctx.SecurityComplianceBaselinePolicySettingState.Where(s => s.ItemId == 5).ToQueryString());
            Assert.NotNull(ctx.Model.FindEntityType(typeof(Code.Data.Entity.Entities.PendingActiveUserRequestsEntity)).FindPrimaryKey());
        }
    }
}
