using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.RemoteDesktopServices;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.EmailSecurity;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.RemoteDesktopServices;
using TalleRex.Providers.Base.ResultObjects;
using Microsoft.AspNetCore.Http;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // The create-user task carries out what the portal's create-user form chose, through the members that do each part:
    // the directory's through the agent, the others through the controllers that own them.
    public class CreateUserTaskTests
    {
        private static T Fake<T>(List<string> calls, Func<string, object[], object> answer)
        {
            T proxy = global::System.Reflection.DispatchProxy.Create<T, ProvisioningTests.Responder>();
            ((ProvisioningTests.Responder)(object)proxy).Calls = calls;
            ((ProvisioningTests.Responder)(object)proxy).Answer = answer;
            return proxy;
        }

        // The account's stored type: CreateUser stores a User, the updates write it again.
        private ExchangeAccountType _stored = ExchangeAccountType.User;

        private IDataReader Account()
        {
            var table = new DataTable();
            foreach (var (name, type) in new[] { ("AccountId", typeof(int)), ("ItemId", typeof(int)), ("AccountType", typeof(int)), ("AccountName", typeof(string)),
                         ("DisplayName", typeof(string)), ("UserPrincipalName", typeof(string)), ("DeviceProfileOverride", typeof(int)) })
                table.Columns.Add(name, type);
            table.Rows.Add(12, 7, (int)_stored, "ann", "Ann Lee", "ann@acme.test", 3);
            return table.CreateDataReader();
        }

        private ExchangeAccount _updated;

        private (OrganizationController, List<string>, HttpStandIn) Controller(bool licenceAssigned)
        {
            var agent = new HttpStandIn(r => (200, ""));
            var calls = new List<string>();
            var data = Fake<IDataProvider>(calls, (name, args) => name switch
            {
                nameof(IDataProvider.GetUserPackageAccess) => true,
                nameof(IDataProvider.GetExchangeAccount) or nameof(IDataProvider.GetExchangeAccountById) => Account(),
                nameof(IDataProvider.GetPackage) => Row(("PackageID", 3), ("StatusID", 1)),
                nameof(IDataProvider.GetExchangeMailboxPlans) => Row(("MailboxPlanId", 1), ("IsDefault", true)),
                nameof(IDataProvider.UpdateExchangeAccount) => _stored = (ExchangeAccountType)args[2],
                _ => null
            });
            var security = new SecurityContext(new HttpContextAccessor(), data, null, null, null, null);
            security.Initialize(userId: SecurityContext.AdminId);
            var packages = Fake<IPackageController>(null, (name, args) =>
                name == nameof(IPackageController.GetPackageItem) ? new Organization { Id = 7, PackageId = 3, ServiceId = 5, OrganizationId = "acme" } : null);
            var servers = Fake<IServerController>(null, (name, args) => name switch
            {
                nameof(IServerController.GetServiceInfo) => new ServiceInfo { ServiceId = 5, ServerId = 2 },
                nameof(IServerController.GetServerByIdInternal) => new ServerInfo { ServerId = 2, ServerUrl = agent.Url },
                nameof(IServerController.GetServiceSettings) => new global::System.Collections.Specialized.StringDictionary(),
                nameof(IServerController.GetProvider) => new ProviderInfo { ProviderName = "Organizations" },
                _ => null
            });
            var tasks = Fake<ITaskManager>(calls, (name, args) => name == nameof(ITaskManager.WriteError) ? args[0] as Exception : null);
            OrganizationController controller = null;
            // The mailbox is made by the Exchange controller itself, through the agent.
            var mailboxes = new ExchangeServerController(security, data, tasks, null, new ApiEnviromentHelper(agent.Url), new Defer<IPackageController>(() => packages),
                new Defer<IServerController>(() => servers), new Defer<IOrganizationController>(() => controller), null, null, null, null, null, null, null, null);
            var exchange = Fake<IExchangeServerController>(calls, (name, args) => name switch
            {
                nameof(IExchangeServerController.CreateMailboxTask) => mailboxes.CreateMailboxTask((CreateUserTaskExecuteDataModel)args[0]),
                nameof(IExchangeServerController.GetAccount) => new ExchangeAccount { AccountId = 12, ItemId = 7, AccountName = "ann", DisplayName = "Ann Lee", AccountType = _stored },
                nameof(IExchangeServerController.SetExchangeAccountSignaturesAsync) => global::System.Threading.Tasks.Task.CompletedTask,
                nameof(IExchangeServerController.UpdateAccount) => _stored = (_updated = (ExchangeAccount)args[0]).AccountType,
                _ => null
            });
            var online = Fake<IMicrosoftOnlineServicesController>(calls, (name, args) => new ResultObject { IsSuccess = true });
            var licenses = Fake<IOffice365LicensesController>(calls, (name, args) =>
                new ResultObject { IsSuccess = licenceAssigned, ErrorCodes = { "QUOTA_EXCEEDED:" + ((O365UserLicense)args[0]).OfferId } });
            var folders = Fake<ICynedexCloudFoldersController>(calls, (name, args) => new ResultObject { IsSuccess = true });
            var rds = Fake<IRemoteDesktopServicesController>(calls, (name, args) => new ResultObject { IsSuccess = true });
            var remoteAd = Fake<IRemoteAdController>(calls, (name, args) => null);
            var byType = new Dictionary<Type, object> { [typeof(ApiEnviromentHelper)] = new ApiEnviromentHelper(agent.Url),
                [typeof(IOffice365LicensesController)] = licenses, [typeof(IRemoteAdController)] = remoteAd };
            var services = Fake<IServiceProvider>(null, (name, args) => byType.GetValueOrDefault((Type)args[0]));
            controller = new OrganizationController(security, data, tasks, services, null, null, new Defer<IPackageController>(() => packages),
                new Defer<IServerController>(() => servers), new Defer<IExchangeServerController>(() => exchange), null,
                new Defer<IMicrosoftOnlineServicesController>(() => online), null, null, null, null, new Defer<ICynedexCloudFoldersController>(() => folders),
                new Defer<IRemoteDesktopServicesController>(() => rds), null);
            return (controller, calls, agent);
        }

        private static IDataReader Row(params (string Name, object Value)[] columns)
        {
            var table = new DataTable();
            foreach (var (name, value) in columns)
                table.Columns.Add(name, value.GetType());
            table.Rows.Add(columns.Select(c => c.Value).ToArray());
            return table.CreateDataReader();
        }

        // As OrganizationCreateUser's btnCreate fills it (a Microsoft 365 user with a mailbox, a security group and an
        // Exchange Online distribution list, a licence, a personal folder of 2.5 GB on H:, one RDS collection).
        private static CreateUserTaskExecuteDataModel Form()
        {
            var groups = new List<CreateUserTaskGroupsDataModel>
            {
                new() { AccountType = ExchangeAccountType.SecurityGroup, GroupName = "sales" },
                new() { AccountType = ExchangeAccountType.DistributionListOnline, GroupName = "news" }
            };
            return new CreateUserTaskExecuteDataModel
            {
                PackageId = 3, ItemId = 7, AccountId = 12, DisplayName = "Ann Lee", AccountName = "ann", DomainName = "acme.test", PasswordString = "Secret#1",
                IsMailboxUser = true, FirstName = "Ann", LastName = "Lee", MobilePhone = "+15550100", Manager = "bob", Company = "Acme",
                IsUserMustChangePassword = true, IsPasswordNeverExpire = true, ServiceLevel = 5, Vip = true, Location = 4, EmailSignatureId = 8,
                Groups = groups, OnlineGroups = groups, IsO365User = true, OfferIds = new[] { "CFQ7TTC0LF8Q" },
                IsNeedSetPersonalFolder = true, PersonalFolderName = "Ann Lee", DriverLetter = "H:", PersonalFolderSize = 2.5m, CreateQuotaSoft = true,
                RdsCollections = new List<RdsCollection> { new() { Id = 21, Name = "Office" } },
                EnableEmailSecurity = true, EnableDailyJournalEmail = true, EmailProtectionReportFrequency = EmailSecurityRecipientProtectionReportFrequencyEnum.Weekly,
                CreateInRemoteAdDeviceId = 9, NewRemoteAdMappedUsers = new List<RemoteAdUser>(),
                IsSendPasswordRequestEmail = true, SendPasswordRequestEmail = "ann.private@mail.test"
            };
        }

        [Fact]
        public void The_task_carries_out_each_part_of_the_form_through_the_member_that_does_it()
        {
            var (controller, calls, agent) = Controller(true);
            using (agent)
                controller.CreateUserTaskExecute(Form()).GetAwaiter().GetResult();

            var done = calls.Where(c => !c.StartsWith("Get") && !c.StartsWith("Write") && !c.StartsWith("StartTask") && !c.StartsWith("UpdateAccount")
                && !c.StartsWith("UpdateExchangeAccount(") && !c.StartsWith("UpdateExchangeAccountExclude") && !c.StartsWith("UpdateExchangeAccountIgnore")).ToList();
            Assert.Equal(new[] { "CreateMailboxTask", "UpdateExchangeAccountServiceLevelSettings", "SetExchangeAccountLocationId",
                "AddO365LicenseToUser", "AddUserToGroup", "AddUserToGroup", "CreatePersonalFolder", "AddNewRdsCollectionUsers", "SetExchangeAccountSignaturesAsync",
                "SetEmailSecurity", "EnableDailyJournalEmail", "CreateUserInRemoteAd" }, done.Select(c => c.Substring(0, c.IndexOf('('))));
            Assert.Equal(new[] { "UpdateExchangeAccountServiceLevelSettings(12,5,True)", "SetExchangeAccountLocationId(12,4)" }, done.Skip(1).Take(2));
            Assert.Equal(new[] { "AddUserToGroup(7,sales,12)", "AddUserToGroup(7,news,12)", "CreatePersonalFolder(7,12,Ann Lee,2560,Soft,H:)" }, done.Skip(4).Take(3));
            Assert.StartsWith("AddNewRdsCollectionUsers(3,21,", done[7]);
            Assert.Equal(new[] { "SetExchangeAccountSignaturesAsync(12,8,,7)", "SetEmailSecurity(7,12,True,False)", "EnableDailyJournalEmail(7,12,Weekly)", "CreateUserInRemoteAd(7,12,9,Secret#1)" },
                done.Skip(8));
            Assert.Contains(calls, c => c.StartsWith("StartTask(ORGANIZATION,SEND_USER_PASSWORD_REQUEST_EMAIL,"));

            // The details as the user pages send them: what the form does not edit (the device profile) is kept as stored.
            Assert.Equal(3, _updated.DeviceProfileOverride);
            // The form names no type: the mailbox is made, and the account kept, as a Mailbox.
            Assert.Equal(ExchangeAccountType.Mailbox, _stored);
            // The agent's part: the mailbox, the details, never-expires, the security group (Exchange Online's list is not in the directory).
            var requests = agent.Requests;
            Assert.Contains("\"accountType\":1,", requests[0].Body);
            Assert.Equal(new[] { "/ExchangeServer/CreateMailEnableUser", "/Organizations/SetUserGeneralSettings", "/Organizations/SetUserPasswordNeverExpires", "/Organizations/AddObjectToSecurityGroup/acme/ann/sales/" },
                requests.Select(r => r.Path));
            foreach (var field in new[] { "\"firstName\":\"Ann\"", "\"managerAccountName\":\"bob\"", "\"company\":\"Acme\"", "\"mobilePhone\":\"+15550100\"", "\"userMustChangePassword\":true" })
                Assert.Contains(field, requests[1].Body);
        }

        [Fact]
        public void A_licence_that_is_not_assigned_ends_the_task_before_the_later_parts()
        {
            var (controller, calls, agent) = Controller(false);
            using (agent)
            {
                var error = Assert.Throws<InvalidOperationException>(() => controller.CreateUserTaskExecute(Form()).GetAwaiter().GetResult());
                Assert.Contains("QUOTA_EXCEEDED:CFQ7TTC0LF8Q", error.Message);
            }
            Assert.DoesNotContain(calls, c => c.StartsWith("CreatePersonalFolder") || c.StartsWith("CreateUserInRemoteAd"));
        }
    }
}
