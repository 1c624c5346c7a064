using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using TalleRex.Base.Configuration;
using TalleRex.Base.Defer;
using TalleRex.Base.Upgrade;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Cryptography;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Scheduling;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    [Collection("Update feed setting")]
    public class SystemAndAuditLogTests
    {
        [Fact]
        public void The_build_date_of_a_version_is_the_Created_date_of_its_feed_entry()
        {
            static string Entry(string version, string created) =>
                "<entry><m:properties><d:Id>tallerex20</d:Id><d:Version>" + version + "</d:Version>" +
                "<d:Created m:type=\"Edm.DateTime\">" + created + "</d:Created></m:properties></entry>";
            string atom = "<feed xmlns=\"http://www.w3.org/2005/Atom\" xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\" " +
                          "xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">" +
                          Entry("2.9.7", "2026-03-01T10:00:00") + Entry("2.10.1", "2026-05-20T08:30:00") + "</feed>";
            using var feed = new HttpStandIn(_ => (200, "application/atom+xml", atom));
            Settings.Initialize(new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string> { ["TalleRex:EnterpriseServer:UpdateFeedUrl"] = feed.BaseUrl + "/api/v2" })
                .Build());

            DateTime? date = UpgradeHelper.GetBuildDate("2.10.1.0", null).GetAwaiter().GetResult();
            DateTime? unknown = UpgradeHelper.GetBuildDate("3.0.0", null).GetAwaiter().GetResult();

            Assert.Equal(new DateTime(2026, 5, 20, 8, 30, 0), date);
            Assert.Null(unknown);
        }

        // The model is built and the SQL generated without a connection (as EnterpriseServerContextTests do).
        [Fact]
        public void Audit_log_access_filter_object_history_and_schedule_report_queries_translate_to_the_databases_objects()
        {
            using var ctx = new EnterpriseServerContext(databaseServerFetcher: () => "Server=localhost;Database=EnterpriseServer;User ID=es;Password=es;TrustServerCertificate=true");

            // A non-administrator sees the records of the users at and below the filter's user (dbo.UsersTree).
            string visible = ctx.AuditLogDecrypted
                .Where(l => ctx.UsersTree(7, true).Select(o => o.UserID).Contains(l.UserId))
                .Select(l => l.Id).ToQueryString();
            Assert.Contains("[dbo].[UsersTree](", visible);

            // The object history's organization and actor.
            string organization = ctx.ServiceItems.Include(x => x.ItemType)
                .Where(x => x.ItemType.DisplayName == "Organization" && x.ItemID == 3).ToQueryString();
            Assert.Contains("[ServiceItemTypes]", organization);
            string actors = ctx.ObjectAuditLog.Include(r => r.Actor).Where(r => r.ObjectId == "5").ToQueryString();
            Assert.Contains("[Users]", actors);
            Assert.Contains("[ActorId]", actors);

            // The scheduled-tasks report's notification groups of a schedule.
            string groups = ctx.Schedule.Where(s => s.ScheduleID == 4).SelectMany(s => s.NotificationGroup).Select(n => n.Name).ToQueryString();
            Assert.Contains("[NotificationGroupSchedules]", groups);

            // The secrets converter's schedule parameters, keyed by schedule and parameter.
            string parameters = ctx.ScheduleParameters.Where(p => p.ParameterValue.StartsWith("enc1:")).ToQueryString();
            Assert.Contains("FROM [ScheduleParameters]", parameters);
            Assert.Equal(2, ctx.Model.FindEntityType(typeof(Code.Data.Entity.Entities.ScheduleParametersEntity)).FindPrimaryKey().Properties.Count);
        }

        // The schedule's parameter rows as GetScheduleParameters reads them: a secret the converter stored encrypted, and a plain one.
        public class ScheduleParameterRows : global::System.Reflection.DispatchProxy
        {
            protected override object Invoke(global::System.Reflection.MethodInfo method, object[] args)
            {
                var table = new DataTable();
                table.Columns.Add("TaskID"); table.Columns.Add("ParameterID"); table.Columns.Add("ParameterValue"); table.Columns.Add("DataTypeID");
                table.Rows.Add("SCHEDULE_TASK_AZURE_BACKUPS_IMPORT", "APP_SECRET", "enc1:terces-ppa", "String");
                table.Rows.Add("SCHEDULE_TASK_AZURE_BACKUPS_IMPORT", "ORG_ID", "12", "String");
                return method.Name == nameof(IDataProvider.GetScheduleParameters) ? table.CreateDataReader() : null;
            }
        }

        // The database's encryption, as a reversible stand-in: the text backwards.
        private sealed class ReversingCrypto : ICryptoController
        {
            public bool IsSQLEncryptionConverted() => true;
            public string Encrypt(string str) => new string(str.Reverse().ToArray());
            public string Decrypt(string str) => new string(str.Reverse().ToArray());
            public string EncryptBigData(string str) => throw new NotSupportedException();
            public string DecryptBigData(string str) => throw new NotSupportedException();
            public string DecryptBigBinary(byte[] binary) => throw new NotSupportedException();
        }

        [Fact]
        public void A_schedule_parameter_stored_encrypted_reaches_the_task_decrypted()
        {
            var data = global::System.Reflection.DispatchProxy.Create<IDataProvider, ScheduleParameterRows>();
            var security = new SecurityContext(new HttpContextAccessor(), data, null, null, null, null);
            security.Initialize(userId: 1);
            var controller = new SchedulerController(data, null, null, security, null, null, new Defer<ICryptoController>(() => new ReversingCrypto()));

            var parameters = controller.GetScheduleParameters("SCHEDULE_TASK_AZURE_BACKUPS_IMPORT", 5);

            Assert.Equal("app-secret", parameters.Single(p => p.ParameterId == "APP_SECRET").ParameterValue);
            Assert.Equal("12", parameters.Single(p => p.ParameterId == "ORG_ID").ParameterValue);
        }

        [Fact]
        public void An_smtp_client_secret_the_store_accepts_is_used_after_an_earlier_secret_the_store_refused()
        {
            var smtpSettings = new TalleRex.EnterpriseServer.Base.System.SystemSettings();
            smtpSettings[TalleRex.EnterpriseServer.Base.System.SystemSettings.SmtpAppClientId] = "app";
            var system = global::System.Reflection.DispatchProxy.Create<Code.System.ISystemController, SchedulerTasks2Tests.Answering>();
            ((SchedulerTasks2Tests.Answering)(object)system).Answer = (name, args) =>
            {
                if (name == nameof(Code.System.ISystemController.SetSystemSettings))
                    smtpSettings = (TalleRex.EnterpriseServer.Base.System.SystemSettings)args[1];
                return name == nameof(Code.System.ISystemController.GetSystemSettings) ? smtpSettings : 0;
            };
            var store = new Dictionary<string, string>();
            var storeAccepts = false;
            var passwords = global::System.Reflection.DispatchProxy.Create<Code.Documentation.Passwords.IPasswordsController, SchedulerTasks2Tests.Answering>();
            ((SchedulerTasks2Tests.Answering)(object)passwords).Answer = (name, args) =>
            {
                if (name == nameof(Code.Documentation.Passwords.IPasswordsController.SaveApplicationSecret))
                {
                    if (!storeAccepts) throw new InvalidOperationException("The secret store is not reachable.");
                    store[(string)args[1]] = (string)args[2];
                }
                return name == nameof(Code.Documentation.Passwords.IPasswordsController.GetApplicationSecret) && store.TryGetValue((string)args[1], out var secret) ? secret : null;
            };
            var smtp = new Code.System.SmtpSettingsController(passwords, WindowsAgentSbrAndCommandsTests.TaskManager(), system, null);

            // The store refuses the first secret, so it is kept in the settings instead.
            smtp.SaveAppClientSecret("first-secret", "app");
            Assert.Equal("first-secret", smtp.GetAppClientSecret());

            // The secret saved once the store is back is the one sent with.
            storeAccepts = true;
            smtp.SaveAppClientSecret("second-secret", "app");
            Assert.Equal("second-secret", smtp.GetAppClientSecret());
        }
    }
}
