using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Notifications;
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
    }
}
