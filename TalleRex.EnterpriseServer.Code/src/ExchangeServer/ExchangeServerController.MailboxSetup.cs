using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Extensions;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using ExchangeDiskspaceStatistics = TalleRex.Providers.HostedSolution.ExchangeDiskspaceStatistics;

namespace TalleRex.EnterpriseServer.Code.ExchangeServer;

/// <summary>
/// Mailbox creation and its letters, calendar settings, the organization's disk space, sender based
/// routes of domains and the users report.
/// </summary>
public partial class ExchangeServerController
{
    // Bits of CheckMailboxQuotas' answer.
    public const int ASSIGNED_DEFAULT_MAILBOX_PLAN = 1;
    public const int ASSIGNED_DEFAULT_ARCHIVE_MAILBOX_PLAN = 2;
    public const int PACKAGE_HAS_NO_QUOTA_LIMITS = 4;

    private const string SbrDomainsQuota = "Exchange2013.SenderBasedRoutingDomains";

    #region Calendar settings

    public void SetCalendarSettings(int itemId, string id, ExchangeMailboxCalendarSettings calendarSettings)
    {
        throw new NotSupportedException("Calendar settings of a mailbox cannot be set: the server agent has no call for them.");
    }

    public ExchangeMailboxCalendarSettings GetExchangeMailboxCalendarSettings(int itemId, string accountName)
    {
        throw new NotSupportedException("Calendar settings of a mailbox cannot be read: the server agent has no call for them.");
    }

    #endregion

    // The Exchange service's AutodiscoverDomain setting, as the package summary letter reads it.
    public string GetAutodiscoverRedirectServerFqdn(int itemId)
    {
        Organization org = GetOrganization(itemId);
        if (org == null)
        {
            return null;
        }

        int serviceId = _packageController.Value.GetPackageServiceId(org.PackageId, ResourceGroups.Exchange);
        return serviceId > 0 ? _serverController.Value.GetServiceSettings(serviceId)?["AutodiscoverDomain"] : null;
    }

    #region Create mailbox

    /// <summary>
    /// Mail-enables the account (a new organization user named name@domain when no accountId or
    /// accountName is given) on the plan (the organization's default plan when none is given), keeps
    /// type, address and plans in its record and sends the letters asked for.
    /// </summary>
    public int CreateMailbox(int itemId, int accountId, ExchangeAccountType accountType, string accountName,
        string displayName, string name, string domain, string password, bool sendSetupInstructions,
        string setupInstructionMailAddress, int mailboxPlanId, int archivedPlanId, string subscriberNumber,
        bool enableArchiving, bool isO365Account, string twoFactorProvider, int? deviceProfileOverride,
        string alternateEmailAddress = null, ImportInfo importInfo = null, bool sendWelcomeNewUserLetter = false,
        string emailWelcomeNewUserLetter = null)
    {
        int check = CheckOrganizationChange(itemId, out Organization org);
        if (check < 0)
        {
            return check;
        }

        ExchangeMailboxPlan plan = mailboxPlanId > 0
            ? GetExchangeMailboxPlan(itemId, mailboxPlanId)
            : GetExchangeMailboxPlans(itemId, false)?.FirstOrDefault(p => p.IsDefault);
        if (plan == null)
        {
            return -1;
        }

        if (accountId <= 0 && !string.IsNullOrEmpty(accountName))
        {
            accountId = GetAccountByAccountNameInOrg(itemId, accountName)?.AccountId ?? 0;
        }

        if (accountId <= 0)
        {
            string newAccountName = accountName;
            accountId = _organizationController.Value.CreateUser(itemId, displayName, name, domain, password,
                subscriberNumber, true, sendWelcomeNewUserLetter, emailWelcomeNewUserLetter, ref newAccountName,
                isO365Account, twoFactorProvider, deviceProfileOverride, alternateEmailAddress, importInfo);
            if (accountId <= 0)
            {
                return accountId;
            }
        }

        ExchangeAccount account = GetAccount(itemId, accountId);
        if (account == null)
        {
            return -1;
        }

        using (_taskManager.StartTask(TaskSource, "CREATE_MAILBOX", account.UserPrincipalName, itemId))
        {
            try
            {
                // No type (the create-user form names none), a user or a contact becomes a plain mailbox.
                if (accountType == ExchangeAccountType.Undefined || accountType == ExchangeAccountType.User
                    || accountType == ExchangeAccountType.Contact)
                {
                    accountType = ExchangeAccountType.Mailbox;
                }

                // The mailbox database is left to Exchange (empty): neither the organization nor a setting
                // names one. A consumer mailbox where the space's Exchange2007.IsConsumer quota is on.
                bool isConsumer = _packageController.Value.GetPackageContext(org.PackageId)?.HasQuota(Quotas.EXCHANGE2007_ISCONSUMER) == true;
                GetExchangeServerForOrganization(org).CreateMailEnableUser(account.UserPrincipalName, org.OrganizationId,
                    org.DistinguishedName, org.SecurityGroup, org.DefaultDomain, accountType, string.Empty,
                    org.OfflineAddressBook, org.AddressBookPolicy, account.AccountName,
                    plan.EnablePOP, plan.EnableIMAP, plan.EnableOWA, plan.EnableMAPI, plan.EnableActiveSync,
                    PercentOfSizeKB(plan.MailboxSizeMB, plan.IssueWarningPct),
                    PercentOfSizeKB(plan.MailboxSizeMB, plan.ProhibitSendPct),
                    PercentOfSizeKB(plan.MailboxSizeMB, plan.ProhibitSendReceivePct),
                    plan.KeepDeletedItemsDays, plan.MaxRecipients, plan.MaxSendMessageSizeKB, plan.MaxReceiveMessageSizeKB,
                    plan.HideFromAddressBook, isConsumer, plan.AllowLitigationHold, plan.RecoverableItemsSpace,
                    plan.RecoverableItemsWarningPct, plan.LitigationHoldDuration, importInfo);

                account.AccountType = accountType;
                account.MailboxPlanId = plan.MailboxPlanId;
                account.ArchivingMailboxPlanId = archivedPlanId;
                account.EnableArchiving = enableArchiving;
                if (string.IsNullOrEmpty(account.PrimaryEmailAddress))
                {
                    account.PrimaryEmailAddress = account.UserPrincipalName;
                }

                UpdateAccount(account);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }

        if (enableArchiving && archivedPlanId > 0)
        {
            SetExchangeMailboxPlan(itemId, accountId, plan.MailboxPlanId, archivedPlanId, true);
        }

        if (sendSetupInstructions && !string.IsNullOrEmpty(setupInstructionMailAddress))
        {
            SendMailboxSetupInstructions(itemId, accountId, true, setupInstructionMailAddress, null);
        }

        return accountId;
    }

    // The answer's bits (1, 2, 4 above) against the package's Exchange mailboxes quota.
    public int CheckMailboxQuotas(PackageContext cntx, int itemId, ExchangeAccountType accountType, ExchangeMailboxPlan plan)
    {
        int result = 0;
        if (cntx != null && (!cntx.Quotas.TryGetValue(Quotas.EXCHANGE2007_MAILBOXES, out QuotaValueInfo quota)
            || quota.QuotaAllocatedValue == -1))
        {
            result |= PACKAGE_HAS_NO_QUOTA_LIMITS;
        }

        if (plan == null && GetExchangeMailboxPlans(itemId, false)?.Any(p => p.IsDefault) == true)
        {
            result |= ASSIGNED_DEFAULT_MAILBOX_PLAN;
        }

        if (accountType != ExchangeAccountType.User && GetExchangeMailboxPlans(itemId, true)?.Any(p => p.IsDefault) == true)
        {
            result |= ASSIGNED_DEFAULT_ARCHIVE_MAILBOX_PLAN;
        }

        return result;
    }

    public int CreateMailboxTask(CreateUserTaskExecuteDataModel arg)
    {
        return CreateMailbox(arg.ItemId, arg.AccountId, arg.AccountType, arg.AccountName, arg.DisplayName, arg.Name,
            arg.DomainName, arg.PasswordString, arg.IsSendEmailSetupInstructions, arg.SendEmailSetupInstructions,
            arg.MailboxPlanId ?? 0, arg.ArchivingMailboxPlanId ?? 0, arg.SubscruberNumber, arg.EnableArchiving,
            arg.IsO365User, arg.TwoFactorProvider, arg.DeviceProfileOverride, arg.AlternateEmail, arg.ImportInfo,
            arg.IsSendWelcomeUserLetter, arg.SendWelcomeUserEmail);
    }

    /// <summary>
    /// As the old layer's DisableMailboxTask: archive exports the mailbox first (through
    /// OrganizationController.ExportMailbox; no export, no disabling), then the mailbox is taken away
    /// and its addresses are handed on by the forwardings.
    /// </summary>
    public int DisableMailbox(int itemId, int accountId, List<ExchangeMailForwarding> forwardings, bool archive)
    {
        int check = CheckOrganizationChange(itemId, out Organization org);
        if (check < 0)
        {
            return check;
        }

        ExchangeAccount account = GetAccount(itemId, accountId);
        if (account == null)
        {
            return -1;
        }

        using (_taskManager.StartTask(TaskSource, "DISABLE_MAILBOX", account.UserPrincipalName, itemId))
        {
            try
            {
                if (archive && _organizationController.Value.ExportMailbox(org, account, itemId) == null)
                {
                    throw new Exception("Error acquired on mailbox archiving");
                }

                DisableMailbox(org, account);
                SetEmailForwardings(itemId, forwardings, account, org);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    #endregion

    #region Setup instructions

    // The EXCHANGE_MAILBOX_SETUP_LETTER template of the package owner, filled from ExchangeMailboxSetupLetter.
    public string GetMailboxSetupInstructions(int itemId, int accountId, bool pmm, bool emailMode, bool signup, string passwordResetUrl)
    {
        Organization org = GetOrganization(itemId);
        ExchangeAccount account = GetAccount(itemId, accountId);
        PackageInfo package = org == null ? null : _packageController.Value.GetPackage(org.PackageId);
        UserInfo owner = package == null ? null : _userController.Value.GetUser(package.UserId);
        if (account == null || owner == null)
        {
            return null;
        }

        var template = _userController.Value.GetMailTemplate(owner.UserId, MailTemplates.EXCHANGE_MAILBOX_SETUP_LETTER);
        string body = emailMode && !owner.HtmlMail ? template?.TextBody : template?.HtmlBody;
        if (string.IsNullOrEmpty(body))
        {
            return null;
        }

        string upn = account.UserPrincipalName ?? string.Empty;
        var letter = new ExchangeMailboxSetupLetter
        {
            Organization = org,
            User = owner,
            Account = account,
            AccountDomain = upn.Contains('@') ? upn.Substring(upn.IndexOf('@') + 1) : org.DefaultDomain,
            DefaultDomain = org.DefaultDomain,
            PasswordResetUrl = passwordResetUrl,
            SamUsername = account.SamAccountName,
            Email = emailMode,
            Signup = signup,
            PMM = pmm
        };

        int serviceId = _packageController.Value.GetPackageServiceId(org.PackageId, ResourceGroups.Exchange);
        var settings = serviceId > 0 ? _serverController.Value.GetServiceSettings(serviceId) : null;
        if (settings != null)
        {
            letter.TempDomain = settings["TempDomain"];
            letter.AutodiscoverIP = settings["AutodiscoverIP"];
            letter.AutodiscoverDomain = settings["AutodiscoverDomain"];
            letter.OwaUrl = settings["OwaUrl"];
            letter.ActiveSyncServer = settings["ActiveSyncServer"];
            letter.SmtpServers = settings["SmtpServers"]?.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        }

        var items = letter.GetTemplateHashtable(_userController.Value, _organizationController.Value);
        return _packageController.Value.EvaluateTemplate(body, items);
    }

    public int SendMailboxSetupInstructions(int itemId, int accountId, bool signup, string to, string cc)
    {
        Organization org = GetOrganization(itemId);
        PackageInfo package = org == null ? null : _packageController.Value.GetPackage(org.PackageId);
        UserInfo owner = package == null ? null : _userController.Value.GetUser(package.UserId);
        if (owner == null)
        {
            return -1;
        }

        var template = _userController.Value.GetMailTemplate(owner.UserId, MailTemplates.EXCHANGE_MAILBOX_SETUP_LETTER);
        string body = GetMailboxSetupInstructions(itemId, accountId, false, true, signup, null);
        if (template == null || string.IsNullOrEmpty(body))
        {
            return -1;
        }

        string ccAll = string.Join(",", new[] { template.CC, cc }.Where(c => !string.IsNullOrEmpty(c)));
        return _mailHelper.Value.SendMessage(template.From, to, ccAll, template.Subject, body, null, owner.HtmlMail);
    }

    #endregion

    #region Disk space and statistics

    /// <summary>
    /// The organization's Exchange disk space as the agent counts it, stored as the package's
    /// Exchange disk space; 0 when stored, -1 when the organization is unknown.
    /// </summary>
    public int CalculateOrganizationDiskspace(int itemId)
    {
        if (GetOrganization(itemId) == null)
        {
            return -1;
        }

        CalculateOrganizationDiskspaceInternal(itemId);
        return 0;
    }

    // Stores the agent's GetExchangeDiskSpaceWithMailboxesInfo as the package's disk space of the Exchange group.
    public void CalculateOrganizationDiskspaceInternal(int itemId, object lockObject = null)
    {
        Organization org = GetOrganization(itemId);
        if (org == null)
        {
            return;
        }

        using (_taskManager.StartTask(TaskSource, "CALCULATE_DISKSPACE", org.Name, itemId))
        {
            try
            {
                ExchangeDiskspaceStatistics stats = GetExchangeServerForOrganization(org)
                    .GetExchangeDiskSpaceWithMailboxesInfo(org.OrganizationId, org.DistinguishedName);
                PackageContext cntx = _packageController.Value.GetPackageContext(org.PackageId);
                if (stats == null || cntx == null || !cntx.Groups.TryGetValue(ResourceGroups.Exchange, out HostingPlanGroupInfo group))
                {
                    return;
                }

                lock (lockObject ?? new object())
                {
                    _dataProvider.InsertPackageDiskSpace(org.PackageId, group.GroupId, stats.DiskSpace);
                }
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    // prms is the item id, or an array of item id and lock object (CalculateOrganizationDiskspaceInternal's arguments).
    public void CalculateOrganizationDiskspaceAsync(object prms)
    {
        if (prms is int itemId)
        {
            CalculateOrganizationDiskspaceInternal(itemId);
        }
        else if (prms is object[] args && args.Length > 0 && args[0] is int id)
        {
            CalculateOrganizationDiskspaceInternal(id, args.Length > 1 ? args[1] : null);
        }
    }

    public void ClearOnPremiseMailboxesStatistics(int itemId)
    {
        throw new NotSupportedException("On-premises mailbox statistics cannot be cleared: no stored procedure removes them.");
    }

    #endregion

    #region Sender based routes of domains

    // Checks the package's Exchange2013.SenderBasedRoutingDomains quota (what TalleRex.EnterpriseServer.DataBase's quota count and
    // EmailSecurityController read for sender based routes), then SetSenderBasedRoutingForDomain.
    public int SetSbrForDomain(int domainId, int routeId, bool checkQuota = true)
    {
        DomainInfo domain = _serverController.Value.GetDomain(domainId, false);
        if (domain == null)
        {
            return -1;
        }

        if (checkQuota)
        {
            PackageContext cntx = _packageController.Value.GetPackageContext(domain.PackageId);
            if (cntx == null || !cntx.Quotas.TryGetValue(SbrDomainsQuota, out QuotaValueInfo quota) || quota.QuotaAllocatedValue == 0
                || (quota.QuotaAllocatedValue > 0 && quota.QuotaUsedValue >= quota.QuotaAllocatedValue && GetSbrForDomain(domainId) == null))
            {
                return -1;
            }
        }

        _dataProvider.SetSenderBasedRoutingForDomain(domainId, routeId)?.Dispose();
        return 0;
    }

    // Route 0 stands for "no route" in SetSenderBasedRoutingForDomain.
    public void DeleteSbrFromDomain(int itemId, int domainId)
    {
        _dataProvider.SetSenderBasedRoutingForDomain(domainId, 0)?.Dispose();
    }

    // The package's domains that carry the route get it set again (the agent reads routes from the enterprise server).
    public void UpdateSbrsOfEmailRoute(int packageId, int routeId)
    {
        foreach (DomainInfo domain in _serverController.Value.GetDomains(packageId, true) ?? new List<DomainInfo>())
        {
            SenderBasedRoute route = GetSbrForDomain(domain.DomainId);
            if (route != null && route.RouteId == routeId)
            {
                SetSbrForDomain(domain.DomainId, routeId, false);
            }
        }
    }

    #endregion
}
