using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution.Models;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half: the accounts' stored properties, migration destinations,
// service levels and the walks over organizations.
public partial class OrganizationController
{
    #region Account properties

    public void AddOrUpdateOrganizationUserProperty(int accountId, UserProperty property, DateTime? value)
    {
        // A null date clears the property.
        SaveOrganizationUserProperty(accountId, property, value.HasValue ? new OrganizationUserProperty(accountId, property, value.Value, _systemController) : null);
    }

    public void AddOrUpdateOrganizationUserProperty(int accountId, UserProperty property, string value)
    {
        SaveOrganizationUserProperty(accountId, property, value == null ? null : new OrganizationUserProperty(accountId, property, value, _systemController));
    }

    public DateTime? GetOrganizationUserDateProperty(int accountId, UserProperty property)
    {
        var stored = ReadOrganizationUserProperty(accountId, property);
        return stored == null ? null : stored.DateValue.Value;
    }

    public string GetOrganizationUserStringProperty(int accountId, UserProperty property)
    {
        return ReadOrganizationUserProperty(accountId, property)?.Value.Value;
    }

    private OrganizationUserProperty ReadOrganizationUserProperty(int accountId, UserProperty property)
    {
        using var db = _dbContextFactory.Value.Create();
        var row = db.OrganizationUserProperties.FirstOrDefault(p => p.AccountId == accountId && p.Property == (int)property);
        if (row == null)
            return null;
        var stored = new OrganizationUserProperty { Id = row.Id, AccountId = row.AccountId, Property = (UserProperty)row.Property, Type = (UserPropertyType)row.Type, ValueEncrypted = row.ValueEncrypted };
        stored.SetSystemController(_systemController);
        return stored;
    }

    private void SaveOrganizationUserProperty(int accountId, UserProperty property, OrganizationUserProperty value)
    {
        using var db = _dbContextFactory.Value.Create();
        var row = db.OrganizationUserProperties.FirstOrDefault(p => p.AccountId == accountId && p.Property == (int)property);
        if (value == null)
        {
            if (row != null)
                db.OrganizationUserProperties.Remove(row);
        }
        else
        {
            if (row == null)
            {
                row = new OrganizationUserPropertiesEntity { AccountId = accountId, Property = (int)property };
                db.OrganizationUserProperties.Add(row);
            }
            row.Type = (int)value.Type;
            row.ValueEncrypted = value.ValueEncrypted;
        }
        db.SaveChanges();
    }

    #endregion

    #region Migration destination

    public void SetMigrationDestinationAccountId(int accountId, int? destinationAccountId)
    {
        using var db = _dbContextFactory.Value.Create();
        var account = db.ExchangeAccounts.FirstOrDefault(a => a.AccountID == accountId);
        if (account == null)
            return;
        account.MigrationDestinationAccountId = destinationAccountId;
        db.SaveChanges();
    }

    public int? GetMigrationDestinationAccountId(int accountId)
    {
        using var db = _dbContextFactory.Value.Create();
        return db.ExchangeAccounts.Where(a => a.AccountID == accountId).Select(a => a.MigrationDestinationAccountId).FirstOrDefault();
    }

    public string GetMigrationDestinationUpn(int accountId)
    {
        var destinationAccountId = GetMigrationDestinationAccountId(accountId);
        if (!destinationAccountId.HasValue)
            return null;
        // The stored principal names are encrypted; the data provider's procedure reads them in clear.
        return ObjectUtils.FillObjectFromDataReader<OrganizationUser>(_dataProvider.GetExchangeAccountById(destinationAccountId.Value))?.UserPrincipalName;
    }

    public bool IsMigrationDestinationOfOrganization(int orgItemId, int destinationAccountId)
    {
        using var db = _dbContextFactory.Value.Create();
        return db.ExchangeAccounts.Any(a => a.ItemID == orgItemId && a.MigrationDestinationAccountId == destinationAccountId);
    }

    #endregion

    #region Service levels and policies

    public int SetUserServiceLevel(int itemId, int accountId, int levelId)
    {
        var account = GetAccount(itemId, accountId);
        if (account == null)
            return -1;
        _dataProvider.UpdateExchangeAccountServiceLevelSettings(accountId, levelId);
        return 0;
    }

    public UserSettings GetHostedOrganizationPolicy(int userId)
    {
        return _userController.Value.GetUserSettings(userId, UserSettings.HOSTED_ORGANIZATION_PASSWORD_POLICY);
    }

    #endregion

    #region Walks over organizations

    public void ProcessActionForAllOrganizations(int userId, Action<int, int> action)
    {
        // The action gets each organization of the user's spaces and the owner of the
        // organization's own space, which can be a sub-space of the one walked.
        foreach (var space in _packageController.Value.GetMyPackages(userId))
        {
            foreach (var org in GetOrganizations(space.PackageId, true))
            {
                action(org.Id, _packageController.Value.GetPackage(org.PackageId).UserId);
            }
        }
    }

    public DataSet GetRawOrganizationsPaged(int packageId, bool recursive, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
    {
        return _packageController.Value.GetRawPackageItemsPaged(packageId, typeof(Organization), recursive, filterColumn, filterValue, sortColumn, startRow, maximumRows);
    }

    public List<Organization> GetOrganizationsDevices()
    {
        // The organizations that devices are registered to (Device.ItemID).
        using var db = _dbContextFactory.Value.Create();
        var itemIds = db.Device.Where(d => d.ItemID != null).Select(d => d.ItemID.Value).Distinct().ToList();
        return itemIds.Select(GetOrganization).Where(org => org != null).ToList();
    }

    public List<Organization> GetOrganizationsByServiceId(int serviceId)
    {
        return _packageController.Value.GetServiceItems(serviceId).OfType<Organization>().ToList();
    }

    #endregion
}
