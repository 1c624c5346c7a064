using System;
using System.Collections.Generic;
using Moq;
using TalleRex.EnterpriseServer.Base.EmailSecurity;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.EmailSecurity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Controllers;
using TalleRex.Providers.Base.HostedSolution;
using Xunit;

namespace TalleRex.EnterpriseServer.Host.Tests
{
    /// <summary>esExchangeOnlineController's email route connectors, over mocked organization and email security controllers.</summary>
    public class ExchangeOnlineControllerTests
    {
        [Fact]
        public void ConnectorRecordsAreWrittenOnlyForARouteOfTheOrganizationsPackage()
        {
            var organizations = new Mock<IOrganizationController>();
            organizations.Setup(o => o.GetOrganization(10)).Returns(new Organization { PackageId = 3 });
            var routes = new Mock<IEmailSecurityController>();
            routes.Setup(r => r.GetEmailSecurityRoutesByPackageId(3)).Returns(new List<EmailSecurityRoute> { new EmailSecurityRoute { ID = 5 } });
            var database = new Mock<IDbContextFactory>();
            database.Setup(d => d.Create()).Throws(new InvalidOperationException("database"));
            var controller = new esExchangeOnlineController(null, null, database.Object, null, organizations.Object, routes.Object);

            // Route 6 is not offered to organization 10's package: refused before any record is read.
            Assert.Throws<UnauthorizedAccessException>(() => controller.AttachToEmailRoute(10, 6, "Inbound"));
            Assert.Throws<UnauthorizedAccessException>(() => controller.DeattachToEmailRoute(10, 6, "Inbound"));
            database.Verify(d => d.Create(), Times.Never);

            // Its own route 5 goes on to the records.
            Assert.Throws<InvalidOperationException>(() => controller.AttachToEmailRoute(10, 5, "Inbound"));
            Assert.Throws<InvalidOperationException>(() => controller.DeattachToEmailRoute(10, 5, "Inbound"));
        }
    }
}
