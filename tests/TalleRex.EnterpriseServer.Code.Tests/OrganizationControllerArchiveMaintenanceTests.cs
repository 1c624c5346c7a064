using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.ResultObjects;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // The organization maintenance runs of the scheduled tasks: ArchiveMaintenance (RemoveUsersArchivesTask) writes one log line
    // per archive it acts on, in the form the task's letter reads ("rule|path|organization|user|user type");
    // MailboxAccountsMaintenanceAsync (MailboxAccountsMaintenanceTask) reports one line per change to a mailbox account.
    public class OrganizationControllerArchiveMaintenanceTests
    {
        private static T Fake<T>(Func<string, object[], object> answer, out SchedulerTasks2Tests.Answering calls)
        {
            T fake = global::System.Reflection.DispatchProxy.Create<T, SchedulerTasks2Tests.Answering>();
            calls = (SchedulerTasks2Tests.Answering)(object)fake;
            calls.Answer = answer;
            return fake;
        }

        private static IDataReader Rows(string[] columns, params object[][] rows)
        {
            var table = new DataTable();
            foreach (var column in columns)
                table.Columns.Add(column, rows.Select(r => r[Array.IndexOf(columns, column)]).FirstOrDefault(v => v != null)?.GetType() ?? typeof(string));
            foreach (var row in rows)
                table.Rows.Add(row);
            return table.CreateDataReader();
        }

        [Fact]
        public void Expired_and_stale_processing_archives_go_and_unrecorded_files_are_imported_for_the_user_they_name()
        {
            const string archive = @"\\fs\acme\Archive\", archiving = @"\\fs\acme\Archiving\";
            var msol = archiving + "msol-ann@acme.test-20200101-000000.pst";
            var data = Fake<IDataProvider>((name, args) => name switch
            {
                nameof(IDataProvider.SearchExchangeAccountsByTypes) => Rows(new[] { "AccountID", "ItemID", "AccountType", "AccountName", "UserPrincipalName", "PrimaryEmailAddress" },
                    new object[] { 1, 7, 1, "ann", "ann@acme.test", "ann@acme.test" }),
                nameof(IDataProvider.GetExchangeAccountArchives) => Rows(new[] { "ID", "AccountID", "Name", "ArchivePath", "Date", "Type", "Size" },
                    new object[] { 10, 1, "old", archive + "ann_old.pst", DateTime.Now.AddDays(-100), 1, 5L },
                    new object[] { 11, 1, "new", archive + "ann_new.pst", DateTime.Now.AddDays(-1), 1, 5L },
                    new object[] { 12, 1, "msol", msol, DateTime.Now.AddDays(-40), 1, 0L }),
                nameof(IDataProvider.GetOrganizationSettings) => Rows(new[] { "ItemID" }),
                _ => null
            }, out var dataCalls);
            var packages = Fake<IPackageController>((name, args) => name switch
            {
                nameof(IPackageController.GetPackageItem) => new Organization { Id = 7, OrganizationId = "acme", PackageId = 3 },
                nameof(IPackageController.GetPackage) => new PackageInfo { UserId = 2 },
                _ => null
            }, out _);
            var users = Fake<IUserController>((name, args) => (string)args[1] == UserSettings.EXCHANGE_POLICY
                ? new UserSettings { ["OrgUsersArchivesPolicy"] = "30;60" } : null, out _);
            var folders = Fake<ICynedexCloudFoldersController>((name, args) => (FolderType?)args[1] switch
            {
                FolderType.Archive => new List<StorageSpaceFolder> { new() { StorageSpaceId = 4, UncPath = archive } },
                FolderType.Archiving => new List<StorageSpaceFolder> { new() { StorageSpaceId = 4, UncPath = archiving } },
                _ => null
            }, out _);
            var present = new[] { archive + "ann_old.pst", archive + "ann_new.pst", msol, msol + ".process" };
            var spaces = Fake<ICynedexStorageSpacesController>((name, args) => name switch
            {
                nameof(ICynedexStorageSpacesController.StorageSpaceFileOrFolderExist) => new BoolResult { Value = present.Contains((string)args[1]) },
                nameof(ICynedexStorageSpacesController.GetArchiveFileInfo) => new SystemFile { Size = 5 },
                nameof(ICynedexStorageSpacesController.GetArchivesFileInfo) => (string)args[1] == archive
                    ? new[] { "ann_old.pst", "ann_new.pst", "ann@acme.test_20250101120000.pst", "bob.pst" }.Select(n => new SystemFile { Name = n, Size = 9 }).ToArray()
                    : new[] { new SystemFile { Name = "msol-ann@acme.test-20200101-000000.pst" }, new SystemFile { Name = "msol-ann@acme.test-20200101-000000.pst.process" } },
                _ => null
            }, out var spaceCalls);
            var services = Fake<IServiceProvider>((name, args) => (Type)args[0] == typeof(ICynedexStorageSpacesController) ? spaces : null, out _);
            var tasks = Fake<ITaskManager>((name, args) => null, out var log);
            var security = new SecurityContext(new HttpContextAccessor(), data, null, null, null, null);
            security.Initialize(userId: 1);
            var controller = new OrganizationController(security, data, tasks, services, null, new Defer<IUserController>(() => users),
                new Defer<IPackageController>(() => packages), null, null, null, null, null, null, null, null,
                new Defer<ICynedexCloudFoldersController>(() => folders), null, null);

            controller.ArchiveMaintenance(new ArchiveMaintenanceOptions
            {
                RemoveArchivesOlderThan = true, ImportArchivesFromStorage = true,
                RemoveProcessingArchives = true, RemoveProcessingArchivesOlderThanDays = 30
            }, false, 7);

            Assert.Equal(new[]
            {
                "Archive is removed success.|" + archive + "ann_old.pst|acme|ann@acme.test|Mailbox",
                "Old process archive|" + msol + "|acme|ann@acme.test|Mailbox",
                "Archive record is imported from Storage Spaces|" + archive + "ann@acme.test_20250101120000.pst|acme|ann@acme.test|Mailbox",
                "Unmatched Archive|" + archive + "bob.pst|acme||",
            }, log.Calls.Where(c => c.Name == nameof(ITaskManager.Write)).Select(c => (string)c.Args[0]));
            Assert.Equal(new[] { 10, 12 }, dataCalls.Calls.Where(c => c.Name == nameof(IDataProvider.RemoveExchangeAccountArchive)).Select(c => (int)c.Args[1]));
            Assert.Equal(new[] { archive + "ann_old.pst", msol + ".process", msol },
                spaceCalls.Calls.Where(c => c.Name == nameof(ICynedexStorageSpacesController.DeleteFile)).Select(c => (string)c.Args[1]));
            var added = dataCalls.Calls.Single(c => c.Name == nameof(IDataProvider.AddExchangeAccountArchive));
            Assert.Equal((1, archive + "ann@acme.test_20250101120000.pst", 9L), ((int)added.Args[0], (string)added.Args[2], (long?)added.Args[5]));
        }
    
        [Fact]
        public async Task Mailbox_maintenance_retypes_disables_levels_and_flags_unlicensed_user_mailboxes_from_the_tenant_listing()
        {
            var data = Fake<IDataProvider>((name, args) => name == nameof(IDataProvider.SearchExchangeAccountsByTypes)
                ? Rows(new[] { "AccountID", "ItemID", "AccountType", "UserPrincipalName", "PrimaryEmailAddress", "Disabled", "LevelId" },
                    new object[] { 1, 7, (int)ExchangeAccountType.User, "info@acme.test", "info@acme.test", false, 0 },
                    new object[] { 2, 7, (int)ExchangeAccountType.RoomMailbox, "room@acme.test", "room@acme.test", true, 5 },
                    new object[] { 3, 7, (int)ExchangeAccountType.OnlineMailbox, "bob@acme.test", "bob@acme.test", false, 0 })
                : null, out var dataCalls);
            var packages = Fake<IPackageController>((name, args) => new Organization { Id = 7, Name = "Acme", PackageId = 3 }, out _);
            var online = Fake<IExchangeOnlineController>((name, args) => new[]
            {
                new ExchangeOnlineMailboxTableItem { UserPrincipalName = "INFO@acme.test", TypeDetails = ExchangeOnlineRecipientTypeDetails.SharedMailbox },
                new ExchangeOnlineMailboxTableItem { UserPrincipalName = "room@acme.test", TypeDetails = ExchangeOnlineRecipientTypeDetails.RoomMailbox },
                new ExchangeOnlineMailboxTableItem { PrimaryEmailAddress = "bob@acme.test", TypeDetails = ExchangeOnlineRecipientTypeDetails.UserMailbox },
            }, out _);
            var microsoftOnline = Fake<IMicrosoftOnlineServicesController>((name, args) => new Dictionary<int, O365UserLicense[]>
            {
                [1] = new[] { new O365UserLicense { Name = "Exchange Online (Plan 1)" } }
            }, out _);
            var licences = Fake<IOffice365LicensesController>((name, args) => Task.FromResult(new MailboxLicenseOpportunityInfo()), out var licenceCalls);
            var services = Fake<IServiceProvider>((name, args) => licences, out _);
            var security = new SecurityContext(new HttpContextAccessor(), data, null, null, null, null);
            security.Initialize(userId: 1);
            var controller = new OrganizationController(security, data, Fake<ITaskManager>((n, a) => null, out _), services, null, null,
                new Defer<IPackageController>(() => packages), null, null, new Defer<IExchangeOnlineController>(() => online),
                new Defer<IMicrosoftOnlineServicesController>(() => microsoftOnline), null, null, null, null, null, null, null);

            var result = await controller.MailboxAccountsMaintenanceAsync(new DisableMailboxesOptions
            {
                OrgItemId = 7, ChangeAccountType = true, DisableSharedMailboxes = true, DisableRoomMailboxes = true,
                EnforceServiceLevel = true, ServiceLevelId = 5, ServiceLevelName = "Resource", LicenseVerification = true, IsTestMode = true
            });

            Assert.Equal(new[]
            {
                "info@acme.test SharedMailbox Account type changed from User to SharedMailbox",
                "info@acme.test SharedMailbox Account disabled",
                "info@acme.test SharedMailbox Service level set to Resource",
                "bob@acme.test UserMailbox Licence required",
            }, result.Items.Select(i => i.Mailbox + " " + i.MailboxType + " " + i.Status));
            Assert.Equal("bob@acme.test", licenceCalls.Calls.Single().Args[4]);
            Assert.True((bool)licenceCalls.Calls.Single().Args[6]);
            Assert.DoesNotContain(dataCalls.Calls, c => c.Name.StartsWith("Update"));
        }
}
}
