using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Connectors;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.ResultObjects;
using ExchangeOnlineMailForwarding = TalleRex.Providers.HostedSolution.ExchangeOnlineMailForwarding;
using Microsoft.AspNetCore.Http;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // OrganizationController's user deletion carries out the options the portal and the deletion task pass, in order;
    // a tenant admin is removed through the agent's RemoveO365User; a user's remote AD mapping is set as the user pages set it.
    public class UserDeletionTests
    {
        private static T Fake<T>(List<string> calls, Func<string, object[], object> answer)
        {
            T proxy = global::System.Reflection.DispatchProxy.Create<T, ProvisioningTests.Responder>();
            ((ProvisioningTests.Responder)(object)proxy).Calls = calls;
            ((ProvisioningTests.Responder)(object)proxy).Answer = answer;
            return proxy;
        }

        private static IDataReader Row(params (string Name, object Value)[] columns)
        {
            var table = new DataTable();
            foreach (var (name, value) in columns)
                table.Columns.Add(name, value.GetType());
            table.Rows.Add(columns.Select(c => c.Value).ToArray());
            return table.CreateDataReader();
        }

        private static IDataReader Account()
        {
            var table = new DataTable();
            foreach (var (name, type) in new[] { ("AccountId", typeof(int)), ("ItemId", typeof(int)), ("AccountType", typeof(int)), ("AccountName", typeof(string)),
                         ("UserPrincipalName", typeof(string)), ("PrimaryEmailAddress", typeof(string)), ("IsO365Account", typeof(bool)), ("PeerId", typeof(int)) })
                table.Columns.Add(name, type);
            table.Rows.Add(12, 7, (int)ExchangeAccountType.Mailbox, "ann", "ann@acme.test", "ann@acme.test", true, 44);
            return table.CreateDataReader();
        }

        private static (OrganizationController, List<string>) Controller(int exportResult)
        {
            var calls = new List<string>();
            var data = Fake<IDataProvider>(calls, (name, args) => name switch
            {
                nameof(IDataProvider.GetUserPackageAccess) => true,
                nameof(IDataProvider.GetExchangeAccount) => Account(),
                nameof(IDataProvider.GetPackage) => Row(("PackageID", 3), ("StatusID", 1)),
                _ => null
            });
            var security = new SecurityContext(new HttpContextAccessor(), data, null, null, null, null);
            security.Initialize(userId: SecurityContext.AdminId);
            var packages = Fake<IPackageController>(null, (name, args) => name switch
            {
                nameof(IPackageController.GetPackageItem) => new Organization { Id = 7, PackageId = 3, ServiceId = 5, OrganizationId = "acme" },
                nameof(IPackageController.GetPackageContext) => new PackageContext { Groups = { [ResourceGroups.Exchange] = new HostingPlanGroupInfo() } },
                nameof(IPackageController.GetPackage) => new PackageInfo { UserId = 2 },
                _ => null
            });
            var exchange = Fake<IExchangeServerController>(calls, (name, args) => name switch
            {
                nameof(IExchangeServerController.ExportMailBox) => exportResult,
                nameof(IExchangeServerController.GetAccount) => new ExchangeAccount { AccountId = 12, ItemId = 7, AccountType = ExchangeAccountType.Mailbox, AccountName = "ann",
                    UserPrincipalName = "ann@acme.test", PrimaryEmailAddress = "ann@acme.test", IsO365Account = true, PeerId = 44 },
                _ => null
            });
            var folders = Fake<ICynedexCloudFoldersController>(calls, (name, args) => name switch
            {
                nameof(ICynedexCloudFoldersController.GetEnterpriseFoldersFast) => new List<StorageSpaceFolder> { new() { Name = "Archive", UncPath = @"\\fs1\acme\Archive" } },
                nameof(ICynedexCloudFoldersController.GetPersonalFolder) => new SystemFile { Name = "ann-home" },
                nameof(ICynedexCloudFoldersController.DeletePersonalFolder) => new ResultObject { IsSuccess = true },
                _ => null
            });
            var online = Fake<IMicrosoftOnlineServicesController>(calls, (name, args) => null);
            var exchangeOnline = Fake<IExchangeOnlineController>(calls, (name, args) => null);
            var sync = Fake<IOffice365SyncController>(calls, (name, args) => new IntResult { IsSuccess = true });
            var remoteAd = Fake<IRemoteAdController>(calls, (name, args) => null);
            var connectors = Fake<IConnectorLifecycleService>(calls, (name, args) => global::System.Threading.Tasks.Task.CompletedTask);
            var passwords = Fake<IPasswordsController>(calls, (name, args) => null);
            var users = Fake<IUserController>(calls, (name, args) => name == nameof(IUserController.GetUser) ? new TalleRex.EnterpriseServer.Base.Users.UserInfoInternal { UserId = (int)args[0], Email = "owner@msp.test" } : null);
            var mail = Fake<IMailHelper>(calls, (name, args) => null);
            var byType = new Dictionary<Type, object> { [typeof(IOffice365SyncController)] = sync, [typeof(IRemoteAdController)] = remoteAd,
                [typeof(IConnectorLifecycleService)] = connectors, [typeof(IPasswordsController)] = passwords };
            var services = Fake<IServiceProvider>(null, (name, args) => byType.GetValueOrDefault((Type)args[0]));
            var tasks = Fake<ITaskManager>(null, (name, args) => name == nameof(ITaskManager.WriteError) ? args[0] as Exception : null);
            return (new OrganizationController(security, data, tasks, services, null, new Defer<IUserController>(() => users), new Defer<IPackageController>(() => packages), null,
                new Defer<IExchangeServerController>(() => exchange), new Defer<IExchangeOnlineController>(() => exchangeOnline),
                new Defer<IMicrosoftOnlineServicesController>(() => online), null, null, new Defer<IMailHelper>(() => mail), null,
                new Defer<ICynedexCloudFoldersController>(() => folders), null, null), calls);
        }

        private static DeleteUserTaskExecuteDataModel Options() => new DeleteUserTaskExecuteDataModel
        {
            DeletedAccountLink = "https://panel.test/deleted/12",
            ItemId = 7, AccountId = 12, EnableForceArchive = true, IsDeletePersonalFolder = true, OneDriveNewOwner = "bob@acme.test", DeleteFromRemoteAd = true,
            ReleaseThirdPartyLicenses = true, DeleteUserPasswords = true, DeleteBoundPeerUser = true,
            ForwardsOnline = { new ExchangeOnlineMailForwarding { OldUserEmailAddress = "ann@acme.test", NewUserPrimaryEmailAddress = "bob@acme.test" } },
            Forwards = { new ExchangeMailForwarding { AccountId = 13, OldEmail = "sales@acme.test" } }
        };

        [Fact]
        public void The_deletion_task_archives_hands_over_and_forwards_before_it_removes_the_user_everywhere()
        {
            var (controller, calls) = Controller(0);

            controller.DeleteUserTaskExecute(Options()).GetAwaiter().GetResult();

            var done = calls.Where(c => !c.StartsWith("Get") && !c.StartsWith("AddExchangeAccountArchive")).ToList();
            Assert.Equal(new[] { "ExportMailBox", "DeletePersonalFolder", "SetOneDriveNewOwner", "SetForwardingAddress", "SetUserSynchronizationWithO365",
                "DeleteMailbox", "SetEmailForwardings", "DeleteUserFromRemoteAd", "OffboardDeletedUserAsync", "DeleteOrganizationUserPasswords", "DeleteUser",
                "DeleteExchangeAccount", "SendMessageBasedOnTemplate" }, done.Select(c => c.Substring(0, c.IndexOf('('))));
            Assert.StartsWith(@"ExportMailBox(7,,12,\\fs1\acme\Archive\ann_", done[0]);
            Assert.Equal("DeletePersonalFolder(7,12,ann-home)", done[1]);
            Assert.Equal("SetOneDriveNewOwner(7,ann@acme.test,bob@acme.test)", done[2]);
            Assert.Equal("SetForwardingAddress(7,ann@acme.test,True,bob@acme.test,,False)", done[3]);
            // unsynced and removed from Microsoft 365 (leaveUserInO365 false, deleteUser true)
            Assert.Equal("SetUserSynchronizationWithO365(7,12,False,False,True,True,False)", done[4]);
            Assert.Contains(",DeleteAccountSuccessMessage,owner@msp.test,", done[12]);
            Assert.Equal(new[] { "OffboardDeletedUserAsync(7,12,True,False,System.Threading.CancellationToken)", "DeleteUser(44,,True,)" }, new[] { done[8], done[10] });
        }

        [Fact]
        public void A_mailbox_that_is_not_archived_stops_the_deletion_before_anything_is_removed()
        {
            var (controller, calls) = Controller(-1);

            var error = Assert.ThrowsAny<InvalidOperationException>(() => controller.DeleteUserTaskExecute(Options()).GetAwaiter().GetResult());
            Assert.Contains("not archived", error.Message);

            Assert.DoesNotContain(calls, c => c.StartsWith("Delete") || c.StartsWith("Set"));
            Assert.Contains(calls, c => c.Contains(",DeleteAccountFailMessage,owner@msp.test,"));
        }

        [Fact]
        public void A_tenant_admin_is_removed_by_principal_name_through_the_agent()
        {
            using var agent = new HttpStandIn(r => (200, "{\"IsSuccess\":true,\"Value\":0}"));
            var mos = new MicrosoftOnlineServicesProxy();
            ((TalleRex.Base.BaseProxy.Base.ServiceProxy)mos).EnviromentHelper = new TalleRex.Base.BaseProxy.Helpers.ApiEnviromentHelper(agent.Url);
            var utils = Fake<IMicrosoftOnlineServiceUtils>(null, (name, args) =>
            {
                args[0] = new OrganizationO365Settings { TenantId = Guid.Empty };
                return mos;
            });
            var services = Fake<IServiceProvider>(null, (name, args) => utils);
            var controller = new OrganizationController(null, null, null, services, null, null, null, null, null, null, null, null, null, null, null, null, null, null);

            controller.DeleteTenantAdmin(7, "admin@acme.onmicrosoft.com");

            var request = Assert.Single(agent.Requests);
            Assert.Equal("/MicrosoftOnlineServices/RemoveO365User", request.Path);
            Assert.Contains("\"userPrincipalName\":\"admin@acme.onmicrosoft.com\"", request.Body);
        }

        [Fact]
        public void A_remote_AD_mapping_creates_the_user_in_the_device_and_maps_exactly_the_given_remote_users()
        {
            var calls = new List<string>();
            var remoteAd = Fake<IRemoteAdController>(calls, (name, args) =>
                name == "GetOrgUserRemoteUsers" ? new List<RemoteAdUser> { new() { Id = 5, DeviceId = 2 }, new() { Id = 6, DeviceId = 2 } } : null);
            var services = Fake<IServiceProvider>(null, (name, args) => remoteAd);
            var controller = new OrganizationController(null, null, null, services, null, null, null, null, null, null, null, null, null, null, null, null, null, null);

            controller.SetupRemoteAdMapping(4, 7, 12, "pw", new List<RemoteAdUser> { new() { Id = 6, DeviceId = 2 }, new() { Id = 9, DeviceId = 3 } }, true);
            controller.SetupRemoteAdMapping(null, 7, 12, null, new List<RemoteAdUser>(), false);

            Assert.Equal(new[] { "CreateUserInRemoteAd(7,12,4,pw)", "GetOrgUserRemoteUsers(7,12)", "UnmapRemoteAdUsers(2,5)", "MapRemoteAdUsers(2,6,12)", "MapRemoteAdUsers(3,9,12)" }, calls);
        }

        [Fact]
        public void The_restore_hands_the_OneDrive_back_and_gives_the_cloud_folder_access_the_deletion_recorded()
        {
            var calls = new List<string>();
            var data = Fake<IDataProvider>(null, (name, args) => name switch
            {
                nameof(IDataProvider.GetExchangeAccount) => Account(),
                nameof(IDataProvider.GetOrganizationDeletedUser) => Row(("AccountID", 12), ("OriginAT", 1), ("IsOneDriveExists", true),
                    ("OneDriveNewOwner", "bob@acme.test"), ("AccessToCloudFolder", "Sales:Read-Only")),
                _ => null
            });
            ESPermission[] written = null;
            var folders = Fake<ICynedexCloudFoldersController>(calls, (name, args) => name switch
            {
                nameof(ICynedexCloudFoldersController.GetFolderPermissions) => new EsPermissionsWithHash { Permissions = new[] { new ESPermission { Account = "bob", Access = "Read-Write" } } },
                nameof(ICynedexCloudFoldersController.SetFolderPermission) => (written = (ESPermission[])args[2]) == null ? null : new ResultObject { IsSuccess = true },
                _ => null
            });
            var online = Fake<IMicrosoftOnlineServicesController>(calls, (name, args) => null);
            var controller = new OrganizationController(null, data, null, null, null, null, null, null, null, null,
                new Defer<IMicrosoftOnlineServicesController>(() => online), null, null, null, null, new Defer<ICynedexCloudFoldersController>(() => folders), null, null);

            Assert.Contains("The OneDrive is owned by ann@acme.test again (not bob@acme.test).", controller.RestoreSettingsFlagsAndOneDriveOwnership(7, 12, 1));
            Assert.Contains("Access to the cloud folder Sales.", controller.RestoreGroupsRolesRdsAndFolderAccess(7, 12, 1));

            Assert.Equal(new[] { "SetOneDriveNewOwner(7,ann@acme.test,ann@acme.test)", "RemoveOneDriveOwner(7,ann@acme.test,bob@acme.test)", "GetFolderPermissions(7,Sales,False)" }, calls.Take(3));
            Assert.Equal(new[] { ("bob", "Read-Write"), ("ann", "Read-Only") }, written.Select(p => (p.Account, p.Access)));
        }
    }
}
