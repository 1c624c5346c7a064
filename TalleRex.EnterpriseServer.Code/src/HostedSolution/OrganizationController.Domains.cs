using System;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.Providers.Base.HostedSolution;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half: the organization's domains. The directory gets the UPN suffix
// (Organizations proxy Create/DeleteOrganizationDomain); where the space holds Exchange, ExchangeServerController's
// accepted-domain members change Exchange and the stored link together, else the stored link alone changes.
public partial class OrganizationController
{
    // As Office365SyncController calls it (BusinessErrorCodes text of a negative result); a domain the panel does not
    // hold gives ERROR_DOMAIN_NOT_FOUND. Returns the domain id.
    public int AddOrganizationDomain(int itemId, string domainName)
    {
        var check = CheckOrganizationDomainChange(itemId, out var org);
        if (check < 0)
            return check;
        var domain = _serverController.Value.GetDomain(domainName);
        if (domain == null)
            return BusinessErrorCodes.ERROR_DOMAIN_NOT_FOUND;

        using (_taskManager.StartTask(OrganizationTaskSource, "ADD_ORGANIZATION_DOMAIN", domainName, itemId))
        {
            try
            {
                GetOrganizationProxy(org.ServiceId).CreateOrganizationDomain(org.DistinguishedName, domain.DomainName);
                if (PackageHasGroup(org.PackageId, ResourceGroups.Exchange))
                {
                    var result = _exchangeServerController.Value.AddAcceptedDomain(itemId, domain.DomainId);
                    if (result < 0)
                        return result;
                }
                else
                {
                    _dataProvider.AddExchangeOrganizationDomain(itemId, domain.DomainId, false);
                }
                return domain.DomainId;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public int DeleteOrganizationDomain(int itemId, int domainId)
    {
        var check = CheckOrganizationDomainChange(itemId, out var org);
        if (check < 0)
            return check;
        var domain = GetOrganizationDomain(itemId, domainId);
        if (domain == null)
            return BusinessErrorCodes.ERROR_DOMAIN_NOT_FOUND;

        using (_taskManager.StartTask(OrganizationTaskSource, "DELETE_ORGANIZATION_DOMAIN", domain.DomainName, itemId))
        {
            try
            {
                GetOrganizationProxy(org.ServiceId).DeleteOrganizationDomain(org.DistinguishedName, domain.DomainName);
                if (PackageHasGroup(org.PackageId, ResourceGroups.Exchange))
                    return _exchangeServerController.Value.DeleteAuthoritativeDomain(itemId, domainId);
                _dataProvider.DeleteExchangeOrganizationDomain(itemId, domainId);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public int ChangeOrganizationDomainType(int itemId, int domainId, ExchangeAcceptedDomainType newDomainType)
    {
        var check = CheckOrganizationDomainChange(itemId, out var org);
        if (check < 0)
            return check;
        if (GetOrganizationDomain(itemId, domainId) == null)
            return BusinessErrorCodes.ERROR_DOMAIN_NOT_FOUND;
        if (PackageHasGroup(org.PackageId, ResourceGroups.Exchange))
            return _exchangeServerController.Value.ChangeAcceptedDomainType(itemId, domainId, newDomainType);
        _dataProvider.ChangeExchangeAcceptedDomainType(itemId, domainId, (int)newDomainType);
        return 0;
    }

    // The account and space checks of CreateSecurityGroup; -1 when the organization is missing.
    private int CheckOrganizationDomainChange(int itemId, out Organization org)
    {
        org = null;
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
        if (accountCheck < 0)
            return accountCheck;
        org = GetOrganization(itemId);
        if (org == null)
            return -1;
        return _securityContext.CheckPackage(org.PackageId, DemandPackage.IsActive);
    }

    private bool PackageHasGroup(int packageId, string group)
    {
        return _packageController.Value.GetPackageContext(packageId).Groups.ContainsKey(group);
    }
}
