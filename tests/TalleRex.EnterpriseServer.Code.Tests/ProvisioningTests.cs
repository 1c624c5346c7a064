using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Xml;
using Microsoft.AspNetCore.Http;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Cryptography;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.FtpServers;
using TalleRex.EnterpriseServer.Code.MailServers;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Provisioning;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.Wiazards;
using TalleRex.Templates;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    /// <summary>
    /// The user creation wizard's undo of a failed account and the backup catalog's signature, with the controllers
    /// they call answered by recorders.
    /// </summary>
    public class ProvisioningTests
    {
        /// <summary>
        /// Answers each call through Answer and keeps the calls, in order, in the shared list (an array argument as its items).
        /// </summary>
        public class Responder : DispatchProxy
        {
            public List<string> Calls;
            public Func<string, object[], object> Answer = (name, args) => null;

            protected override object Invoke(MethodInfo method, object[] args)
            {
                Calls?.Add(method.Name + "(" + string.Join(",", args.Select(a => a is Array items
                    ? "[" + string.Join(",", items.Cast<object>()) + "]"
                    : a?.ToString())) + ")");
                object answer = Answer(method.Name, args);
                return answer ?? (method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null);
            }
        }

        private static T Create<T>(List<string> calls, Func<string, object[], object> answer)
        {
            T proxy = DispatchProxy.Create<T, Responder>();
            var responder = (Responder)(object)proxy;
            responder.Calls = calls;
            responder.Answer = answer;
            return proxy;
        }

        private static SecurityContext AdminContext(IDataProvider data)
        {
            var security = new SecurityContext(new HttpContextAccessor(), data, null, null, null, null);
            security.Initialize(userId: SecurityContext.AdminId);
            return security;
        }

        private static IDataProvider ActiveSpaceData()
        {
            // every space may be reached and is active
            return Create<IDataProvider>(null, (name, args) =>
            {
                if (name == nameof(IDataProvider.GetUserPackageAccess))
                {
                    return true;
                }

                if (name == nameof(IDataProvider.GetPackage))
                {
                    var table = new DataTable();
                    table.Columns.Add("PackageID", typeof(int));
                    table.Columns.Add("UserID", typeof(int));
                    table.Columns.Add("StatusID", typeof(int));
                    table.Rows.Add((int)args[1], 2, 1);
                    return table.CreateDataReader();
                }

                return null;
            });
        }

        [Fact]
        public void A_failed_domain_removes_the_space_and_the_user_the_wizard_made_newest_first()
        {
            var calls = new List<string>();
            UserInfo added = null;

            var users = Create<IUserController>(calls, (name, args) =>
            {
                if (name == nameof(IUserController.AddUser))
                {
                    added = (UserInfo)args[0];
                    return 10;
                }

                return null;
            });
            var packages = Create<IPackageController>(calls, (name, args) => name switch
            {
                nameof(IPackageController.GetPackage) => new PackageInfo { PackageId = (int)args[0], UserId = 2 },
                nameof(IPackageController.AddPackage) => new PackageResult { Result = 20 },
                _ => null
            });
            var servers = Create<IServerController>(calls, (name, args) =>
                name == nameof(IServerController.AddDomainWithProvisioning) ? -700 : null);

            var wizard = new UserCreationWizard(AdminContext(ActiveSpaceData()), new Defer<IUserController>(() => users),
                new Defer<IPackageController>(() => packages), new Defer<IServerController>(() => servers),
                new Defer<IFtpServerController>(() => Create<IFtpServerController>(calls, (n, a) => null)),
                new Defer<IMailServerController>(() => Create<IMailServerController>(calls, (n, a) => null)));

            int result = wizard.CreateUserAccount(5, "ann", "Secret#1", 3, "Ann", "Lee", "ann@example.com", null, true, false, true, 7, false,
                "example.com", false, true, true, "ann-ftp", true, "www", true);

            Assert.Equal(-700, result);
            Assert.Equal(2, added.OwnerId);
            Assert.Equal((int)UserStatus.Active, added.StatusId);

            // undone in reverse order; no FTP or mail account was made after the failed domain
            int deletePackage = calls.IndexOf("DeletePackage(20,,False)");
            int deleteUser = calls.FindIndex(c => c.StartsWith("DeleteUser(10", StringComparison.Ordinal));
            Assert.True(deletePackage >= 0 && deleteUser > deletePackage, string.Join(" ", calls));
            Assert.DoesNotContain(calls, c => c.StartsWith("AddFtpAccount", StringComparison.Ordinal) || c.StartsWith("DeleteDomain", StringComparison.Ordinal));

            // nothing is left to undo
            calls.Clear();
            wizard.Rollback();
            Assert.Empty(calls);
        }

        [Fact]
        public void A_backup_catalog_changed_after_signing_is_refused()
        {
            // the signing key is kept (encrypted) in the backup settings on first use and read back after
            var stored = new SystemSettings { SettingsArray = new string[0][] };
            var system = Create<ISystemController>(null, (name, args) =>
            {
                if (name == nameof(ISystemController.GetSystemSettingsInternal))
                {
                    return stored;
                }

                if (name == nameof(ISystemController.SetSystemSetting))
                {
                    stored[(string)args[1]] = (string)args[2];
                }

                return null;
            });
            var crypto = Create<ICryptoController>(null, (name, args) =>
                name == nameof(ICryptoController.Encrypt) ? "enc:" + args[0] : name == nameof(ICryptoController.Decrypt) ? ((string)args[0]).Substring(4) : null);

            var controller = new BackupController(AdminContext(ActiveSpaceData()), null, crypto, null, null, null,
                new Defer<ISystemController>(() => system), null, null);

            var catalog = new XmlDocument { PreserveWhitespace = true };
            catalog.LoadXml("<backup><items><item itemId=\"4\" itemName=\"site.example.com\" itemTypeId=\"2\" packageId=\"5\" serviceId=\"3\" /></items></backup>");
            controller.SignXmlDocument(catalog);

            Assert.StartsWith("enc:", stored["RSAKey1"]);
            Assert.True(controller.ValidateXmlDocument(catalog));

            ((XmlElement)catalog.SelectSingleNode("/backup/items/item")).SetAttribute("packageId", "6");
            Assert.False(controller.ValidateXmlDocument(catalog));

            var unsigned = new XmlDocument();
            unsigned.LoadXml("<backup><items /></backup>");
            Assert.False(controller.ValidateXmlDocument(unsigned));
        }

        [Fact]
        public void A_letter_template_fills_values_branches_and_repeats_and_leaves_its_css_alone()
        {
            var items = new global::System.Collections.Hashtable
            {
                ["user"] = new UserInfo { FirstName = "Ann" },
                ["IsApproved"] = false,
                ["Users"] = new List<UserInfo> { new UserInfo { Username = "bob" }, new UserInfo { Username = "cy" } }
            };
            const string text = "<p style=\"color: #E5F2FF; border: solid 1px #ccc\">Hello #User.FirstName#,</p>"
                + "<ad:if test=\"#IsApproved#\">approved<ad:else>declined</ad:if>"
                + "<ad:foreach collection=\"#Users#\" var=\"u\" index=\"i\">[#i#:#u.Username#<ad:if test=\"#i#\">!</ad:if>]</ad:foreach>#Missing#";

            string result = new Template(text).Evaluate(items);

            Assert.Equal("<p style=\"color: #E5F2FF; border: solid 1px #ccc\">Hello Ann,</p>declined[0:bob][1:cy!]#Missing#", result);
        }
    }
}
