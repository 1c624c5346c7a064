using System.Collections.Generic;
using System.Data;
using TalleRex.EnterpriseServer.Base.AutomationIntegration;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Tasks;
using OrganizationLocation = TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationLocation;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>Organization locations, e-mail signatures, account lookups and the automation lookups.</summary>
public partial class OrganizationController
{
    #region Locations

    public OrganizationLocation GetOrganizationLocation(int itemId, int id)
    {
        return GetOrganizationLocationFast(id);
    }

    public OrganizationLocation GetOrganizationLocationFast(int id)
    {
        return ObjectUtils.FillObjectFromDataReader<OrganizationLocation>(_dataProvider.GetOrganizationLocation(id));
    }

    public OrganizationLocation GetDefaultLocationByUserId(int userId)
    {
        return _dataProvider.GetDefaultLocationByUserId(userId);
    }

    public List<OrganizationLocation> GetOrganizationLocations(int itemId)
    {
        return GetOrganizationLocationsFromDb(itemId);
    }

    /// <summary>The organization's locations; with withDefault, its default location first when the list lacks it.</summary>
    public List<OrganizationLocation> GetOrganizationLocationsFromDb(int itemId, bool withDefault = true)
    {
        var locations = GetOrganizationLocationsFromDbOnly(itemId);
        if (withDefault)
        {
            var defaultLocation = _dataProvider.GetDefaultLocation(itemId);
            if (defaultLocation != null && locations.All(l => l.Id != defaultLocation.Id))
                locations.Insert(0, defaultLocation);
        }
        return locations;
    }

    public List<OrganizationLocation> GetOrganizationLocationsFromDbOnly(int itemId)
    {
        return ObjectUtils.CreateListFromDataReader<OrganizationLocation>(_dataProvider.GetOrganizationLocations(_securityContext.User.UserId, itemId));
    }

    public List<OrganizationLocation> GetPeerAvailableOrganizationLocations(int peerUserId)
    {
        return _dataProvider.GetPeerAvailableOrganizationLocations(peerUserId);
    }

    public int AddOrganizationLocation(int itemId, OrganizationLocation location)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
        if (accountCheck < 0)
            return accountCheck;

        using (_taskManager.StartTask(OrganizationTaskSource, "ADD_ORGANIZATION_LOCATION", location.LocationName, itemId))
        {
            try
            {
                location.ItemId = itemId;
                location.Id = _dataProvider.AddOrganizationLocation(itemId, location);
                return location.Id;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Stores the location; when its users' address is to follow (UpdateAddressOfAllAssociatedLocationUsers) and the
    /// location is not the one just added, their location info is updated in the background.
    /// </summary>
    public int UpdateOrganizationLocation(int itemId, OrganizationLocation location, bool fromAddNew = false)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
        if (accountCheck < 0)
            return accountCheck;

        using (_taskManager.StartTask(OrganizationTaskSource, "UPDATE_ORGANIZATION_LOCATION", location.LocationName, itemId))
        {
            try
            {
                var oldLocation = GetOrganizationLocationFast(location.Id);
                _dataProvider.UpdateOrganizationLocation(itemId, location);

                if (!fromAddNew && location.UpdateAddressOfAllAssociatedLocationUsers)
                    UpdateActiveUsersOrgLocationInfoBackgroundTask(itemId, location, oldLocation);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public Task<int> DeleteOrganizationLocation(int itemId, int id)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
        if (accountCheck < 0)
            return Task.FromResult(accountCheck);

        using (_taskManager.StartTask(OrganizationTaskSource, "DELETE_ORGANIZATION_LOCATION", id, itemId))
        {
            try
            {
                _dataProvider.DeleteOrganizationLocation(id);
                return Task.FromResult(0);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>A null location id clears the account's location (stored as 0).</summary>
    public int SetExchangeAccountLocationId(int itemId, int accountId, int? newOrganizationLocationId)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
        if (accountCheck < 0)
            return accountCheck;

        _dataProvider.SetExchangeAccountLocationId(accountId, newOrganizationLocationId ?? 0);
        return 0;
    }

    public int GetExchangeAccountLocationId(int itemId, int AccountID)
    {
        return _dataProvider.GetExchangeAccountLocationId(AccountID);
    }

    #endregion

    #region E-mail signatures

    public List<EmailSignature> GetOrganizationEmailSignatures(int itemId)
    {
        return ObjectUtils.CreateListFromDataReader<EmailSignature>(_dataProvider.GetOrganizationEmailSignatures(itemId));
    }

    public EmailSignature GetEmailSignatureById(int id)
    {
        return ObjectUtils.FillObjectFromDataReader<EmailSignature>(_dataProvider.GetEmailSignatureById(id));
    }

    public void AddEmailSignature(EmailSignature signature)
    {
        if (_securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive) < 0)
            return;

        _dataProvider.AddEmailSignature(signature);
    }

    public void UpdateEmailSignature(EmailSignature signature)
    {
        if (_securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive) < 0)
            return;

        _dataProvider.UpdateEmailSignature(signature);
    }

    /// <summary>Deletes the signature only when it belongs to the organization.</summary>
    public void DeleteEmailSignature(int signatureId, int itemId)
    {
        if (_securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive) < 0)
            return;

        var signature = GetEmailSignatureById(signatureId);
        if (signature == null || signature.ItemID != itemId)
            return;

        _dataProvider.DeleteEmailSignature(signatureId);
    }

    public void UpdateOrganizationUsersSignatures(int itemId, bool isSetupToDefault = false)
    {
        _exchangeServerController.Value.UpdateOrganizationEmailSignatures(itemId, isSetupToDefault);
    }

    /// <summary>Writes the account's stored signature to its mailbox again.</summary>
    public void UpdateExchangeAccountEmailSignature(int accountId, int itemId)
    {
        var signatureId = _dataProvider.GetExchangeAccountEmailSignatureId(accountId);
        _exchangeServerController.Value.SetExchangeAccountEmailSignature(accountId, signatureId, itemId, false);
    }

    /// <summary>Sets the account's signature (null: none) in the database and on its mailbox.</summary>
    public void SetExchangeAccountEmailSignature(int accountId, int? signatureId)
    {
        var account = GetAccountById(accountId);
        if (account == null)
            return;

        _exchangeServerController.Value.SetExchangeAccountEmailSignature(accountId, signatureId ?? 0, account.ItemId);
    }

    #endregion

    #region Accounts

    public OrganizationUser GetAccountById(int id)
    {
        return ObjectUtils.FillObjectFromDataReader<OrganizationUser>(_dataProvider.GetExchangeAccountById(id));
    }

    public OrganizationUser GetAccountByIdForActor(int actorId, int id)
    {
        return ObjectUtils.FillObjectFromDataReader<OrganizationUser>(_dataProvider.GetExchangeAccountByIdForActor(actorId, id));
    }

    /// <summary>The account with that e-mail address in any organization (item 0).</summary>
    public OrganizationUser GetAccountByEmail(string email)
    {
        if (string.IsNullOrWhiteSpace(email))
            return null;

        return ObjectUtils.FillObjectFromDataReader<OrganizationUser>(_dataProvider.GetExchangeAccountByEmail(0, email));
    }

    public Organization[] GetAllOrganizationsForActor(int actorId)
    {
        return _packageController.Value.CreateServiceItemsList(_dataProvider.GetAllOrganizationsForActor(actorId), 0).OfType<Organization>().ToArray();
    }

    #endregion

    #region Automation lookups

    public List<LookupItem<int>> GetOrganizationsLookup()
    {
        return GetAllOrganizationsForActor(_securityContext.User.UserId)
            .Select(o => new LookupItem<int> { Id = o.Id, Name = o.Name })
            .ToList();
    }

    public List<LookupItem<int>> GetLocationsLookup(int orgId)
    {
        return GetOrganizationLocationsFromDb(orgId)
            .Select(l => new LookupItem<int> { Id = l.Id, Name = l.LocationName })
            .ToList();
    }

    public List<LookupItem<int>> GetServiceLevelsLookup(int orgId)
    {
        var org = GetOrganization(orgId);
        var cntx = org == null ? null : _packageController.Value.GetPackageContext(org.PackageId);
        return GetSupportServiceLevels()
            .Where(l => cntx == null || (cntx.Quotas.ContainsKey("ServiceLevel." + l.LevelName) && cntx.Quotas["ServiceLevel." + l.LevelName].QuotaAllocatedValue != 0))
            .Select(l => new LookupItem<int> { Id = l.LevelId, Name = l.LevelName })
            .ToList();
    }

    public List<LookupItem<int>> GetEmailSignaturesLookup(int orgId)
    {
        return GetOrganizationEmailSignatures(orgId)
            .Select(s => new LookupItem<int> { Id = s.ID, Name = s.Name })
            .ToList();
    }

    #endregion
}
