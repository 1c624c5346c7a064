using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.PendingActiveUserRequests;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using ExchangeAccountArchive = TalleRex.Providers.Base.HostedSolution.ExchangeAccountArchive;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>Mailbox archives as the database keeps them, and the automation integration policy of the organization's owner.</summary>
public partial class OrganizationController
{
    #region Mailbox archives (database)

    public ExchangeAccountArchive[] GetExchangeAccountArchives(int accountId)
    {
        return ObjectUtils.CreateListFromDataReader<ExchangeAccountArchive>(_dataProvider.GetExchangeAccountArchives(accountId)).ToArray();
    }

    /// <summary>The account's archives, only when the account belongs to the organization.</summary>
    public List<ExchangeAccountArchive> GetExchangeAccountArchives(int itemId, int accountId)
    {
        var account = GetAccountById(accountId);
        if (account == null || account.ItemId != itemId)
            return new List<ExchangeAccountArchive>();

        return GetExchangeAccountArchives(accountId).ToList();
    }

    public long AddExchangeAccountArchive(ExchangeAccountArchive archive)
    {
        return _dataProvider.AddExchangeAccountArchive(archive.AccountId, archive.Name, archive.ArchivePath, archive.Date, archive.Type, archive.Size);
    }

    public void RemoveExchangeAccountArchiveFromDb(int accountId, int archiveId)
    {
        _dataProvider.RemoveExchangeAccountArchive(accountId, archiveId);
    }

    #endregion

    #region Automation integration policy

    /// <summary>Whether requests of that type for the organization are approved at once: the owner's automation integration policy.</summary>
    public bool GetOrganizationAutomationIntegrationAutoApproveSettings(int orgId, ActiveUserRequestType requestType)
    {
        var org = GetOrganization(orgId);
        if (org == null)
            return false;

        var package = _packageController.Value.GetPackage(org.PackageId);
        if (package == null)
            return false;

        var settings = _userController.Value.GetUserSettings(package.UserId, UserSettings.USER_AUTOMATION_INTEGRATION_POLICY);
        var key = requestType switch
        {
            ActiveUserRequestType.CreateUser => UserSettings.USER_AUTOMATION_INTEGRATION_POLICY_AUTO_APPROVE_CREATE_USER,
            ActiveUserRequestType.UpdateUser => UserSettings.USER_AUTOMATION_INTEGRATION_POLICY_AUTO_APPROVE_UPDATE_USER,
            _ => UserSettings.USER_AUTOMATION_INTEGRATION_POLICY_AUTO_APPROVE_DISABLE_USER
        };
        return EsCodeCommonUtils.ParseBool(settings?[key]);
    }

    #endregion
}
