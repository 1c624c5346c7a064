using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // The model is built and the SQL is generated without opening a connection; no database runs here.
    public class EnterpriseServerContextTests
    {
        private static EnterpriseServerContext Context() =>
            new EnterpriseServerContext(databaseServerFetcher: () => "Server=localhost;Database=EnterpriseServer;User ID=es;Password=es;TrustServerCertificate=true");

        [Fact]
        public void SecurityContextQueriesTranslateToTheTablesColumns()
        {
            using var ctx = Context();

            // CheckAccessToConnectWiseInvoice: the transaction owners, from the columns the Ec procedures read.
            var owners = ctx.EcTransactions.Where(t => t.TransactionId == "CW42").Select(t => t.UserId).Distinct().ToQueryString();
            Assert.Contains("[EcTransactions]", owners);
            Assert.Contains("[TransactionId]", owners);
            Assert.Contains("[UserId]", owners);

            // HasAccessToServiceThroughPackage reads the keyless view.
            var packages = ctx.PackageServicesView.Where(p => p.ServiceID == 7).Select(p => p.PackageID).ToQueryString();
            Assert.Contains("FROM [PackageServicesView]", packages);
            Assert.Null(ctx.Model.FindEntityType(typeof(Code.Data.Entity.Entities.PackageServicesViewEntity)).FindPrimaryKey());
        }
    }
}
