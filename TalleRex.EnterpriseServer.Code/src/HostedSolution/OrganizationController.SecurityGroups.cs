using System.Collections.Generic;
using System.Data;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.ResultObjects;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
using ExchangeAccount = TalleRex.Providers.Base.HostedSolution.ExchangeAccount;
using ExchangeAccountType = TalleRex.Providers.Base.HostedSolution.ExchangeAccountType;
using ExchangeAccountsPaged = TalleRex.Providers.Base.HostedSolution.ExchangeAccountsPaged;
using SyncGroupWithO365Result = TalleRex.Providers.Base.MicrosoftOnlineServices.SyncGroupWithO365Result;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>Security groups: kept in the organization's directory through the server agent and as accounts in the database.</summary>
public partial class OrganizationController
{
    /// <summary>The accountTypes parameter of the data provider's account searches: the numeric types, comma-separated (e.g. "1,5,7").</summary>
    public static string ToAccountTypesParameter(IEnumerable<ExchangeAccountType> types)
    {
        return string.Join(",", types.Select(t => ((int)t).ToString(global::System.Globalization.CultureInfo.InvariantCulture)));
    }

    public int CreateSecurityGroup(int itemId, string displayName, ImportInfo importInfo = null)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
        if (accountCheck < 0)
            return accountCheck;

        var org = GetOrganization(itemId);
        if (org == null)
            return -1;

        int packageCheck = _securityContext.CheckPackage(org.PackageId, DemandPackage.IsActive);
        if (packageCheck < 0)
            return packageCheck;

        using (_taskManager.StartTask(OrganizationTaskSource, "CREATE_SECURITY_GROUP", displayName, itemId))
        {
            try
            {
                // The directory name is made unique in the organization from the display name.
                var groupName = BuildAccountNameEx(org, displayName);
                GetOrganizationProxy(org.ServiceId).CreateSecurityGroup(org.OrganizationId, groupName);

                return _dataProvider.AddExchangeAccount(itemId, (int)ExchangeAccountType.SecurityGroup, groupName, displayName,
                    null, null, false, null, groupName, 0, null, null, null, null);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// The group's directory settings (its notes only, with notesOnly) completed from its database account; members are
    /// matched to the organization's accounts (the given ones, else looked up by account name), then to the given guest users.
    /// </summary>
    public OrganizationSecurityGroup GetSecurityGroupGeneralSettings(int itemId, int accountId, bool notesOnly = false, bool withLog = true, List<OrganizationUser> organizationAccounts = null, GuestUser[] guestUsers = null)
    {
        var task = withLog ? _taskManager.StartTask(OrganizationTaskSource, "GET_SECURITY_GROUP_SETTINGS", itemId) : null;
        try
        {
            var org = GetOrganization(itemId);
            if (org == null)
                return null;

            var account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
            if (account == null)
                return null;

            var group = GetOrganizationProxy(org.ServiceId).GetSecurityGroupGeneralSettings(account.AccountName, org.OrganizationId, notesOnly)
                ?? new OrganizationSecurityGroup();
            group.AccountId = account.AccountId;
            group.AccountName = account.AccountName;
            group.DisplayName = account.DisplayName;
            group.PrimaryEmailAddress = account.PrimaryEmailAddress;
            group.UserPrincipalName = account.UserPrincipalName;
            group.AzureObjectId = account.AzureObjectId;
            group.IsO365Account = account.IsO365Account;

            if (group.MembersAccounts != null)
            {
                var members = new List<ExchangeAccount>();
                foreach (var member in group.MembersAccounts)
                {
                    var orgAccount = organizationAccounts != null
                        ? organizationAccounts.FirstOrDefault(a => string.Equals(a.AccountName, member.AccountName, StringComparison.OrdinalIgnoreCase))
                        : GetAccountByAccountName(itemId, member.AccountName);
                    if (orgAccount != null)
                    {
                        member.AccountId = orgAccount.AccountId;
                        member.ItemId = orgAccount.ItemId;
                        member.AccountType = orgAccount.AccountType;
                        member.DisplayName = orgAccount.DisplayName;
                        member.PrimaryEmailAddress = orgAccount.PrimaryEmailAddress;
                        member.UserPrincipalName = orgAccount.UserPrincipalName;
                    }
                    else
                    {
                        var guest = guestUsers?.FirstOrDefault(g => string.Equals(g.UserPrincipalName, member.UserPrincipalName ?? member.AccountName, StringComparison.OrdinalIgnoreCase));
                        if (guest != null)
                        {
                            member.DisplayName = guest.DisplayName;
                            member.UserPrincipalName = guest.UserPrincipalName;
                            member.PrimaryEmailAddress = guest.EmailAddress;
                            member.AzureObjectId = guest.ObjectId.ToString();
                        }
                    }
                    members.Add(member);
                }
                group.MembersAccounts = members.ToArray();
            }
            return group;
        }
        catch (Exception ex)
        {
            if (task != null)
                throw _taskManager.WriteError(ex);
            throw;
        }
        finally
        {
            task?.Dispose();
        }
    }

    public int DeleteSecurityGroup(int itemId, int accountId)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
        if (accountCheck < 0)
            return accountCheck;

        var org = GetOrganization(itemId);
        if (org == null)
            return -1;

        using (_taskManager.StartTask(OrganizationTaskSource, "DELETE_SECURITY_GROUP", itemId))
        {
            try
            {
                var account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
                if (account == null)
                    return -1;

                GetOrganizationProxy(org.ServiceId).DeleteSecurityGroup(account.AccountName, org.OrganizationId);
                _dataProvider.DeleteExchangeAccount(itemId, accountId);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>Deletes the group's database account when the organization's directory no longer holds the group.</summary>
    public ResultObject RemoveSecurityGroupIfOrphaned(int itemId, ExchangeAccount securityGroup)
    {
        var result = new ResultObject { IsSuccess = true };
        try
        {
            var org = GetOrganization(itemId);
            if (org == null || securityGroup == null)
                return result;

            var directoryGroup = GetOrganizationProxy(org.ServiceId).GetSecurityGroupGeneralSettings(securityGroup.AccountName, org.OrganizationId, true);
            if (directoryGroup == null)
            {
                _dataProvider.DeleteExchangeAccount(itemId, securityGroup.AccountId);
                result.InfoMessages.Add($"Security group '{securityGroup.DisplayName}' was removed: the directory no longer holds it.");
            }
        }
        catch (Exception ex)
        {
            result.AddError("REMOVE_ORPHANED_SECURITY_GROUP", ex);
        }
        return result;
    }

    public int SetSecurityGroupGeneralSettings(int itemId, int accountId, string displayName, string[] memberAccounts, string notes, int organizationLocationId)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
        if (accountCheck < 0)
            return accountCheck;

        var org = GetOrganization(itemId);
        if (org == null)
            return -1;

        using (_taskManager.StartTask(OrganizationTaskSource, "UPDATE_SECURITY_GROUP_SETTINGS", displayName, itemId))
        {
            try
            {
                var account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
                if (account == null)
                    return -1;

                GetOrganizationProxy(org.ServiceId).SetSecurityGroupGeneralSettings(org.OrganizationId, account.AccountName, memberAccounts, notes);

                // A group has no mailbox: only its name, display name and status are kept.
                _dataProvider.UpdateExchangeAccount(accountId, account.AccountName, account.AccountType, displayName,
                    account.PrimaryEmailAddress, null, false, null, account.SamAccountName, 0, 0, account.SubscriberNumber, false,
                    account.AccountStatus, false, null, null, null, null, null, null, false);

                if (organizationLocationId > 0)
                    _dataProvider.SetExchangeAccountLocationId(accountId, organizationLocationId);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public ExchangeAccountsPaged GetOrganizationSecurityGroupsPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId)
    {
        var ds = _dataProvider.GetExchangeAccountsPaged(_securityContext.User.UserId, itemId,
            ToAccountTypesParameter(new[] { ExchangeAccountType.SecurityGroup, ExchangeAccountType.DefaultSecurityGroup }),
            filterColumn, filterValue, sortColumn, startRow, maximumRows, false, organizationLocationId);

        var groups = new List<ExchangeAccount>();
        ObjectUtils.FillCollectionFromDataView(groups, ds.Tables[1].DefaultView);
        return new ExchangeAccountsPaged
        {
            RecordsCount = (int)ds.Tables[0].Rows[0][0],
            PageItems = groups.ToArray()
        };
    }

    public int AddObjectToSecurityGroup(int itemId, int accountId, string groupName)
    {
        return AddObjectToSecurityGroup(itemId, accountId, groupName, false);
    }

    /// <summary>Adds the account to the group in the directory and, with addToEntraId, to the group in Entra ID.</summary>
    public int AddObjectToSecurityGroup(int itemId, int accountId, string groupName, bool addToEntraId)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
        if (accountCheck < 0)
            return accountCheck;

        var org = GetOrganization(itemId);
        if (org == null)
            return -1;

        using (_taskManager.StartTask(OrganizationTaskSource, "ADD_TO_SECURITY_GROUP", groupName, itemId))
        {
            try
            {
                var account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
                if (account == null)
                    return -1;

                GetOrganizationProxy(org.ServiceId).AddObjectToSecurityGroup(org.OrganizationId, account.AccountName, groupName);

                if (addToEntraId)
                {
                    var entraResult = _microsoftOnlineServicesController.Value.AddUserToGroup(itemId, groupName, accountId);
                    if (entraResult != null && !entraResult.IsSuccess)
                        _taskManager.WriteWarning($"'{account.DisplayName}' was not added to the Entra ID group '{groupName}': {string.Join(", ", entraResult.ErrorCodes)}");
                }
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public int DeleteObjectFromSecurityGroup(int itemId, int accountId, string groupName)
    {
        return DeleteObjectFromSecurityGroup(itemId, accountId, groupName, false);
    }

    /// <summary>Removes the account from the group in the directory and, with deleteFromEntraId, from the group in Entra ID.</summary>
    public int DeleteObjectFromSecurityGroup(int itemId, int accountId, string groupName, bool deleteFromEntraId)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
        if (accountCheck < 0)
            return accountCheck;

        var org = GetOrganization(itemId);
        if (org == null)
            return -1;

        using (_taskManager.StartTask(OrganizationTaskSource, "DELETE_FROM_SECURITY_GROUP", groupName, itemId))
        {
            try
            {
                var account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
                if (account == null)
                    return -1;

                GetOrganizationProxy(org.ServiceId).DeleteObjectFromSecurityGroup(org.OrganizationId, account.AccountName, groupName);

                if (deleteFromEntraId)
                {
                    var entraResult = _microsoftOnlineServicesController.Value.RemoveUserFromGroup(itemId, groupName, accountId);
                    if (entraResult != null && !entraResult.IsSuccess)
                        _taskManager.WriteWarning($"'{account.DisplayName}' was not removed from the Entra ID group '{groupName}': {string.Join(", ", entraResult.ErrorCodes)}");
                }
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// The organization's group accounts the account is a member of in the directory; with loadAdData each group's
    /// notes are read from the directory as well; with onlyO365Groups only groups synced with Microsoft 365.
    /// </summary>
    public ExchangeAccount[] GetSecurityGroupsByMember(int itemId, int accountId, bool loadAdData, bool onlyO365Groups = false)
    {
        var org = GetOrganization(itemId);
        if (org == null)
            return Array.Empty<ExchangeAccount>();

        var account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
        if (account == null)
            return Array.Empty<ExchangeAccount>();

        var proxy = GetOrganizationProxy(org.ServiceId);
        var groupNames = proxy.GetSecurityGroupsByMember(account.AccountName, org.DistinguishedName) ?? Array.Empty<string>();

        var groups = new List<ExchangeAccount>();
        foreach (var groupName in groupNames)
        {
            var group = ObjectUtils.FillObjectFromDataReader<ExchangeAccount>(_dataProvider.GetExchangeAccountByAccountName(itemId, groupName));
            if (group == null || (onlyO365Groups && !group.IsO365Account))
                continue;

            if (loadAdData)
                group.Notes = proxy.GetSecurityGroupGeneralSettings(group.AccountName, org.OrganizationId, true)?.Notes;
            groups.Add(group);
        }
        return groups.ToArray();
    }

    public ExchangeAccount[] GetSecurityGroupsByMemberFast(int itemId, int accountId, bool onlyO365Groups = false)
    {
        return GetSecurityGroupsByMember(itemId, accountId, false, onlyO365Groups);
    }

    /// <summary>
    /// The organization's security groups and their members as an Excel workbook, one row per member (a group without
    /// members has one row of its own); null when the report could not be made.
    /// </summary>
    public byte[] GenerateSecurityGroupReport(int itemId)
    {
        using (_taskManager.StartTask(OrganizationTaskSource, "GENERATE_SECURITY_GROUP_REPORT", itemId))
        {
            try
            {
                var organizationAccounts = GetOrganizationAccounts(itemId);
                var columnNames = new[] { "Security Group", "Member", "Member Account", "Member E-mail" };
                var columns = columnNames.Select(n => new Reports.ExcelSheetColumn { Name = n, Width = 40 }).ToList();

                foreach (var group in GetOrganizationSecurityGroupsPaged(itemId, null, null, nameof(ExchangeAccount.DisplayName), 0, int.MaxValue, -1).PageItems)
                {
                    var members = GetSecurityGroupGeneralSettings(itemId, group.AccountId, false, false, organizationAccounts)?.MembersAccounts;
                    if (members == null || members.Length == 0)
                    {
                        AddReportRow(columns, group.DisplayName, null, null, null);
                        continue;
                    }
                    foreach (var member in members)
                        AddReportRow(columns, group.DisplayName, member.DisplayName, member.AccountName, member.PrimaryEmailAddress);
                }

                var generator = new Reports.ExcelReportGenerator(new[] { new Reports.ExcelSheetReportData { Name = "Security Groups", Columns = columns } });
                return generator.Generate().ToArray();
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                return null;
            }
        }
    }

    private static void AddReportRow(List<Reports.ExcelSheetColumn> columns, params string[] values)
    {
        for (int i = 0; i < columns.Count; i++)
            columns[i].Values.Add(values[i]);
    }

    /// <summary>
    /// Makes the directory group's Microsoft 365 members those of its Entra ID group: Entra ID members it lacks are added,
    /// its Microsoft 365 members the Entra ID group lacks are removed (members matched by account id).
    /// </summary>
    public SyncGroupWithO365Result SyncEntraIdGroupWithAdGroupMembers(int itemId, OrganizationSecurityGroup groupAccount, ExchangeAccount[] entraIdGroupMembers, ExchangeAccount[] adGroupO365Members)
    {
        var result = new SyncGroupWithO365Result { AzureObjectId = groupAccount.AzureObjectId };
        var entraIds = (entraIdGroupMembers ?? Array.Empty<ExchangeAccount>()).Where(m => m.AccountId > 0).ToList();
        var adIds = (adGroupO365Members ?? Array.Empty<ExchangeAccount>()).Where(m => m.AccountId > 0).ToList();

        foreach (var member in entraIds.Where(e => adIds.All(a => a.AccountId != e.AccountId)))
        {
            var code = AddObjectToSecurityGroup(itemId, member.AccountId, groupAccount.AccountName);
            result.ResultMessages.Add(code < 0
                ? $"'{member.UserPrincipalName}' was not added to '{groupAccount.DisplayName}' (error {code})."
                : $"'{member.UserPrincipalName}' was added to '{groupAccount.DisplayName}'.");
        }

        foreach (var member in adIds.Where(a => entraIds.All(e => e.AccountId != a.AccountId)))
        {
            var code = DeleteObjectFromSecurityGroup(itemId, member.AccountId, groupAccount.AccountName);
            result.ResultMessages.Add(code < 0
                ? $"'{member.UserPrincipalName}' was not removed from '{groupAccount.DisplayName}' (error {code})."
                : $"'{member.UserPrincipalName}' was removed from '{groupAccount.DisplayName}'.");
        }
        return result;
    }
}
