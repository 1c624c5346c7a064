using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Packages;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class PackageOffersTests
    {
        // GetHostingPlanQuotas as the procedure answers it: resource groups, then quotas (offers are 60000-69999).
        private static DataSet PlanQuotas()
        {
            var ds = new DataSet();
            DataTable groups = ds.Tables.Add();
            groups.Columns.Add("GroupID", typeof(int));
            groups.Columns.Add("GroupName", typeof(string));
            groups.Rows.Add(1, "OS");
            groups.Rows.Add(50, "Office365");

            DataTable quotas = ds.Tables.Add();
            quotas.Columns.Add("QuotaID", typeof(int));
            quotas.Columns.Add("GroupID", typeof(int));
            quotas.Columns.Add("QuotaName", typeof(string));
            quotas.Columns.Add("QuotaDescription", typeof(string));
            quotas.Columns.Add("IsO365Addon", typeof(bool));
            quotas.Columns.Add("QuotaValue", typeof(int));
            quotas.Rows.Add(2, 1, "OS.Diskspace", "Disk space", false, 100);
            quotas.Rows.Add(60001, 50, "Mos.O.a/b", "Business Basic", false, 5);
            quotas.Rows.Add(60002, 50, "Mos.O.c/d", "Extra Storage", true, 0);
            quotas.Rows.Add(60003, 50, "Mos.O.e/f", "Audio Conferencing", true, 3);
            return ds;
        }

        [Fact]
        public async Task Plan_offers_are_split_from_the_other_quotas_and_filtered_by_addon_and_search()
        {
            IDataProvider data = global::System.Reflection.DispatchProxy.Create<IDataProvider, SchedulerTasks2Tests.Answering>();
            ((SchedulerTasks2Tests.Answering)(object)data).Answer = (name, args) =>
                name == nameof(IDataProvider.GetHostingPlanQuotas) ? PlanQuotas() : null;
            var security = new SecurityContext(new HttpContextAccessor(), data, null, null, null, null);
            security.Initialize(userId: SecurityContext.AdminId);
            var controller = new PackageController(security, data, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);

            var addons = await controller.GetHostingPlanOffers(1, 7, 0, true, 10, 0, "audio", "QuotaDescription");
            Assert.Equal(new[] { 60003 }, addons.Data.Select(q => q.QuotaId));
            Assert.Equal(1, addons.Total);

            var selected = await controller.GetSelectedHostingPlanOffers(1, 7, 0);
            Assert.Equal(new[] { 60001, 60003 }, selected.Select(q => q.QuotaId));

            var groups = await controller.GetHostingPlanQuotasWithoutOffers(1, 7, 0);
            Assert.Equal(new[] { 2 }, groups.Single(g => g.GroupId == 1).Quotas.Select(q => q.QuotaId));
            Assert.Empty(groups.Single(g => g.GroupId == 50).Quotas);
        }
    }
}
