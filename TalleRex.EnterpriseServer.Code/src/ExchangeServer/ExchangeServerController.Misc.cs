using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.SbrAgent;

namespace TalleRex.EnterpriseServer.Code.ExchangeServer;

/// <summary>
/// Sender based routing (its transport agent on an Exchange service and the route of a domain),
/// deleting an organization's Exchange objects, and smaller lookups.
/// </summary>
public partial class ExchangeServerController
{
    #region Sender based routing

    public SenderBasedRoute GetSbrForDomain(int domainId)
    {
        return ObjectUtils.FillObjectFromDataReader<SenderBasedRoute>(_dataProvider.GetSenderBasedRoutingForDomain(domainId));
    }

    /// <summary>
    /// Whether the service's Exchange has the sender based routing transport agent.
    /// </summary>
    public bool IsSbrInstalled(int exchangeServiceId)
    {
        TransportAgent agent = GetExchangeServer(exchangeServiceId, 0).GetSbrTransportAgent();
        return agent != null;
    }

    /// <summary>
    /// Copies the routing agent to the service's Exchange, points it at the enterprise server
    /// (address, key, log level, refresh interval), installs and enables it and restarts the
    /// transport service.
    /// </summary>
    public void InstallSbrDll(int exchangeServiceId, string esUrl, string apiKey, int logLevel, int refreshInterval)
    {
        using (_taskManager.StartTask(TaskSource, "INSTALL_SBR_AGENT", exchangeServiceId))
        {
            try
            {
                ExchangeServerProxy exchange = GetExchangeServer(exchangeServiceId, 0);
                exchange.CopySbrDll();
                exchange.EditSbrConfig(esUrl, apiKey, logLevel, refreshInterval);
                exchange.InstallTransportAgent();
                exchange.EnableTransportAgent();
                exchange.RestartExchangeTransport();
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public void UninstallSbrDll(int exchangeServiceId)
    {
        using (_taskManager.StartTask(TaskSource, "UNINSTALL_SBR_AGENT", exchangeServiceId))
        {
            try
            {
                ExchangeServerProxy exchange = GetExchangeServer(exchangeServiceId, 0);
                exchange.DisableTransportAgent();
                exchange.UninstallTransportAgent();
                exchange.RestartExchangeTransport();
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public string[] GetSbrAddresses(int exchangeServiceId)
    {
        return GetExchangeServer(exchangeServiceId, 0).GetSbrAddresses();
    }

    #endregion

    #region Organization

    /// <summary>
    /// Removes the organization's Exchange objects (address lists, address book, policy, group and
    /// accepted domains) and its Exchange record; the organization item itself stays.
    /// </summary>
    public int DeleteOrganization(int itemId)
    {
        int check = CheckOrganizationChange(itemId, out Organization org);
        if (check < 0)
        {
            return check;
        }

        using (_taskManager.StartTask(TaskSource, "DELETE_ORGANIZATION", org.Name, itemId))
        {
            try
            {
                bool deleted = GetExchangeServerForOrganization(org).DeleteOrganization(org.OrganizationId, org.DistinguishedName,
                    org.GlobalAddressList, org.AddressList, org.RoomsAddressList, org.OfflineAddressBook, org.SecurityGroup,
                    org.AddressBookPolicy, GetOrganizationDomains(itemId));
                if (!deleted)
                {
                    _taskManager.WriteError("Exchange did not delete organization {0}", org.OrganizationId);
                    return -1;
                }

                _dataProvider.DeleteExchangeOrganization(itemId);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// The organization of the device with the Guid; null for an unknown or deleted device, or one
    /// in no organization.
    /// </summary>
    public Organization GetOrganizationByDeviceGuid(Guid deviceGuid)
    {
        using var dbContext = _dbContextFactory.Create();
        DeviceEntity device = dbContext.Device.FirstOrDefault(d => d.Guid == deviceGuid && !d.Deleted);
        return device?.ItemID == null ? null : GetOrganization(device.ItemID.Value);
    }

    /// <summary>
    /// The Exchange organizations that have at least one remote desktop collection.
    /// </summary>
    public List<ExchangeOrganizationExt> GetExchangeOrganizationsWithRdsCollection()
    {
        return GetAllExchangeOrganizations()
            .Where(org => _dataProvider.GetOrganizationRdsCollectionsCount(org.ItemId) > 0)
            .ToList();
    }

    #endregion

    #region Mailbox manager and report values

    /// <summary>
    /// Allows (pmmAllowed) or withdraws one action of the mailbox's manager in the account's
    /// record.
    /// </summary>
    public int SetMailboxManagerSettings(int itemId, int accountId, bool pmmAllowed, MailboxManagerActions action)
    {
        int check = CheckOrganizationChange(itemId, out _);
        if (check < 0)
        {
            return check;
        }

        ExchangeAccount account = GetAccount(itemId, accountId);
        if (account == null)
        {
            return -1;
        }

        account.MailboxManagerActions = pmmAllowed
            ? account.MailboxManagerActions | action
            : account.MailboxManagerActions & ~action;
        UpdateAccount(account);
        return 0;
    }

    /// <summary>
    /// The latest sign-in any of the directory's entries or Exchange knows for the user.
    /// </summary>
    public DateTime CalculateLastLoginTimeAd(OrganizationUserExtra[] usersWithLastLoginTimeAD,
        OrganizationUserExtra userWithLastLoginTimeExchange)
    {
        DateTime lastLogin = userWithLastLoginTimeExchange?.LastLoginTime ?? DateTime.MinValue;
        foreach (OrganizationUserExtra user in usersWithLastLoginTimeAD ?? new OrganizationUserExtra[0])
        {
            if (user != null && user.LastLoginTime > lastLogin)
            {
                lastLogin = user.LastLoginTime;
            }
        }

        return lastLogin;
    }

    /// <summary>
    /// The user's mailbox kind as the account type's description names it.
    /// </summary>
    public string DiscoverMailBoxType(OrganizationUserExtra user)
    {
        return user.AccountType.GetDescription();
    }

    #endregion
}
