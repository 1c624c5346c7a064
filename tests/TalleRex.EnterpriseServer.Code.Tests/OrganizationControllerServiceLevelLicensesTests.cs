using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // A service level's required licence offers (kept with the level) against the licences a member holds.
    public class OrganizationControllerServiceLevelLicensesTests
    {
        private static T Fake<T>(Func<string, object[], object> answer)
        {
            T fake = global::System.Reflection.DispatchProxy.Create<T, SchedulerTasks2Tests.Answering>();
            ((SchedulerTasks2Tests.Answering)(object)fake).Answer = answer;
            return fake;
        }

        private static IDataReader Rows(string column, Type type, params object[] values)
        {
            var table = new DataTable();
            table.Columns.Add(column, type);
            foreach (var value in values)
                table.Rows.Add(value);
            return table.CreateDataReader();
        }

        [Fact]
        public void A_required_offer_held_through_an_upgrade_is_met_and_one_held_in_no_form_is_missing()
        {
            var enforced = true;
            var data = Fake<IDataProvider>((name, args) => name switch
            {
                nameof(IDataProvider.GetSupportServiceLevel) => Rows("EnforceLicenseAssignment", typeof(bool), enforced),
                nameof(IDataProvider.GetSupportServiceLevelLicenseOffers) => Rows("OfferId", typeof(string), "E3", "TEAMS"),
                _ => null
            });
            var online = Fake<IMicrosoftOnlineServicesController>((name, args) => name switch
            {
                nameof(IMicrosoftOnlineServicesController.GetOfferReferences) => (string)args[0] == "E3"
                    ? new List<Office365OfferReference> { new() { OfferId = "E5", ParentOfferId = "E3" } } : new List<Office365OfferReference>(),
                nameof(IMicrosoftOnlineServicesController.GetUserO365Licenses) => new List<O365UserLicense> { new() { OfferId = "e5" } },
                nameof(IMicrosoftOnlineServicesController.GetO365Offer) => new O365Offer { DisplayName = "Offer " + args[0] },
                _ => null
            });
            var controller = new OrganizationController(null, data, null, null, null, null, null, null, null, null,
                new Defer<IMicrosoftOnlineServicesController>(() => online), null, null, null, null, null, null, null);

            var missing = Assert.Single(controller.GetUserServiceLevelMissingLicenses(7, 12, 3));
            Assert.Equal(("TEAMS", "Offer TEAMS"), (missing.OfferId, missing.DisplayName));
            Assert.Equal(new[] { "E3|E5", "TEAMS" }, controller.GetSupportServiceLevel(3).LicenseOffersWithUpgrades);

            enforced = false;
            Assert.Empty(controller.GetUserServiceLevelMissingLicenses(7, 12, 3));
        }
    }
}
