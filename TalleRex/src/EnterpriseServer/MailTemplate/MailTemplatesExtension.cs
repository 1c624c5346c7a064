/*
 * Static builder classes each assemble the model for one kind of letter or notification by looking
 * up users, packages, subscriptions and service settings through the controllers and data
 * providers passed in. Most builders return null when the user or package the letter is about
 * cannot be found, so callers must handle a null model. Lazy parameters delay creating a
 * controller until its Value is first read, and several builders read Value only after the null
 * check has passed. Builders for the peer letters read a settings group named after the letter and
 * turn its "Priority" entry into a MailPriority, keeping Normal when it is empty. The package
 * summary builder fills a large model step by step, and GetTemplateHashtableOverloaded later
 * merges its Items into the template values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Mail;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.MailTemplate;
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using Models = TalleRex.CoreEnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate
{
    public static class EcommerceSubscriptionLetterExtension
    {
        /// <summary>
        /// Loads the user first and returns null if it is missing. It then loads the subscription
        /// and its price; the price Name becomes Term. userController.Value is read on every call,
        /// so the user controller is always created.
        /// </summary>
        public static Models.EcommerceSubscriptionLetter GetModel(IEcommerceController ecommerceController, int userId, int subscriptionId, Lazy<IUserController> userController)
        {
            var user = userController.Value.GetUser(userId);
            if (user == null)
                return null;
            var subscription = Singleton<EcommerceDataProvider>.Inst.GetEcSubscription(userId, subscriptionId, null);
            var price = Singleton<EcommerceDataProvider>.Inst.GetProductPrice(subscription.PriceId, null);
            var isAddon = subscription.IsAddon();

            var letter = new Models.EcommerceSubscriptionLetter
            {
                User = user,
                UserId = userId,
                Term = price.Name,
                IsAddon = isAddon
            };
            // For an add-on, Product is the parent subscription's caption and Addon is this
            // subscription's caption. Otherwise only Product is set, from this subscription.
            if (isAddon)
            {
                // ParentId is nullable, and GetValueOrDefault gives 0 when it has no value, so the
                // caption lookup then receives id 0.
                letter.Product = ecommerceController.GetEcSubscriptionCaption(userId, subscription.ParentId.GetValueOrDefault());
                letter.Addon = ecommerceController.GetEcSubscriptionCaption(userId, subscriptionId);
            }
            else
                letter.Product = ecommerceController.GetEcSubscriptionCaption(userId, subscriptionId);

            return letter;
        }
    }

    public static class EcommerceSubscriptionsSuspendExtension
    {
        /// <summary>
        /// Confirms the user exists and then copies creditLimit and balance into the model
        /// unchanged; no amount is computed here.
        /// </summary>
        public static Models.EcommerceSubscriptionsSuspendLetter GetModel(int userId, decimal creditLimit, decimal balance, Lazy<IUserController> userController)
        {
            var user = userController.Value.GetUser(userId);
            if (user == null)
                return null;

            var letter = new Models.EcommerceSubscriptionsSuspendLetter
            {
                User = user,
                UserId = userId,
                CreditLimit = creditLimit,
                Balance = balance
            };

            return letter;
        }
    }

    public static class ManyUsernamesLoginMessageExtension
    {
        public static Models.ManyUsernamesLoginMessage GetModel(string[] loginNames, string ip, IUserController userController, Lazy<IServerController> serverController, Lazy<IDataProvider> dataProvider)
        {
            // Joins the names with a comma and a space, e.g. ["a","b"] becomes "a, b".
            var logins = string.Join(", ", loginNames);
            // The letter's User is resolved from id 1 through the data provider, not from any of
            // the login names.
            var user = userController.GetUser(dataProvider.Value.GetUserByIdInternally(1));
            if (user == null)
                return null;
            // The whois lookup runs only after the user is found, so the server controller is
            // never created on the null path.
            var whois = serverController.Value.GetWhois(ip, true);
            var model = new Models.ManyUsernamesLoginMessage
            {
                IP = ip,
                User = user,
                Whois = whois,
                LoginNames = logins
            };
            return model;
        }
    }
    public static class OrganizationLoginMessageExtension
    {
        public static Models.OrganizationLoginMessage GetModel(string login, string ip, IOrganizationController organizationController, Lazy<IServerController> serverController)
        {
            // The account is found by matching the login string as a user principal name; the
            // model's Login keeps that raw string.
            var user = organizationController.GetAccountByUserPrincipalName(login);
            if (user == null)
                return null;
            var whois = serverController.Value.GetWhois(ip, true);

            var model = new Models.OrganizationLoginMessage
            {
                IP = ip,
                User = user,
                Whois = whois,
                Login = login
            };
            return model;
        }
    }

    public static class PackageSummaryLetterExtension
    {
        /// <summary>
        /// Starts from the letter's base template values and adds every entry of letter.Items. This
        /// is how keys written into Items, such as the service addresses, become visible to the
        /// template.
        /// </summary>
        public static TemplateHashtable GetTemplateHashtableOverloaded(this PackageSummaryLetter letter, IUserController userController, IOrganizationController organizationController)
        {
            var templateHashtable = letter.GetTemplateHashtable(userController, organizationController);
            foreach (var key in letter.Items.Keys)
            {
                templateHashtable.Add(key, letter.Items[key]);
            }
            return templateHashtable;
        }

        /// <summary>
        /// Returns null when either the package or its owning user is missing. Otherwise it fills
        /// the model in sequence: context and plan, name servers, alias, web sites and domains,
        /// FTP, mail, service addresses, Exchange, home folder and reseller.
        /// </summary>
        public static PackageSummaryLetter GetModel(int packageId, bool signup, bool email, Lazy<IPackageController> packageController, Lazy<IUserController> userController, Lazy<IWebServerController> webServerController, Lazy<IServerController> serverController, Lazy<IFtpServerController> ftpServerController, Lazy<IMailServerController> mailServerController, Lazy<IExchangeServerController> exchangeServerController, Lazy<IFilesController> filesController)
        {
            var package = packageController.Value.GetPackage(packageId);
            if (package == null)
                return null;
            var user = userController.Value.GetUser(package.UserId);
            if (user == null)
                return null;

            var model = new PackageSummaryLetter
            {
                Signup = signup,
                Email = email,
                User = user,
                UserId = user.Id
            };
            model.Space = packageController.Value.GetPackageContext(packageId);
            model.Plan = packageController.Value.GetHostingPlan(package.PlanId);

            var settings = packageController.Value.GetPackageSettings(packageId, "NameServers");
            // The setting is a semicolon-separated list, e.g. "ns1;ns2" gives two entries. An
            // empty or missing value leaves an empty array rather than null.
            var localNameServers = new string[] { };
            if (!string.IsNullOrEmpty(settings["NameServers"]))
                localNameServers = settings["NameServers"].Split(';');
            model.NameServers = localNameServers;

            // InstantAlias stays null unless the setting has a non-empty value.
            string instantAlias = null;
            settings = packageController.Value.GetPackageSettings(packageId, "InstantAlias");
            if (!string.IsNullOrEmpty(settings["InstantAlias"]))
                instantAlias = settings["InstantAlias"];
            model.InstantAlias = instantAlias;

            model.WebSites = webServerController.Value.GetWebSites(packageId, false);
            model.Domains = serverController.Value.GetDomains(packageId, false);

            var ftpServiceId = packageController.Value.GetPackageServiceId(packageId, "FTP");
            // FTP IP comes from the first DNS record of the package's FTP service. It prefers
            // ExternalIP and falls back to RecordData when ExternalIP is empty. With no service
            // (id 0) or no records, FtpIP is left unset.
            if (ftpServiceId > 0)
            {
                var ftpDnsRecords = serverController.Value.GetDnsRecordsByService(ftpServiceId);
                if (ftpDnsRecords.Count > 0)
                {
                    var firstRecord = ftpDnsRecords[0];
                    var ftpIp = firstRecord.ExternalIP;
                    if (string.IsNullOrEmpty(ftpIp))
                        ftpIp = firstRecord.RecordData;
                    model.FtpIP = ftpIp;
                }
            }
            model.FtpAccounts = ftpServerController.Value.GetFtpAccounts(packageId, false);

            model.MailAccounts = mailServerController.Value.GetMailAccounts(packageId, false);
            // Starts as an empty list, so MailRecords is never null even when the package has no
            // mail service.
            var mailRecords = new List<GlobalDnsRecord>();
            var mailServiceId = packageController.Value.GetPackageServiceId(packageId, "Mail");
            if (mailServiceId > 0)
            {
                var mailSettings = serverController.Value.GetServiceSettings(mailServiceId);
                if (mailSettings != null)
                {
                    // ServerIPAddress is parsed as an integer address id, with 0 used when parsing
                    // fails, and that id is resolved to an external IP.
                    model.MailIP = serverController.Value.GetExternalIPAddress(Utils.ParseInt(mailSettings["ServerIPAddress"], 0));
                }
                mailRecords = serverController.Value.GetDnsRecordsByService(mailServiceId);
            }
            model.MailRecords = mailRecords;

            // For each item key, copies that service group's addresses into model.Items, where
            // GetTemplateHashtableOverloaded later picks them up.
            foreach (string key in model.ItemKeys)
                SetSqlServerExternalAddress(packageId, model.Items, key, packageController, serverController);

            model.ExchangeOrganizations = exchangeServerController.Value.GetExchangeOrganizations(packageId, false);
            var exchangeServiceId = packageController.Value.GetPackageServiceId(packageId, "Exchange");
            var exchangeSettings = serverController.Value.GetServiceSettings(exchangeServiceId);
            // The Exchange fields are filled only when settings come back. The other model fields
            // keep their defaults otherwise.
            if (exchangeSettings != null)
            {
                model.TempDomain = exchangeSettings["TempDomain"];
                model.AutodiscoverIP = exchangeSettings["AutodiscoverIP"];
                model.AutodiscoverDomain = exchangeSettings["AutodiscoverDomain"];
                model.OwaUrl = exchangeSettings["OwaUrl"];
                model.ActiveSyncServer = exchangeSettings["ActiveSyncServer"];
                // SmtpServers is stored as newline-separated text, e.g. "a\nb" gives two entries.
                model.SmtpServers = Utils.ParseDelimitedString(exchangeSettings["SmtpServers"], '\n');
            }
            model.PackageRootFolder = filesController.Value.GetHomeFolder(packageId);

            // Reseller is the owner of the package's user. Its Password is blanked before the
            // object is placed in the model.
            var parentUser = userController.Value.GetUser(user.OwnerId);
            if (parentUser != null)
            {
                parentUser.Password = "";
                model.Reseller = parentUser;
            }

            return model;
        }

        /// <summary>
        /// Acts only when the package has a service for the group (id &gt; 0). For group "X" it
        /// writes "XAddress" and "XExternalAddress", both from ExternalAddress, and
        /// "XInternalAddress" from InternalAddress.
        /// </summary>
        private static void SetSqlServerExternalAddress(int packageId, Hashtable items, string groupName, Lazy<IPackageController> packageController, Lazy<IServerController> serverController)
        {
            var sqlServiceId = packageController.Value.GetPackageServiceId(packageId, groupName);
            if (sqlServiceId > 0)
            {
                var sqlSettings = serverController.Value.GetServiceSettings(sqlServiceId);
                items[groupName + "Address"] = sqlSettings["ExternalAddress"];

                items[groupName + "ExternalAddress"] = sqlSettings["ExternalAddress"];
                items[groupName + "InternalAddress"] = sqlSettings["InternalAddress"];
            }
        }
    }

    public static class PasswordReminderLetterExtension
    {
        /// <summary>
        /// Looks up the user by username through the internal lookup and returns null when there is
        /// none. Email is always set to true, and Reseller is the user's owner.
        /// </summary>
        public static PasswordReminderLetter GetModel(string username, int restorecode, IUserController userController)
        {
            var user = userController.GetUserInternally(username);
            if (user == null)
                return null;
            var model = new PasswordReminderLetter
            {
                Email = true,
                User = user,
                RestoreCode = restorecode,
                Reseller = userController.GetUser(user.OwnerId)
            };
            return model;
        }
    }

    public static class PeerPasswordChangedLetterExtension
    {
        /// <summary>
        /// Reads the letter settings from the owner's "PeerPasswordChangedLetter" group, not from
        /// the user's own settings.
        /// </summary>
        public static PeerPasswordChangedLetter GetModel(UserInfo user, IUserController userController)
        {
            var owner = userController.GetUser(user.OwnerId);
            var settings = userController.GetUserSettings(owner.UserId, "PeerPasswordChangedLetter");
            MailPriority priority = MailPriority.Normal;
            if (!string.IsNullOrEmpty(settings["Priority"]))
            {
                // The parse ignores case, so "high" gives MailPriority.High. Enum.Parse throws for
                // a name that is not a MailPriority member.
                priority = (MailPriority)System.Enum.Parse(typeof(MailPriority), settings["Priority"], true);
            }
            var model = new PeerPasswordChangedLetter
            {
                User = user,
                Owner = owner,
                Priority = priority,
                Settings = settings
            };
            return model;
        }
    }

    public static class PeerPasswordExpirationLetterExtension
    {
        /// <summary>
        /// Settings come from the user's own group. PasswordExpiration is passwordChanged plus
        /// passwordAge days, e.g. an age of 30 gives a date 30 days later, and a negative age gives
        /// an earlier date.
        /// </summary>
        public static PeerPasswordExpirationLetter GetModel(UserInfo user, System.DateTime passwordChanged, int passwordAge, string passwordResetLink, IUserController userController)
        {
            var settings = userController.GetUserSettings(user.UserId, "PeerPasswordExpirationLetter");
            MailPriority priority = MailPriority.Normal;
            if (!string.IsNullOrEmpty(settings["Priority"]))
            {
                priority = (MailPriority)System.Enum.Parse(typeof(MailPriority), settings["Priority"], true);
            }
            var model = new PeerPasswordExpirationLetter
            {
                User = user,
                Priority = priority,
                Settings = settings,
                PasswordChanged = passwordChanged,
                PasswordExpiration = passwordChanged.AddDays(passwordAge),
                PasswordResetLink = passwordResetLink
            };
            return model;
        }
    }

    public static class PeerTwoFactorCodeLetterExtension
    {
        /// <summary>
        /// Settings are read for settingUserId, which can differ from the user the code is
        /// addressed to. The code is passed through unchanged as TwoFactorCode.
        /// </summary>
        public static PeerTwoFactorCodeLetter GetModel(int settingUserId, UserInfo user, string code, IUserController userController)
        {
            var settings = userController.GetUserSettings(settingUserId, "PeerTwoFactorCodeLetter");
            MailPriority priority = MailPriority.Normal;
            if (!string.IsNullOrEmpty(settings["Priority"]))
            {
                priority = (MailPriority)System.Enum.Parse(typeof(MailPriority), settings["Priority"], true);
            }
            var model = new PeerTwoFactorCodeLetter
            {
                User = user,
                Priority = priority,
                Settings = settings,
                TwoFactorCode = code
            };
            return model;
        }
    }

    public static class WebDevLoginMessageExtension
    {
        public static Models.WebDevLoginMessage GetModel(string login, string ip, IUserController userController, Lazy<IServerController> serverController, Lazy<IDataProvider> dataProvider)
        {
            // The login is first resolved by username through the data provider and then loaded
            // through the user controller. The method returns null if no user results.
            var user = userController.GetUser(dataProvider.Value.GetUserByUsernameInternally(login));
            if (user == null)
                return null;

            // The whois lookup runs only for a found user, so the server controller is created
            // only on that path.
            var whois = serverController.Value.GetWhois(ip, true);
            var model = new Models.WebDevLoginMessage
            {
                IP = ip,
                User = user,
                Whois = whois,
                Login = login
            };
            return model;
        }
    }
}
