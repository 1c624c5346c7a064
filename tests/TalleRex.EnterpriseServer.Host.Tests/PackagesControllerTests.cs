using System.Data;
using Moq;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Controllers;
using Xunit;

namespace TalleRex.EnterpriseServer.Host.Tests
{
    /// <summary>esPackagesController's letter and quota actions, over a mocked package controller.</summary>
    public class PackagesControllerTests
    {
        [Fact]
        public void PackageSummaryLetter_SendsCopyOnlyWhenCcHoldsText()
        {
            var packages = new Mock<IPackageController>();
            var controller = new esPackagesController(packages.Object, null, null, null);

            controller.SendPackageSummaryLetter(7, "to@example.test", "  ");
            controller.SendPackageSummaryLetter(7, "to@example.test", "cc@example.test");

            packages.Verify(p => p.SendPackageSummaryLetter(7, "to@example.test", "  ", false, false), Times.Once);
            packages.Verify(p => p.SendPackageSummaryLetter(7, "to@example.test", "cc@example.test", false, true), Times.Once);
        }

        [Fact]
        public void NotOverriddenQuotas_ExcludeOverriddenQuotasOnly()
        {
            var packages = new Mock<IPackageController>();
            var quotas = new DataSet();
            packages.Setup(p => p.GetPackageQuotas(3, false, true)).Returns(quotas);

            var controller = new esPackagesController(packages.Object, null, null, null);

            Assert.Same(quotas, controller.GetNotOverriddenPackageQuotas(3));
        }
    }
}
