using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Code.Connectors;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.RemoteDesktopServices;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;
using ExchangeMailboxRuleInstance = TalleRex.Providers.HostedSolution.ExchangeMailboxRuleInstance;
using ExchangeMobileDevice = TalleRex.Providers.HostedSolution.ExchangeMobileDevice;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // The organization statistics the portal's forms and quota checks read, and the disable-user options carried out.
    public class OrganizationStatisticsAndDisableOptionsTests
    {
        private static T Fake<T>(List<string> calls, Func<string, object[], object> answer)
        {
            T proxy = global::System.Reflection.DispatchProxy.Create<T, ProvisioningTests.Responder>();
            ((ProvisioningTests.Responder)(object)proxy).Calls = calls;
            ((ProvisioningTests.Responder)(object)proxy).Answer = answer;
            return proxy;
        }

        private static IDataReader Row(params (string Name, int Value)[] columns)
        {
            var table = new DataTable();
            foreach (var (name, _) in columns)
                table.Columns.Add(name, typeof(int));
            table.Rows.Add(columns.Select(c => (object)c.Value).ToArray());
            return table.CreateDataReader();
        }

        private static QuotaValueInfo Quota(string name, int allocated) => new QuotaValueInfo { QuotaName = name, QuotaAllocatedValue = allocated };

        [Fact]
        public void A_space_with_Microsoft_365_RDS_and_cloud_folders_gives_their_allocations_and_counts()
        {
            var offer = Quota("Mos.O.E3", 10);
            var context = new PackageContext();
            foreach (var quota in new[] { Quota("HostedSolution.Users", 20), Quota("Mos.Office365Users", 10), Quota("RDS.Users", 5), Quota("RDS.Servers", 2),
                         Quota("Exchange2007.Mailboxes", 50), Quota("Exchange2013.JournalingRulesUsers", 4), offer })
                context.Quotas[quota.QuotaName] = quota;
            var packages = Fake<IPackageController>(null, (name, args) => name switch
            {
                nameof(IPackageController.GetPackageItem) => new Organization { Id = 7, PackageId = 3 },
                nameof(IPackageController.GetPackageItemsByType) => new List<ServiceProviderItem> { new Organization { Id = 7 }, new Organization { Id = 8 } },
                nameof(IPackageController.GetPackageContext) => context,
                _ => null
            });
            bool own(object[] args) => (int)args[0] == 7;
            var data = Fake<IDataProvider>(null, (name, args) => name switch
            {
                nameof(IDataProvider.GetOrganizationStatistics) => own(args) ? Row(("CreatedUsers", 5), ("DeletedUsers", 1)) : Row(("CreatedUsers", 3), ("DeletedUsers", 0)),
                nameof(IDataProvider.GetExchangeOrganizationStatistics) => own(args)
                    ? Row(("CreatedMailboxes", 4), ("CreatedSharedMailboxes", 1), ("CreatedResourceMailboxes", 0), ("CreatedJournalingRules", 2))
                    : Row(("CreatedMailboxes", 2), ("CreatedSharedMailboxes", 0), ("CreatedResourceMailboxes", 1), ("CreatedJournalingRules", 1)),
                _ => null
            });
            var online = Fake<IMicrosoftOnlineServicesController>(null, (name, args) => name switch
            {
                nameof(IMicrosoftOnlineServicesController.GetOrganizationO365UsersCount) => own(args) ? 4 : 2,
                nameof(IMicrosoftOnlineServicesController.GetOrganizationO365DomainsCount) => 1,
                nameof(IMicrosoftOnlineServicesController.GetO365OffersQuotas) => new List<QuotaValueInfo> { offer },
                _ => null
            });
            var rds = Fake<IRemoteDesktopServicesController>(null, (name, args) => name switch
            {
                nameof(IRemoteDesktopServicesController.GetOrganizationRdsUsersCount) => own(args) ? 3 : 1,
                nameof(IRemoteDesktopServicesController.GetOrganizationRdsServersCount) => own(args) ? 2 : 0,
                nameof(IRemoteDesktopServicesController.GetOrganizationRdsCollectionsCount) => own(args) ? 1 : 0,
                _ => null
            });
            var folders = Fake<ICynedexCloudFoldersController>(null, (name, args) => name == nameof(ICynedexCloudFoldersController.GetStatisticsByOrganization)
                ? new OrganizationStatistics { AllocatedEnterpriseStorageSpace = 10240, UsedEnterpriseStorageSpace = 3584, CreatedEnterpriseStorageFoldersCurrentOrganization = 2 }
                : null);
            var controller = new OrganizationController(null, data, null, null, null, null, new Defer<IPackageController>(() => packages), null, null, null,
                new Defer<IMicrosoftOnlineServicesController>(() => online), null, null, null, null,
                new Defer<ICynedexCloudFoldersController>(() => folders), new Defer<IRemoteDesktopServicesController>(() => rds), null);

            var stats = controller.GetOrganizationStatistics(7);

            Assert.Equal((20, 8, 5), (stats.AllocatedUsers, stats.CreatedUsers, stats.CreatedUsersCurrentOrganization));
            Assert.Equal((10, 6, 4, 2), (stats.AllocatedO365Users, stats.O365Users, stats.O365UsersCurrentOrganization, stats.O365Domains));
            Assert.Equal((5, 4, 3), (stats.AllocatedRdsUsers, stats.CreatedRdsUsers, stats.CreatedRdsUsersCurrentOrganization));
            Assert.Equal((2, 2, 1), (stats.AllocatedRdsServers, stats.CreatedRdsServersCurrentOrganization, stats.CreatedRdsCollectionsCurrentOrganization));
            Assert.Equal((10240, 3584, 2), (stats.AllocatedEnterpriseStorageSpace, stats.UsedEnterpriseStorageSpace, stats.CreatedEnterpriseStorageFoldersCurrentOrganization));
            Assert.Equal((50, 6, 1, 1), (stats.AllocatedMailboxes, stats.CreatedMailboxes, stats.CreatedSharedMailboxes, stats.CreatedResourceMailboxes));
            Assert.Equal((4, 3, 2), (stats.AllocatedJournalingRules, stats.CreatedJournalingRules, stats.CreatedJournalingRulesCurrentOrganization));
            Assert.Same(offer, Assert.Single(stats.O365Offers));
        }

        [Fact]
        public void Each_chosen_disable_option_reaches_the_member_that_carries_it_out()
        {
            var calls = new List<string>();
            var context = new PackageContext { Groups = { [ResourceGroups.Exchange] = new HostingPlanGroupInfo() } };
            var packages = Fake<IPackageController>(null, (name, args) => name switch
            {
                nameof(IPackageController.GetPackageItem) => new Organization { Id = 7, PackageId = 3 },
                nameof(IPackageController.GetPackageContext) => context,
                _ => null
            });
            var exchange = Fake<IExchangeServerController>(calls, (name, args) => name switch
            {
                nameof(IExchangeServerController.GetMobileDevices) => new[] { new ExchangeMobileDevice { Id = "phone" } },
                nameof(IExchangeServerController.GetExchangeMailboxAssociatedRules) => new List<ExchangeMailboxRuleInstance> { new() { Identity = "rule" } },
                _ => null
            });
            var exchangeOnline = Fake<IExchangeOnlineController>(calls, (name, args) => name switch
            {
                nameof(IExchangeOnlineController.GetMobileDevices) => new[] { new ExchangeOnlineMobileDevice { Id = "tablet" } },
                nameof(IExchangeOnlineController.HideMailboxFromAddressLists) => global::System.Threading.Tasks.Task.CompletedTask,
                _ => null
            });
            var online = Fake<IMicrosoftOnlineServicesController>(calls, (name, args) => name == nameof(IMicrosoftOnlineServicesController.DeleteAllUserO365Licenses)
                ? new ResultObject { IsSuccess = true } : null);
            var connectors = Fake<IConnectorLifecycleService>(calls, (name, args) => global::System.Threading.Tasks.Task.CompletedTask);
            var services = Fake<IServiceProvider>(null, (name, args) => (Type)args[0] == typeof(IConnectorLifecycleService) ? connectors : null);
            var controller = new OrganizationController(null, null, null, services, null, null, new Defer<IPackageController>(() => packages), null,
                new Defer<IExchangeServerController>(() => exchange), new Defer<IExchangeOnlineController>(() => exchangeOnline),
                new Defer<IMicrosoftOnlineServicesController>(() => online), null, null, null, null, null, null, null);
            var account = new OrganizationUser { AccountId = 12, AccountType = ExchangeAccountType.Mailbox, IsO365Account = true, UserPrincipalName = "ann@acme.test" };
            var options = new DisableUserOptions
            {
                RemoveAllMobileDevices = true, RemoveAllRules = true, HideFromGlobalAddressList = true, DisableOneDriveSharing = true,
                RemoveLicenses = true, SuspendThirdPartyLicenses = true
            };
            var errors = new List<BusinessError>();

            controller.ImplementAllDisableUserOptions(7, 12, options, errors, account).GetAwaiter().GetResult();

            Assert.Empty(errors);
            Assert.Equal(new[]
            {
                "GetMobileDevices(7,12)", "RemoveDevice(7,phone)", "GetMobileDevices(7,ann@acme.test)", "RemoveDevice(7,tablet)",
                "GetExchangeMailboxAssociatedRules(12)", "DissociateExchangeMailboxRules(12,[rule])",
                "SetMailboxGeneralSettings(7,12,True,False)", "HideMailboxFromAddressLists(7,ann@acme.test)",
                "RemoveOneDriveSharedLinks(7,ann@acme.test)", "DeleteAllUserO365Licenses(7,12,False,False)",
                "SuspendUserLicensesAsync(7,12,System.Threading.CancellationToken)"
            }, calls);
        }

        [Fact]
        public void A_Microsoft_365_account_without_an_on_premises_mailbox_loses_its_Exchange_Online_mailbox_rules()
        {
            var calls = new List<string>();
            var packages = Fake<IPackageController>(null, (name, args) => name switch
            {
                nameof(IPackageController.GetPackageItem) => new Organization { Id = 7, PackageId = 3 },
                nameof(IPackageController.GetPackageContext) => new PackageContext(),
                _ => null
            });
            var exchangeOnline = Fake<IExchangeOnlineController>(calls, (name, args) => name == nameof(IExchangeOnlineController.GetExchangeOnlineMailboxAssociatedRules)
                ? new List<ExchangeOnlineMailboxRuleInstance> { new() { Identity = "rule" } } : null);
            var exchange = Fake<IExchangeServerController>(calls, (name, args) => null);
            var controller = new OrganizationController(null, null, null, null, null, null, new Defer<IPackageController>(() => packages), null,
                new Defer<IExchangeServerController>(() => exchange), new Defer<IExchangeOnlineController>(() => exchangeOnline), null, null, null, null, null, null, null, null);
            var account = new OrganizationUser { AccountId = 12, AccountType = ExchangeAccountType.User, IsO365Account = true, UserPrincipalName = "ann@acme.test" };
            var errors = new List<BusinessError>();

            controller.ImplementAllDisableUserOptions(7, 12, new DisableUserOptions { RemoveAllRules = true }, errors, account).GetAwaiter().GetResult();

            Assert.Empty(errors);
            Assert.Equal(new[] { "GetExchangeOnlineMailboxAssociatedRules(12)", "DissociateExchangeOnlineMailboxRules(12,[rule])" }, calls);
        }
    }
}
