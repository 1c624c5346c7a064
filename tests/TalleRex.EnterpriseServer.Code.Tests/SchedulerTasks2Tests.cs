using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.SchedulerTasks;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.SmileBack;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.CustomerSnapshotReport;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using Xunit;
using System.IO;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.Reports;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class SchedulerTasks2Tests
    {
        // The schedule's notification groups: none.
        public class NoGroupsScheduler : global::System.Reflection.DispatchProxy
        {
            protected override object Invoke(global::System.Reflection.MethodInfo method, object[] args) =>
                method.Name == nameof(ISchedulerController.GetScheduleNotificationGroups) ? Task.FromResult(Array.Empty<int>()) : null;
        }

        private sealed class RecordingSender : INotificationGroupSender
        {
            public readonly List<string> To = new List<string>();

            public Task<int> SendMessage(string from, string to, string cc, string bcc, string subject, string body, string css,
                MailPriority priority, bool isHtml, Attachment[] attachments, string aipProtect, string htmlFooter = null, string textFooter = null)
            {
                To.Add(to);
                return Task.FromResult(0);
            }
        }

        private static (NotificationGroupProcessor, RecordingSender) Processor()
        {
            var taskManager = WindowsAgentSbrAndCommandsTests.TaskManager();
            var sender = new RecordingSender();
            var scheduler = global::System.Reflection.DispatchProxy.Create<ISchedulerController, NoGroupsScheduler>();
            var processor = new NotificationGroupProcessor(new Defer<IEnumerable<INotificationGroupSender>>(() => new[] { sender }),
                null, new Defer<ISchedulerController>(() => scheduler), taskManager);
            return (processor, sender);
        }

        [Fact]
        public async Task ConsentedAppsReport_group_mail_goes_to_the_manual_addresses_once_each_and_is_skipped_without_recipients()
        {
            var (processor, sender) = Processor();
            // The consented-apps report hands its direct recipients along as extra addresses.
            await processor.SendMessage(5, "from@x.test", null, "", "Report", "body", "", MailPriority.Normal, false,
                Array.Empty<Attachment>(), null, additionalManualEmails: new[] { "a@x.test", "A@x.test", " ", "b@x.test" });
            Assert.Equal(new[] { "a@x.test,b@x.test" }, sender.To);

            (processor, sender) = Processor();
            await processor.SendMessage(5, "from@x.test", null, "", "Report", "body", "", MailPriority.Normal, false,
                Array.Empty<Attachment>(), null);
            Assert.Empty(sender.To);
        }

        // Answers each call of the interface it stands for through Answer (null where that gives nothing) and records it.
        public class Answering : global::System.Reflection.DispatchProxy
        {
            public Func<string, object[], object> Answer = (_, _) => null;
            public readonly List<(string Name, object[] Args)> Calls = new List<(string, object[])>();

            protected override object Invoke(global::System.Reflection.MethodInfo method, object[] args)
            {
                Calls.Add((method.Name, args));
                return Answer(method.Name, args) ?? (method.ReturnType == typeof(int) ? (object)0 : null);
            }
        }

        private static (T, Answering) Fake<T>(Func<string, object[], object> answer)
        {
            T fake = global::System.Reflection.DispatchProxy.Create<T, Answering>();
            ((Answering)(object)fake).Answer = answer;
            return (fake, (Answering)(object)fake);
        }

        [Fact]
        public async Task ExchangeOnlineMailboxRuleApplyToAll_replaces_the_rule_on_each_mailbox_and_ends_its_schedule()
        {
            var (exchangeOnline, online) = Fake<IExchangeOnlineController>((name, args) => name switch
            {
                nameof(IExchangeOnlineController.GetExchangeOnlineMailboxRule) => new ExchangeOnlineMailboxRule { MailboxRuleName = "Out of office" },
                nameof(IExchangeOnlineController.GetExchangeOnlineMailboxes) => new[] { new ExchangeOnlineMailboxTableItem { UserPrincipalName = "ann@x.test" } },
                nameof(IExchangeOnlineController.GetExchangeOnlineMailboxAssociatedRules) => new List<ExchangeOnlineMailboxRuleInstance>
                {
                    new ExchangeOnlineMailboxRuleInstance { MailboxRuleName = "Other", Identity = "id-other" },
                    new ExchangeOnlineMailboxRuleInstance { MailboxRuleName = "OUT OF OFFICE", Identity = "id-old" }
                },
                _ => null
            });
            var (exchangeServer, _) = Fake<IExchangeServerController>((name, _) =>
                name == nameof(IExchangeServerController.GetAllExchangeOrganizations) ? new List<ExchangeOrganizationExt> { new ExchangeOrganizationExt { ItemId = 4 } } : null);
            var (organizations, _) = Fake<IOrganizationController>((name, _) =>
                name == nameof(IOrganizationController.GetAccountByUserPrincipalName) ? new OrganizationUser { AccountId = 9 } : null);
            var (scheduler, schedules) = Fake<ISchedulerController>((_, _) => null);

            var taskManager = WindowsAgentSbrAndCommandsTests.TaskManager();
            using (taskManager.StartTask("SCHEDULER", "RUN_SCHEDULE"))
            {
                taskManager.WriteParameter("RULE_ID", "3");
                taskManager.WriteParameter("IS_EXCHANGE_GLOBAL_RULE", "false");
                await new ExchangeOnlineMailboxRuleApplyToAllTask(new Defer<IExchangeOnlineController>(() => exchangeOnline),
                    new Defer<IExchangeServerController>(() => exchangeServer), new Defer<IOrganizationController>(() => organizations),
                    new Defer<ISchedulerController>(() => scheduler), taskManager).DoWorkAsync();
            }

            // The old association of the same name goes first, then the rule is associated again.
            var calls = online.Calls.FindAll(c => c.Name.EndsWith("ExchangeOnlineMailboxRules"));
            Assert.Equal(2, calls.Count);
            Assert.Equal(nameof(IExchangeOnlineController.DissociateExchangeOnlineMailboxRules), calls[0].Name);
            Assert.Equal(new object[] { 9, new[] { "id-old" } }, calls[0].Args);
            Assert.Equal(nameof(IExchangeOnlineController.AssociateExchangeOnlineMailboxRules), calls[1].Name);
            Assert.Equal(9, calls[1].Args[0]);
            Assert.Equal(3, Assert.Single((List<ExchangeOnlineAssociateMailboxRuleModel>)calls[1].Args[1]).MailboxRuleId);
            Assert.Contains(schedules.Calls, c => c.Name == nameof(ISchedulerController.DeleteSchedule));
        }

        [Fact]
        public async Task CustomerSnapshotReport_dispatcher_mails_each_organization_to_its_own_schedules_recipients()
        {
            string today = DateTimeOffset.UtcNow.Day.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
            var organizationSchedule = new ScheduleInfo
            {
                ScheduleId = 8,
                Parameters = new[]
                {
                    new ScheduleTaskParameterInfo { ParameterId = "ORGANIZATION_ID", ParameterValue = "7" },
                    new ScheduleTaskParameterInfo { ParameterId = "RECIPIENTS", ParameterValue = "own@x.test" },
                    new ScheduleTaskParameterInfo { ParameterId = "DAY_OF_MONTH", ParameterValue = today }
                }
            };
            var (scheduler, _) = Fake<ISchedulerController>((name, _) => name switch
            {
                nameof(ISchedulerController.GetSchedule) => new ScheduleInfo { ScheduleId = 5, ScheduleType = ScheduleType.Daily },
                nameof(ISchedulerController.GetSchedulesByTask) => new List<ScheduleInfo> { organizationSchedule },
                _ => null
            });
            var (organizations, _) = Fake<IOrganizationController>((name, _) =>
                name == nameof(IOrganizationController.GetOrganizationById) ? new Organization { Id = 7, PackageId = 3 } : null);
            var (packages, _) = Fake<IPackageController>((name, _) =>
                name == nameof(IPackageController.GetPackageOwner) ? new UserInfo { UserId = 2 } : null);
            var (users, _) = Fake<IUserController>((name, _) => name switch
            {
                nameof(IUserController.GetUserSettings) => new UserSettings(),
                nameof(IUserController.GetMailTemplate) => new MailTemplateItem { HtmlBody = "report" },
                _ => null
            });
            var (online, _) = Fake<IMicrosoftOnlineServicesController>((name, _) =>
                name == nameof(IMicrosoftOnlineServicesController.GetMicrosoftDefenderIncidentsCount) ? new IncidentsCountModel() : null);
            var (mail, sent) = Fake<IMailHelper>((_, _) => null);

            var taskManager = WindowsAgentSbrAndCommandsTests.TaskManager();
            using (taskManager.StartTask("SCHEDULER", "RUN_SCHEDULE"))
            {
                taskManager.TopTask.ScheduleId = 5;
                taskManager.TopTask.PackageId = 3;
                // The dispatcher's own schedule names no organization.
                taskManager.WriteParameter("RECIPIENTS", "dispatcher@x.test");
                await new CustomerSnapshotReportTask(taskManager, new Defer<IMicrosoftOnlineServicesController>(() => online),
                    new Defer<ISmileBackController>(() => null), new Defer<IConnectWiseController>(() => null),
                    new Defer<IOrganizationController>(() => organizations), new Defer<IUserController>(() => users),
                    new Defer<IPackageController>(() => packages), new Defer<IMailHelper>(() => mail),
                    new Defer<ISchedulerController>(() => scheduler), new Defer<IAzureIndexConnector>(() => null),
                    new Defer<IWindowsAgentController>(() => null), new Defer<INotificationGroupProcessor>(() => null)).DoWorkAsync();
            }

            var recipients = sent.Calls.FindAll(c => c.Name == nameof(IMailHelper.SendMessage)).ConvertAll(c => (string)c.Args[1]);
            Assert.Equal(new[] { "own@x.test" }, recipients);
        }

        [Fact]
        public async Task A_report_whose_mail_template_is_disabled_is_mailed_to_nobody()
        {
            var (users, _) = Fake<IUserController>((name, _) => name switch
            {
                nameof(IUserController.GetMailTemplate) => new MailTemplateItem { Enable = false, From = "from@x.test", HtmlBody = "report", TextBody = "report" },
                nameof(IUserController.GetUserGlobalMailFooterSettings) => ((string)null, (string)null),
                _ => null
            });
            var (mail, sent) = Fake<IMailHelper>((_, _) => null);
            var (groups, grouped) = Fake<INotificationGroupProcessor>((_, _) => null);
            var (packages, _) = Fake<IPackageController>((_, _) => null);
            var (organizations, _) = Fake<IOrganizationController>((_, _) => null);

            var taskManager = WindowsAgentSbrAndCommandsTests.TaskManager();
            using (taskManager.StartTask("SCHEDULER", "RUN_SCHEDULE"))
            {
                await new ReportEmailHelper(packages, mail, organizations, users, taskManager, groups)
                    .SendMessageWithAttachedReportAsync(new UserInfo { UserId = 2 }, "a@x.test", new byte[] { 1 }, "Org", "UsersReportLetter", "Users", 5);
            }

            Assert.DoesNotContain(sent.Calls, c => c.Name == nameof(IMailHelper.SendMessage));
            Assert.DoesNotContain(grouped.Calls, c => c.Name == nameof(INotificationGroupProcessor.SendMessage));
        }

        [Fact]
        public async Task UnprotectedDomainsReport_without_an_organization_reports_on_the_package_and_not_on_another_organization()
        {
            var (reportLogic, logic) = Fake<Code.DomainsReport.IUnprotectedDomainsReportLogic>((name, _) =>
                name == nameof(Code.DomainsReport.IUnprotectedDomainsReportLogic.GenerateReportExcel) ? new byte[] { 1 } : null);
            var (packages, _) = Fake<Code.Packages.IPackageController>((name, _) =>
                name == nameof(Code.Packages.IPackageController.GetPackageOwner) ? new TalleRex.EnterpriseServer.Base.Users.UserInfo { UserId = 2, Username = "owner" } : null);

            var taskManager = WindowsAgentSbrAndCommandsTests.TaskManager();
            using (taskManager.StartTask("SCHEDULER", "RUN_SCHEDULE"))
            {
                taskManager.WriteParameter("EMAIL_ADDRESS_TO_NOTIFY", "ops@x.test");
                // The organization field left empty.
                taskManager.WriteParameter("ORGANIZATION_ID", "");
                await new UnprotectedDomainsReportTask(taskManager,
                    new Defer<Code.MicrosoftOnlineServices.IAzureSubscriptionsController>(() => Fake<Code.MicrosoftOnlineServices.IAzureSubscriptionsController>((_, _) => null).Item1),
                    new Defer<Code.Users.IUserController>(() => Fake<Code.Users.IUserController>((_, _) => null).Item1),
                    new Defer<Code.Common.IMailHelper>(() => Fake<Code.Common.IMailHelper>((_, _) => null).Item1),
                    new Defer<Code.Packages.IPackageController>(() => packages),
                    new Defer<IOrganizationController>(() => Fake<IOrganizationController>((_, _) => null).Item1),
                    new Defer<ITaskController>(() => Fake<ITaskController>((_, _) => null).Item1),
                    new Defer<Code.DomainsReport.IUnprotectedDomainsReportLogic>(() => reportLogic),
                    new Defer<Code.Reports.IReportBlobService>(() => Fake<Code.Reports.IReportBlobService>((_, _) => null).Item1)).DoWorkAsync();
            }

            // Organization id 0 reports on every package under the task's package.
            var generated = Assert.Single(logic.Calls, c => c.Name == nameof(Code.DomainsReport.IUnprotectedDomainsReportLogic.GenerateReportExcel));
            Assert.Equal(0, generated.Args[6]);
        }

        private static ConsumedReport Report(int organizationItemId, string customerEmail) => new ConsumedReport
        {
            OrganizationItemId = organizationItemId,
            NeedSendReportToCustomer = true,
            CustomerEmail = customerEmail,
            ReportItems = new List<ConsumedReportItem>
            {
                new ConsumedReportItem { Consumed = 10, RatesWithMaxValue = new List<RateWithMaxValue> { new RateWithMaxValue(0, null, 1) } }
            }
        };

        [Fact]
        public async Task AzureConsumedReport_customer_mail_carries_only_its_own_organizations_reports()
        {
            // Organization 1 has a report for the last period only; organization 2 for both.
            var (subscriptions, _) = Fake<IAzureSubscriptionsController>((name, args) => name switch
            {
                nameof(IAzureSubscriptionsController.GetAzureConsumedReports) => (int)args[1] == DateTime.Now.Month
                    ? new List<ConsumedReport> { Report(2, "two@x.test") }
                    : new List<ConsumedReport> { Report(1, "one@x.test"), Report(2, "two@x.test") },
                nameof(IAzureSubscriptionsController.GetOrganizationsAzureConsumedReportExcelData) => new MemoryStream(new byte[] { 1 }),
                _ => null
            });
            var (packages, _) = Fake<IPackageController>((name, _) =>
                name == nameof(IPackageController.GetPackageOwner) ? new UserInfo { UserId = 7, Username = "reseller" } : null);
            var (users, _) = Fake<IUserController>((name, _) => name switch
            {
                nameof(IUserController.GetUserSettings) => new UserSettings { [UserSettings.AZURE_BILLING_POLICY] = "1" },
                nameof(IUserController.GetMailTemplate) => new MailTemplateItem(),
                _ => null
            });
            var (charts, _) = Fake<IAzureChartsController>((name, _) => name == nameof(IAzureChartsController.GetAzureBurnRateData) ? new BurnRateData() : null);
            var (mail, mails) = Fake<IMailHelper>((_, _) => null);
            var (organizations, _) = Fake<IOrganizationController>((_, _) => null);
            var (blobs, _) = Fake<IReportBlobService>((_, _) => null);

            var taskManager = WindowsAgentSbrAndCommandsTests.TaskManager();
            using (taskManager.StartTask("SCHEDULER", "RUN_SCHEDULE"))
            {
                taskManager.WriteParameter("EMAIL", "admin@x.test");
                taskManager.WriteParameter("CUSTOMER_ITEM_ID", "0");
                taskManager.WriteParameter("INCLUDE_CURRENT_PERIOD", "true");
                taskManager.WriteParameter("INCLUDE_LAST_PERIOD", "true");
                await new AzureConsumedReportTask(new Defer<IPackageController>(() => packages), new Defer<IUserController>(() => users),
                    new Defer<IAzureSubscriptionsController>(() => subscriptions), new Defer<IAzureChartsController>(() => charts), taskManager,
                    new Defer<IMailHelper>(() => mail), new Defer<IOrganizationController>(() => organizations),
                    new Defer<IReportBlobService>(() => blobs)).DoWorkAsync();
            }

            var sent = mails.Calls.FindAll(c => c.Name == nameof(IMailHelper.SendMessage))
                .ConvertAll(c => ((string)c.Args[1], ((Attachment[])c.Args[8]).Length));
            Assert.Equal(new[] { ("admin@x.test", 2), ("two@x.test", 2), ("one@x.test", 1) }, sent);
        }
    }
}
