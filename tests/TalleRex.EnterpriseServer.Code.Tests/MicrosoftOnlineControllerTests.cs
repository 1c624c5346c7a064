using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Reflection;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using NodaTime;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune.Executors;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving.FastTransfer;
using TalleRex.Providers.Base.Intune.Base;
using TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class MicrosoftOnlineControllerTests
    {
        [Fact]
        public void DefenderCatalogWritesOnlyNewIdsAndCopiesNewerBySecond()
        {
            var stored = new DateTime(2026, 3, 1, 10, 0, 0);
            var catalog = new AzureDefenderCatalog(
                new[] { new KeyValuePair<string, DateTime?>("CVE-1", stored) }, new[] { "rec-1" });

            var pending = catalog.PendingVulnerabilities(new[]
            {
                new WindowsDefenderVulnerability { Id = "cve-1", UpdatedOn = stored.AddMilliseconds(900) }, // same second: skipped
                new WindowsDefenderVulnerability { Id = "CVE-2" },
                new WindowsDefenderVulnerability { Id = "cve-2" },                                       // duplicate id
                new WindowsDefenderVulnerability { Id = null },
            });
            Assert.Equal(new[] { "CVE-2" }, pending.Select(v => v.Id));

            var newer = catalog.PendingVulnerabilities(new[] { new WindowsDefenderVulnerability { Id = "CVE-1", UpdatedOn = stored.AddSeconds(1) } });
            Assert.Single(newer);
            Assert.Empty(catalog.PendingRecommendations(new[] { new WindowsDefenderRecommendation { Id = "REC-1" } }));
        }

        [Fact]
        public void IntuneAppExecutorFollowsTheStoredAppType()
        {
            var factory = new IntuneAppExecutorFactory();
            var win32 = factory.Create(new IntuneAppsEntity { Name = "Agent", Type = (int)IntuneAppType.Win32Based, Publisher = "TalleRex" });

            Assert.IsType<IntuneWinAppExecutor>(win32);
            Assert.Equal("Agent", win32.AppInfo.Name);
            Assert.IsType<Win365AppExecutor>(factory.Create(new IntuneAppsEntity { Type = (int)IntuneAppType.Win365Based }));
            Assert.Null(factory.Create(new IntuneAppsEntity { Type = (int)IntuneAppType.OSDBased }));
        }

        [Fact]
        public void ApplicationConsentAndProductQueriesTranslateToTheirTables()
        {
            using var ctx = new EnterpriseServerContext(databaseServerFetcher: () => "Server=localhost;Database=EnterpriseServer;User ID=es;Password=es;TrustServerCertificate=true");

            // The pending-consent sweep: the organization's tenant links joined with the catalog.
            var links = ctx.AzureApplicationTenantLink.Where(l => l.ItemId == 5)
                .Join(ctx.AzureApplicationCatalog, l => l.ApplicationId, c => c.Id, (l, c) => new { c.AppId, l.Status, l.RequiresAdminConsent })
                .ToQueryString();
            Assert.Contains("FROM [AzureApplicationTenantLink]", links);
            Assert.Contains("[AzureApplicationCatalog]", links);

            var requests = ctx.AzureAppConsentApprovalRequest.Where(r => r.ItemId == 5 && r.CwTicketId != null).Select(r => r.AppId).ToQueryString();
            Assert.Contains("FROM [AzureAppConsentApprovalRequest]", requests);

            var members = ctx.AzureApplicationGroupMember.Where(m => m.Application.AppId == "app").Select(m => m.Group.Name).ToQueryString();
            Assert.Contains("[AzureApplicationGroup]", members);

            // MicrosoftProductsController: a product's service plans through the join rows.
            var plans = ctx.MicrosoftProducts.Include(p => p.MicrosoftProductServicePlans).ThenInclude(p => p.MicrosoftServicePlan)
                .Where(p => p.Id == "SPE_E3").ToQueryString();
            Assert.Contains("[MicrosoftProductsServicePlans]", plans);
            Assert.Contains("[MicrosoftServicePlan]", plans);
        }

        [Fact]
        public void FtsReaderReadsAStringInACodePageThatSetsTheTypesPrefixBit()
        {
            // PR_SUBJECT in code page 28591 (0x6FAF): type 0x8000 | 0x6FAF, then PR_IMPORTANCE as Int32 1.
            var data = new List<byte>();
            data.AddRange(BitConverter.GetBytes(0x0037EFAFu));
            data.AddRange(BitConverter.GetBytes(4));
            data.AddRange(new byte[] { 0x43, 0x61, 0x66, 0xE9 });
            data.AddRange(BitConverter.GetBytes(0x00170003u));
            data.AddRange(BitConverter.GetBytes(1));

            var properties = new FtsReader(data.ToArray()).ReadAll().Select(e => e.Property).ToArray();

            Assert.Equal("Caf\u00E9", properties[0].Value);
            Assert.Null(properties[0].Prefix);
            Assert.Equal(1, properties[1].Value);
        }

        [Fact]
        public void MfaReportMarksGlobalAdminsOnTheOrangeFill()
        {
            var org = new TalleRex.Providers.Base.HostedSolution.Organization { Name = "Contoso" };
            var data = new Dictionary<TalleRex.Providers.Base.HostedSolution.Organization, List<TalleRex.EnterpriseServer.Code.EmsComplianceReport.EMSReportUserMFAData>>
            {
                [org] = new()
                {
                    new() { UserPrincipalName = "ann@contoso.com", AzureRoles = new List<string> { "Global Admin" } },
                    new() { UserPrincipalName = "bob@contoso.com", AzureRoles = new List<string> { "Helpdesk Admin" } },
                }
            };

            var bytes = new TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Managers.UsersStrongAuthenticationReportManager().GetReportExcelData(data, false);

            using var doc = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(new global::System.IO.MemoryStream(bytes), false);
            var wb = doc.WorkbookPart;
            var shared = wb.SharedStringTablePart?.SharedStringTable.Elements<DocumentFormat.OpenXml.Spreadsheet.SharedStringItem>().Select(i => i.InnerText).ToArray();
            var formats = wb.WorkbookStylesPart.Stylesheet.CellFormats.Elements<DocumentFormat.OpenXml.Spreadsheet.CellFormat>().ToArray();
            string Text(DocumentFormat.OpenXml.Spreadsheet.Cell c) =>
                c.DataType?.Value == DocumentFormat.OpenXml.Spreadsheet.CellValues.SharedString ? shared[int.Parse(c.CellValue.Text)] : c.InnerText;
            uint Fill(string text) => formats[(int)wb.WorksheetParts.SelectMany(w => w.Worksheet.Descendants<DocumentFormat.OpenXml.Spreadsheet.Cell>())
                .First(c => Text(c) == text).StyleIndex.Value].FillId.Value;

            Assert.Equal(3u, Fill("Global Admin"));
            Assert.Equal(0u, Fill("Helpdesk Admin"));
        }

        private static T Stand<T>(Func<string, object[], object> answer)
        {
            T proxy = DispatchProxy.Create<T, ProvisioningTests.Responder>();
            ((ProvisioningTests.Responder)(object)proxy).Answer = answer;
            return proxy;
        }

        private static MicrosoftOnlineServicesController Controller(IOrganizationController organizations, SecurityContext security = null,
            IUserController users = null, ISchedulerController scheduler = null, IServerController servers = null, IPackageController packages = null,
            IMicrosoftOnlineServiceUtils utils = null, ITaskManager tasks = null, IDbContextFactory db = null, IClock clock = null) =>
            new MicrosoftOnlineServicesController(security, new Defer<IServerController>(() => servers), null,
                new Defer<IPackageController>(() => packages), new Defer<IUserController>(() => users), new Defer<ISchedulerController>(() => scheduler),
                new Defer<IMicrosoftOnlineServiceUtils>(() => utils), new Defer<IOrganizationController>(() => organizations), null, null, null, null,
                tasks, null, null, null, null, null, null, null, db, null, clock, null, null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null);

        [Fact]
        public void AnImportWhoseTaskCannotBeCreatedLeavesNoPendingFlagBehind()
        {
            bool pending = false;
            var organizations = Stand<IOrganizationController>((name, args) =>
            {
                if (name == nameof(IOrganizationController.UpdateOrganizationO365Settings))
                    pending = ((OrganizationO365Settings)args[1]).AADUsersImportPending;
                return name switch
                {
                    nameof(IOrganizationController.GetOrganizationO365Settings) => new OrganizationO365Settings { AADUsersImportPending = pending },
                    nameof(IOrganizationController.GetOrganization) => new Organization { PackageId = 7, Name = "Contoso" },
                    _ => null,
                };
            });
            var security = new SecurityContext(new HttpContextAccessor(), null, null, null, null, null);
            security.Initialize(userId: SecurityContext.AdminId);
            var users = Stand<IUserController>((name, args) => new UserInfoInternal { Email = "admin@contoso.test" });
            var scheduler = Stand<ISchedulerController>((name, args) => throw new InvalidOperationException("schedule not stored"));
            var controller = Controller(organizations, security, users, scheduler);

            Assert.Throws<InvalidOperationException>(() => controller.RunImportAADUsersTask(5, new List<ExchangeAccount>(), 1, 1, new UserInfo(), false));
            Assert.False(pending);
            // The next request tries to schedule again instead of being refused with -2201.
            Assert.Throws<InvalidOperationException>(() => controller.RunImportAADUsersTask(5, new List<ExchangeAccount>(), 1, 1, new UserInfo(), false));
        }

        private sealed class Clock : IClock
        {
            public Instant Now;
            public Instant GetCurrentInstant() => Now;
        }

        // The sync state as EnterpriseServerContext would read and write it, without a database: no stored row, and the
        // TimeOfLastSync of each save is kept.
        private sealed class SyncResultStore : IDbContextFactory, IDbConnectionInterceptor, IDbCommandInterceptor, ISaveChangesInterceptor
        {
            public readonly List<DateTime> Saved = new List<DateTime>();

            public EnterpriseServerContext Create() => new EnterpriseServerContext(new DbContextOptionsBuilder<EnterpriseServerContext>()
                .UseSqlServer("Server=127.0.0.1,1;Database=none").AddInterceptors(this).Options);

            public InterceptionResult ConnectionOpening(DbConnection connection, ConnectionEventData eventData, InterceptionResult result) =>
                InterceptionResult.Suppress();

            public InterceptionResult<DbDataReader> ReaderExecuting(DbCommand command, CommandEventData eventData, InterceptionResult<DbDataReader> result) =>
                InterceptionResult<DbDataReader>.SuppressWithResult(new DataTable().CreateDataReader());

            public InterceptionResult<int> SavingChanges(DbContextEventData eventData, InterceptionResult<int> result)
            {
                Saved.AddRange(eventData.Context.ChangeTracker.Entries<AzureUsersSyncResultEntity>().Select(e => e.Entity.TimeOfLastSync));
                return InterceptionResult<int>.SuppressWithResult(1);
            }
        }

        [Fact]
        public void TheUsersSyncSavesTheTimeFromBeforeItReadTheUsers()
        {
            var clock = new Clock { Now = Instant.FromUtc(2026, 3, 1, 10, 0) };
            var started = clock.Now.ToDateTimeOffset().LocalDateTime;
            using var agent = new HttpStandIn(r => (200, "{\"Users\":[],\"DeltaLink\":\"next\"}"));
            var organizations = Stand<IOrganizationController>((name, args) =>
            {
                if (name == nameof(IOrganizationController.GetOrganizationUsersWhenChanged))
                {
                    // A user changed while the AD users are read is not among them, so the saved time must not pass it.
                    clock.Now += Duration.FromMinutes(1);
                    return new TalleRex.Providers.HostedSolution.OrganizationUserWhenChanged[0];
                }
                return name switch
                {
                    nameof(IOrganizationController.GetOrganization) => new Organization { PackageId = 7, Name = "Contoso" },
                    nameof(IOrganizationController.GetOrganizationO365Settings) => new OrganizationO365Settings { TenantId = Guid.NewGuid(), AppPermissionsReadOnly = true },
                    _ => null,
                };
            });
            var servers = Stand<IServerController>((name, args) => name switch
            {
                nameof(IServerController.GetServiceInfo) => new ServiceInfo { ServiceId = 9, ServerId = 3, ProviderId = 5 },
                nameof(IServerController.GetServerByIdInternal) => new ServerInfo { ServerId = 3, ServerUrl = agent.BaseUrl },
                nameof(IServerController.GetServiceSettings) => new StringDictionary(),
                nameof(IServerController.GetProvider) => new ProviderInfo(),
                _ => null,
            });
            var packages = Stand<IPackageController>((name, args) => 9);
            var utils = Stand<IMicrosoftOnlineServiceUtils>((name, args) => null);
            var tasks = Stand<ITaskManager>((name, args) => args.Length > 2 && args[2] is Func<ResultObject, ResultObject> action ? action(new ResultObject { IsSuccess = true }) : null);
            var store = new SyncResultStore();

            var result = Controller(organizations, servers: servers, packages: packages, utils: utils, tasks: tasks, db: store, clock: clock)
                .SynchronizeAzureUsersAttributes(5);

            Assert.True(result.IsSuccess, string.Join("; ", result.ErrorCodes));
            Assert.NotEmpty(store.Saved);
            Assert.All(store.Saved, saved => Assert.Equal(started, saved));
        }
    }
}
