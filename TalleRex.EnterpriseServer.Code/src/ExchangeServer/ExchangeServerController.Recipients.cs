using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.ExchangeServer;

/// <summary>
/// Contacts, distribution lists and public folders of an organization. Contacts and lists are
/// named at Exchange by their account names; a public folder by its path, which its account keeps
/// as display name ("\organization id\parent\folder").
/// </summary>
public partial class ExchangeServerController
{
    /// <summary>
    /// The address lists a list's address changes are stamped into: the organization's address
    /// list and global address list, where it has them.
    /// </summary>
    private static string[] GetAddressLists(Organization org)
    {
        return new[] { org.AddressList, org.GlobalAddressList }.Where(l => !string.IsNullOrEmpty(l)).ToArray();
    }

    /// <summary>
    /// Stores a new recipient account of the organization and returns its id.
    /// </summary>
    private int AddRecipientAccount(int itemId, ExchangeAccountType accountType, string accountName, string displayName,
        string primaryEmailAddress, bool mailEnabledPublicFolder)
    {
        return _dataProvider.AddExchangeAccount(itemId, (int)accountType, accountName, displayName, primaryEmailAddress,
            null, mailEnabledPublicFolder, MailboxManagerActions.None.ToString(), accountName, 0, null, null, null, null);
    }

    /// <summary>
    /// The stored accounts of the organization with the given account names, in that order; names
    /// without an account are left out.
    /// </summary>
    private ExchangeAccount[] GetAccountsByNames(int itemId, string[] accountNames)
    {
        if (accountNames == null)
        {
            return new ExchangeAccount[0];
        }

        return accountNames
            .Select(name => GetAccountByAccountNameInOrg(itemId, name))
            .Where(account => account != null)
            .ToArray();
    }

    #region Contacts

    public int CreateContact(int itemId, string displayName, string email, ImportInfo importInfo = null)
    {
        int check = CheckOrganizationChange(itemId, out Organization org);
        if (check < 0)
        {
            return check;
        }

        using (_taskManager.StartTask(TaskSource, "CREATE_CONTACT", displayName, itemId))
        {
            try
            {
                string accountName = _organizationController.Value.BuildAccountNameEx(org, email.Split('@')[0]);
                GetExchangeServerForOrganization(org).CreateContact(org.OrganizationId, org.DistinguishedName,
                    displayName, accountName, email, org.DefaultDomain);
                return AddRecipientAccount(itemId, ExchangeAccountType.Contact, accountName, displayName, email, false);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public int DeleteContact(int itemId, int accountId)
    {
        return DeleteRecipient(itemId, accountId, "DELETE_CONTACT", (exchange, account) => exchange.DeleteContact(account.AccountName));
    }

    /// <summary>
    /// Deletes a recipient at Exchange through delete and then its record.
    /// </summary>
    private int DeleteRecipient(int itemId, int accountId, string taskName, Action<ExchangeServerProxy, ExchangeAccount> delete)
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

        using (_taskManager.StartTask(TaskSource, taskName, account.DisplayName, itemId))
        {
            try
            {
                delete(GetExchangeServerForOrganization(org), account);
                _dataProvider.DeleteExchangeAccount(itemId, accountId);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Changes a recipient at Exchange through change, as a task, after the usual checks.
    /// </summary>
    private int ChangeRecipient(int itemId, int accountId, string taskName, Action<Organization, ExchangeServerProxy, ExchangeAccount> change)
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

        using (_taskManager.StartTask(TaskSource, taskName, account.DisplayName, itemId))
        {
            try
            {
                change(org, GetExchangeServerForOrganization(org), account);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public ExchangeContact GetContactGeneralSettings(int itemId, int accountId)
    {
        var (_, account, exchange) = GetMailboxContext(itemId, accountId);
        return exchange.GetContactGeneralSettings(account.AccountName);
    }

    /// <summary>
    /// Sets the contact at Exchange and keeps its display name and address in the record.
    /// </summary>
    public int SetContactGeneralSettings(int itemId, int accountId, string displayName, string emailAddress,
        bool hideAddressBook, string firstName, string initials, string lastName, string address, string city, string state
            , string zip, string country, string jobTitle, string company, string department, string office, string managerAccountName
            , string businessPhone, string fax, string homePhone, string mobilePhone
            , string pager, string webPage, string notes, int useMapiRichTextFormat)
    {
        return ChangeRecipient(itemId, accountId, "UPDATE_CONTACT_GENERAL", (org, exchange, account) =>
        {
            exchange.SetContactGeneralSettings(account.AccountName, displayName, emailAddress, hideAddressBook, firstName,
                initials, lastName, address, city, state, zip, country, jobTitle, company, department, office,
                managerAccountName, businessPhone, fax, homePhone, mobilePhone, pager, webPage, notes,
                useMapiRichTextFormat, org.DefaultDomain);

            account.DisplayName = displayName;
            account.PrimaryEmailAddress = emailAddress;
            UpdateAccount(account);
        });
    }

    public ExchangeContact GetContactMailFlowSettings(int itemId, int accountId)
    {
        var (_, account, exchange) = GetMailboxContext(itemId, accountId);
        return exchange.GetContactMailFlowSettings(account.AccountName);
    }

    public int SetContactMailFlowSettings(int itemId, int accountId, string[] acceptAccounts,
        string[] rejectAccounts, bool requireSenderAuthentication)
    {
        return ChangeRecipient(itemId, accountId, "UPDATE_CONTACT_MAILFLOW", (org, exchange, account) =>
            exchange.SetContactMailFlowSettings(account.AccountName, acceptAccounts, rejectAccounts, requireSenderAuthentication));
    }

    #endregion

    #region Distribution lists

    /// <summary>
    /// Creates the list name@domain managed by the given accounts and returns its account id.
    /// </summary>
    public int CreateDistributionList(int itemId, string displayName, string name,
        string domain, int[] managerId, ImportInfo importInfo = null)
    {
        int check = CheckOrganizationChange(itemId, out Organization org);
        if (check < 0)
        {
            return check;
        }

        string email = name + "@" + domain;
        using (_taskManager.StartTask(TaskSource, "CREATE_DISTR_LIST", displayName, itemId))
        {
            try
            {
                if (_dataProvider.ExchangeAccountEmailAddressExists(email))
                {
                    throw new BusinessErrorException(new BusinessError { Code = "EXCHANGE_EMAIL_ADDRESS_EXISTS", Message = $"The address {email} is already in use" });
                }

                string accountName = _organizationController.Value.BuildAccountNameEx(org, name);
                string[] managedBy = (managerId ?? new int[0])
                    .Select(id => GetAccount(itemId, id))
                    .Where(a => a != null)
                    .Select(a => a.AccountName)
                    .ToArray();

                GetExchangeServerForOrganization(org).CreateDistributionList(org.OrganizationId, org.DistinguishedName,
                    displayName, accountName, name, domain, managedBy, GetAddressLists(org), importInfo);

                int accountId = AddRecipientAccount(itemId, ExchangeAccountType.DistributionList, accountName, displayName, email, false);
                _dataProvider.AddExchangeAccountEmailAddress(accountId, email);
                return accountId;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public int DeleteDistributionList(int itemId, int accountId)
    {
        return DeleteRecipient(itemId, accountId, "DELETE_DISTR_LIST", (exchange, account) => exchange.DeleteDistributionList(account.AccountName));
    }

    public ExchangeDistributionList GetDistributionListGeneralSettings(int itemId, int accountId)
    {
        var (_, account, exchange) = GetMailboxContext(itemId, accountId);
        return exchange.GetDistributionListGeneralSettings(account.AccountName);
    }

    /// <summary>
    /// Sets the list's name, visibility, managers, members and notes at Exchange; the record keeps
    /// the display name and the list's location.
    /// </summary>
    public int SetDistributionListGeneralSettings(int itemId, int accountId, string displayName,
        bool hideAddressBook, string[] managerAccounts, string[] memberAccounts,
        string notes, int organizationLocationId)
    {
        return ChangeRecipient(itemId, accountId, "UPDATE_DISTR_LIST_GENERAL", (org, exchange, account) =>
        {
            exchange.SetDistributionListGeneralSettings(account.AccountName, displayName, hideAddressBook,
                GetAccountsByNames(itemId, managerAccounts), GetAccountsByNames(itemId, memberAccounts), notes,
                GetAddressLists(org));

            account.DisplayName = displayName;
            UpdateAccount(account);
            _dataProvider.SetExchangeAccountLocationId(accountId, organizationLocationId);
        });
    }

    public ExchangeDistributionList GetDistributionListMailFlowSettings(int itemId, int accountId)
    {
        var (_, account, exchange) = GetMailboxContext(itemId, accountId);
        return exchange.GetDistributionListMailFlowSettings(account.AccountName);
    }

    public int SetDistributionListMailFlowSettings(int itemId, int accountId,
        string[] acceptAccounts, string[] rejectAccounts, bool requireSenderAuthentication)
    {
        return ChangeRecipient(itemId, accountId, "UPDATE_DISTR_LIST_MAILFLOW", (org, exchange, account) =>
            exchange.SetDistributionListMailFlowSettings(account.AccountName, acceptAccounts, rejectAccounts,
                requireSenderAuthentication, GetAddressLists(org)));
    }

    public ExchangeEmailAddress[] GetDistributionListEmailAddresses(int itemId, int accountId)
    {
        return GetMailboxEmailAddresses(itemId, accountId);
    }

    public int AddDistributionListEmailAddress(int itemId, int accountId, string emailAddress)
    {
        return ChangeRecipient(itemId, accountId, "ADD_DISTR_LIST_ADDRESS", (org, exchange, account) =>
        {
            if (_dataProvider.ExchangeAccountEmailAddressExists(emailAddress))
            {
                throw new BusinessErrorException(new BusinessError { Code = "EXCHANGE_EMAIL_ADDRESS_EXISTS", Message = $"The address {emailAddress} is already in use" });
            }

            _dataProvider.AddExchangeAccountEmailAddress(accountId, emailAddress);
            exchange.SetDistributionListEmailAddresses(account.AccountName, GetRecipientAddresses(account), GetAddressLists(org));
        });
    }

    public int SetDistributionListPrimaryEmailAddress(int itemId, int accountId, string emailAddress)
    {
        return ChangeRecipient(itemId, accountId, "SET_PRIMARY_DISTR_LIST_ADDRESS", (org, exchange, account) =>
        {
            exchange.SetDistributionListPrimaryEmailAddress(account.AccountName, emailAddress, GetAddressLists(org));
            account.PrimaryEmailAddress = emailAddress;
            UpdateAccount(account);
        });
    }

    /// <summary>
    /// Removes the addresses from the record and Exchange; the primary address is kept.
    /// </summary>
    public int DeleteDistributionListEmailAddresses(int itemId, int accountId, string[] emailAddresses)
    {
        return ChangeRecipient(itemId, accountId, "DELETE_DISTR_LIST_ADDRESSES", (org, exchange, account) =>
        {
            DeleteAccountEmailAddresses(accountId, emailAddresses
                .Where(a => !string.Equals(a, account.PrimaryEmailAddress, StringComparison.OrdinalIgnoreCase))
                .ToArray());
            exchange.SetDistributionListEmailAddresses(account.AccountName, GetRecipientAddresses(account), GetAddressLists(org));
        });
    }

    /// <summary>
    /// The account's stored addresses with its primary address, each once.
    /// </summary>
    private string[] GetRecipientAddresses(ExchangeAccount account)
    {
        return GetAccountEmailAddresses(account.ItemId, account.AccountId)
            .Select(a => a.EmailAddress)
            .Append(account.PrimaryEmailAddress)
            .Where(a => !string.IsNullOrEmpty(a))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();
    }

    public ResultObject SetDistributionListPermissions(int itemId, int accountId,
        string[] sendAsAccounts, string[] sendOnBehalfAccounts)
    {
        var result = new ResultObject();
        try
        {
            int status = ChangeRecipient(itemId, accountId, "SET_DISTR_LIST_PERMISSIONS", (org, exchange, account) =>
                exchange.SetDistributionListPermissions(org.OrganizationId, account.AccountName, sendAsAccounts,
                    sendOnBehalfAccounts, GetAddressLists(org)));
            result.IsSuccess = status >= 0;
            if (status < 0)
            {
                result.AddError(status.ToString());
            }
        }
        catch (Exception ex)
        {
            result.AddError("SET_DISTR_LIST_PERMISSIONS", ex);
        }

        return result;
    }

    public ExchangeDistributionListResult GetDistributionListPermissions(int itemId, int accountId)
    {
        var result = new ExchangeDistributionListResult();
        try
        {
            var (org, account, exchange) = GetMailboxContext(itemId, accountId);
            result.Value = exchange.GetDistributionListPermissions(org.OrganizationId, account.AccountName);
            result.IsSuccess = true;
        }
        catch (Exception ex)
        {
            result.AddError("GET_DISTR_LIST_PERMISSIONS", ex);
        }

        return result;
    }

    /// <summary>
    /// The organization's lists that have the account among their members.
    /// </summary>
    public ExchangeAccount[] GetDistributionListsByMember(int itemId, int accountId)
    {
        ExchangeAccount member = GetAccount(itemId, accountId);
        if (member == null)
        {
            return new ExchangeAccount[0];
        }

        return GetAccounts(itemId, ExchangeAccountType.DistributionList, false)
            .Where(list => (GetDistributionListGeneralSettings(itemId, list.AccountId)?.MembersAccounts ?? new ExchangeAccount[0])
                .Any(m => string.Equals(m.AccountName, member.AccountName, StringComparison.OrdinalIgnoreCase)))
            .ToArray();
    }

    public int AddDistributionListMember(int itemId, string distributionListName, int memberId)
    {
        return ChangeDistributionListMembers(itemId, distributionListName, memberId, true);
    }

    public int DeleteDistributionListMember(int itemId, string distributionListName, int memberId)
    {
        return ChangeDistributionListMembers(itemId, distributionListName, memberId, false);
    }

    /// <summary>
    /// Reads the list's general settings and writes them back with the member added or removed.
    /// </summary>
    private int ChangeDistributionListMembers(int itemId, string distributionListName, int memberId, bool add)
    {
        ExchangeAccount list = GetAccountByAccountNameInOrg(itemId, distributionListName);
        ExchangeAccount member = GetAccount(itemId, memberId);
        if (list == null || member == null)
        {
            return -1;
        }

        return ChangeRecipient(itemId, list.AccountId, add ? "ADD_DISTR_LIST_MEMBER" : "DELETE_DISTR_LIST_MEMBER", (org, exchange, account) =>
        {
            ExchangeDistributionList settings = exchange.GetDistributionListGeneralSettings(account.AccountName);
            List<ExchangeAccount> members = (settings.MembersAccounts ?? new ExchangeAccount[0])
                .Where(m => !string.Equals(m.AccountName, member.AccountName, StringComparison.OrdinalIgnoreCase))
                .ToList();
            if (add)
            {
                members.Add(member);
            }

            exchange.SetDistributionListGeneralSettings(account.AccountName, settings.DisplayName, settings.HideFromAddressBook,
                settings.ManagerAccounts, members.ToArray(), settings.Notes, GetAddressLists(org));
        });
    }

    /// <summary>
    /// The organization's distribution lists without members, each with its managers and whether
    /// only authenticated senders may write to it.
    /// </summary>
    public List<ExchangeEmptyDistributionListModel> GetEmptyDistributionLists(int itemId)
    {
        var result = new List<ExchangeEmptyDistributionListModel>();
        foreach (ExchangeAccount list in GetAccounts(itemId, ExchangeAccountType.DistributionList, false))
        {
            ExchangeDistributionList settings = GetDistributionListGeneralSettings(itemId, list.AccountId);
            if (settings == null || (settings.MembersAccounts?.Length ?? 0) > 0)
            {
                continue;
            }

            ExchangeDistributionList mailFlow = GetDistributionListMailFlowSettings(itemId, list.AccountId);
            result.Add(new ExchangeEmptyDistributionListModel
            {
                DisplayName = list.DisplayName,
                PrimarySMTPAddress = list.PrimaryEmailAddress,
                ManagedBy = (settings.ManagerAccounts ?? new ExchangeAccount[0]).ToList(),
                ManagerAddedAsMember = false,
                RequireSenderAuthenticationEnabled = mailFlow?.RequireSenderAuthentication ?? false
            });
        }

        return result;
    }

    #endregion

    #region Public folders

    /// <summary>
    /// The path of a folder below the organization's root folder.
    /// </summary>
    private static string GetPublicFolderPath(Organization org, string parentFolder, string folderName)
    {
        string parent = string.IsNullOrEmpty(parentFolder) || parentFolder == "\\" ? string.Empty : "\\" + parentFolder.Trim('\\');
        return "\\" + org.OrganizationId + parent + "\\" + folderName;
    }

    /// <summary>
    /// Creates the folder under parentFolder (mail-enabled as name@domain when asked) and returns
    /// its account id.
    /// </summary>
    public int CreatePublicFolder(int itemId, string parentFolder, string folderName,
        bool mailEnabled, string name, string domain)
    {
        int check = CheckOrganizationChange(itemId, out Organization org);
        if (check < 0)
        {
            return check;
        }

        using (_taskManager.StartTask(TaskSource, "CREATE_PUBLIC_FOLDER", folderName, itemId))
        {
            try
            {
                string accountName = _organizationController.Value.BuildAccountNameEx(org, mailEnabled ? name : folderName);
                GetExchangeServerForOrganization(org).CreatePublicFolder(org.DistinguishedName, org.OrganizationId,
                    org.SecurityGroup, parentFolder, folderName, mailEnabled, accountName, name, domain);

                string email = mailEnabled ? name + "@" + domain : null;
                int accountId = AddRecipientAccount(itemId, ExchangeAccountType.PublicFolder, accountName,
                    GetPublicFolderPath(org, parentFolder, folderName), email, mailEnabled);
                if (mailEnabled)
                {
                    _dataProvider.AddExchangeAccountEmailAddress(accountId, email);
                }

                return accountId;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Deletes each folder; the first negative status stops and is returned.
    /// </summary>
    public int DeletePublicFolders(int itemId, int[] accountIds)
    {
        foreach (int accountId in accountIds ?? new int[0])
        {
            int result = DeletePublicFolder(itemId, accountId);
            if (result < 0)
            {
                return result;
            }
        }

        return 0;
    }

    public int DeletePublicFolder(int itemId, int accountId)
    {
        Organization org = GetOrganization(itemId);
        return DeleteRecipient(itemId, accountId, "DELETE_PUBLIC_FOLDER", (exchange, account) =>
            exchange.DeletePublicFolder(org.OrganizationId, account.DisplayName));
    }

    public int EnableMailPublicFolder(int itemId, int accountId, string name, string domain)
    {
        return ChangeRecipient(itemId, accountId, "ENABLE_MAIL_PUBLIC_FOLDER", (org, exchange, account) =>
        {
            exchange.EnableMailPublicFolder(org.OrganizationId, account.DisplayName, account.AccountName, name, domain);
            string email = name + "@" + domain;
            account.MailEnabledPublicFolder = true;
            account.PrimaryEmailAddress = email;
            UpdateAccount(account);
            _dataProvider.AddExchangeAccountEmailAddress(accountId, email);
        });
    }

    public int DisableMailPublicFolder(int itemId, int accountId)
    {
        return ChangeRecipient(itemId, accountId, "DISABLE_MAIL_PUBLIC_FOLDER", (org, exchange, account) =>
        {
            exchange.DisableMailPublicFolder(org.OrganizationId, account.DisplayName);
            _dataProvider.DeleteUserEmailAddresses(accountId, null);
            account.MailEnabledPublicFolder = false;
            account.PrimaryEmailAddress = null;
            UpdateAccount(account);
        });
    }

    public ExchangePublicFolder GetPublicFolderGeneralSettings(int itemId, int accountId)
    {
        var (org, account, exchange) = GetMailboxContext(itemId, accountId);
        return exchange.GetPublicFolderGeneralSettings(org.OrganizationId, account.DisplayName);
    }

    /// <summary>
    /// Renames the folder (its path keeps the parent) and sets its visibility and permissions.
    /// </summary>
    public int SetPublicFolderGeneralSettings(int itemId, int accountId, string newName,
        bool hideAddressBook, ExchangeAccount[] accounts)
    {
        return ChangeRecipient(itemId, accountId, "UPDATE_PUBLIC_FOLDER_GENERAL", (org, exchange, account) =>
        {
            exchange.SetPublicFolderGeneralSettings(org.OrganizationId, account.DisplayName, newName, hideAddressBook, accounts);

            string path = account.DisplayName;
            account.DisplayName = path.Substring(0, path.LastIndexOf('\\') + 1) + newName;
            UpdateAccount(account);
        });
    }

    public ExchangePublicFolder GetPublicFolderMailFlowSettings(int itemId, int accountId)
    {
        var (org, account, exchange) = GetMailboxContext(itemId, accountId);
        return exchange.GetPublicFolderMailFlowSettings(org.OrganizationId, account.DisplayName);
    }

    public int SetPublicFolderMailFlowSettings(int itemId, int accountId, string[] acceptAccounts,
        string[] rejectAccounts, bool requireSenderAuthentication)
    {
        return ChangeRecipient(itemId, accountId, "UPDATE_PUBLIC_FOLDER_MAILFLOW", (org, exchange, account) =>
            exchange.SetPublicFolderMailFlowSettings(org.OrganizationId, account.DisplayName, acceptAccounts,
                rejectAccounts, requireSenderAuthentication));
    }

    public ExchangeEmailAddress[] GetPublicFolderEmailAddresses(int itemId, int accountId)
    {
        return GetMailboxEmailAddresses(itemId, accountId);
    }

    public int AddPublicFolderEmailAddress(int itemId, int accountId, string emailAddress)
    {
        return ChangeRecipient(itemId, accountId, "ADD_PUBLIC_FOLDER_ADDRESS", (org, exchange, account) =>
        {
            if (_dataProvider.ExchangeAccountEmailAddressExists(emailAddress))
            {
                throw new BusinessErrorException(new BusinessError { Code = "EXCHANGE_EMAIL_ADDRESS_EXISTS", Message = $"The address {emailAddress} is already in use" });
            }

            _dataProvider.AddExchangeAccountEmailAddress(accountId, emailAddress);
            exchange.SetPublicFolderEmailAddresses(org.OrganizationId, account.DisplayName, GetRecipientAddresses(account));
        });
    }

    public int SetPublicFolderPrimaryEmailAddress(int itemId, int accountId, string emailAddress)
    {
        return ChangeRecipient(itemId, accountId, "SET_PRIMARY_PUBLIC_FOLDER_ADDRESS", (org, exchange, account) =>
        {
            exchange.SetPublicFolderPrimaryEmailAddress(org.OrganizationId, account.DisplayName, emailAddress);
            account.PrimaryEmailAddress = emailAddress;
            UpdateAccount(account);
        });
    }

    public int DeletePublicFolderEmailAddresses(int itemId, int accountId, string[] emailAddresses)
    {
        return ChangeRecipient(itemId, accountId, "DELETE_PUBLIC_FOLDER_ADDRESSES", (org, exchange, account) =>
        {
            DeleteAccountEmailAddresses(accountId, emailAddresses
                .Where(a => !string.Equals(a, account.PrimaryEmailAddress, StringComparison.OrdinalIgnoreCase))
                .ToArray());
            exchange.SetPublicFolderEmailAddresses(org.OrganizationId, account.DisplayName, GetRecipientAddresses(account));
        });
    }

    /// <summary>
    /// Creates the organization's root public folder at Exchange and returns what Exchange names
    /// it.
    /// </summary>
    public string CreateOrganizationRootPublicFolder(int itemId)
    {
        Organization org = GetOrganization(itemId);
        using (_taskManager.StartTask(TaskSource, "CREATE_ROOT_PUBLIC_FOLDER", org.Name, itemId))
        {
            try
            {
                return GetExchangeServerForOrganization(org).CreateOrganizationRootPublicFolder(org.OrganizationId,
                    org.DistinguishedName, org.SecurityGroup, org.DefaultDomain);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Points the organization's mailboxes at its public folder mailbox; the names Exchange answers
    /// are joined into one line.
    /// </summary>
    public string SetDefaultPublicFolderMailbox(int itemId)
    {
        Organization org = GetOrganization(itemId);
        using (_taskManager.StartTask(TaskSource, "SET_DEFAULT_PUBLIC_FOLDER_MAILBOX", org.Name, itemId))
        {
            try
            {
                string[] result = GetExchangeServerForOrganization(org).SetDefaultPublicFolderMailbox(org.OrganizationId,
                    org.OrganizationId, org.DistinguishedName);
                return result == null ? null : string.Join(Environment.NewLine, result);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    #endregion
}
