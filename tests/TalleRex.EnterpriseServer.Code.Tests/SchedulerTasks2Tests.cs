using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.SchedulerTasks;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using Xunit;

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
            var services = new ServiceCollection();
            services.AddSingleton<ITaskInterruptionSingleton, TaskInterruptionSingleton>();
            services.AddScoped<ITaskManager, TaskManager>();
            var taskManager = services.BuildServiceProvider().CreateScope().ServiceProvider.GetRequiredService<ITaskManager>();
            taskManager.InitAsyncLocalGuid(true);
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

            var services = new ServiceCollection();
            services.AddSingleton<ITaskInterruptionSingleton, TaskInterruptionSingleton>();
            services.AddScoped<ITaskManager, TaskManager>();
            var taskManager = services.BuildServiceProvider().CreateScope().ServiceProvider.GetRequiredService<ITaskManager>();
            taskManager.InitAsyncLocalGuid(true);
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
    }
}
