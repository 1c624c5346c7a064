using System.Collections.Generic;
using System.Data;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
using ExchangeAccount = TalleRex.Providers.Base.HostedSolution.ExchangeAccount;
using ExchangeAccountType = TalleRex.Providers.Base.HostedSolution.ExchangeAccountType;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>
/// Deleted users, the password filter's change notices and the security compliance baseline policy states
/// (table SecurityComplianceBaselinePolicySettingState).
/// </summary>
public partial class OrganizationController
{
    /// <summary>The organization's deleted-user accounts.</summary>
    public List<OrganizationUser> GetOrganizationAllDeletedUsers(int itemId)
    {
        return ObjectUtils.CreateListFromDataReader<OrganizationUser>(_dataProvider.SearchExchangeAccountsByTypes(_securityContext.User.UserId, itemId,
            ToAccountTypesParameter(new[] { ExchangeAccountType.DeletedUser }), null, null, null));
    }

    /// <summary>
    /// The organization's directory reported a password change (password filter): the password goes on to the
    /// account's Microsoft 365 user when the organization syncs passwords; a failed change is queued for the
    /// password-change task when addToTaskOnFail.
    /// </summary>
    public void PasswordChangeNotify(string samAccountName, string password, bool addToTaskOnFail = false)
    {
        using (_taskManager.StartTask(OrganizationTaskSource, "PASSWORD_CHANGE_NOTIFY", samAccountName))
        {
            var account = ObjectUtils.FillObjectFromDataReader<ExchangeAccount>(_dataProvider.GetExchangeAccountByAccountNameWoId(samAccountName));
            if (account == null)
            {
                _taskManager.Write("Account not found");
                return;
            }

            if (!account.IsO365Account || GetOrganizationO365Settings(account.ItemId)?.SyncPasswords != true)
            {
                _taskManager.Write("Password sync is off for this account");
                return;
            }

            var result = _microsoftOnlineServicesController.Value.SetO365CustomerPassword(account.ItemId, account.UserPrincipalName, password, account.AzureObjectId, true);
            if (!result.IsSuccess && addToTaskOnFail)
            {
                _dataProvider.AddExchangeAccountsPasswordChangeRequest(account.ItemId, account.AccountId, password);
                _taskManager.WriteWarning("The password was not set in Microsoft 365; the change is queued");
            }
        }
    }

    public int AddSecurityComplianceBaselinePolicySettingState(SecurityComplianceBaselinePolicySettingState securityComplianceBaselinePolicySettingState)
    {
        using var db = _dbContextFactory.Value.Create();
        var entity = new SecurityComplianceBaselinePolicySettingStateEntity();
        CopyBaselinePolicySettingState(securityComplianceBaselinePolicySettingState, entity);
        db.SecurityComplianceBaselinePolicySettingState.Add(entity);
        db.SaveChanges();
        return entity.Id;
    }

    public void UpdateSecurityComplianceBaselinePolicySettingState(SecurityComplianceBaselinePolicySettingState securityComplianceBaselinePolicySettingState)
    {
        using var db = _dbContextFactory.Value.Create();
        var entity = db.SecurityComplianceBaselinePolicySettingState.FirstOrDefault(s => s.Id == securityComplianceBaselinePolicySettingState.Id);
        if (entity == null)
            return;

        CopyBaselinePolicySettingState(securityComplianceBaselinePolicySettingState, entity);
        db.SaveChanges();
    }

    public IEnumerable<SecurityComplianceBaselinePolicySettingState> GetSecurityComplianceBaselinePolicySettingsState(int itemId)
    {
        using var db = _dbContextFactory.Value.Create();
        return db.SecurityComplianceBaselinePolicySettingState.AsNoTracking().Where(s => s.ItemId == itemId).ToList()
            .Select(e => new SecurityComplianceBaselinePolicySettingState
            {
                Id = e.Id,
                ItemId = e.ItemId,
                SettingId = (SecurityComplianceBaselinePolicySetting)e.SettingId,
                IsMatch = e.IsMatch,
                IsAutoRemediation = e.IsAutoRemediation,
                LastResolveDate = e.LastResolveDate,
                UpdatedDate = e.UpdatedDate,
                CurrentValue = e.CurrentValue,
                ExpectedValue = e.ExpectedValue
            }).ToList();
    }

    private static void CopyBaselinePolicySettingState(SecurityComplianceBaselinePolicySettingState s, SecurityComplianceBaselinePolicySettingStateEntity e)
    {
        e.ItemId = s.ItemId;
        e.SettingId = (byte)s.SettingId;
        e.IsMatch = s.IsMatch;
        e.IsAutoRemediation = s.IsAutoRemediation;
        e.LastResolveDate = s.LastResolveDate;
        e.UpdatedDate = s.UpdatedDate;
        e.CurrentValue = s.CurrentValue;
        e.ExpectedValue = s.ExpectedValue;
    }
}
