using System;
using TalleRex.EnterpriseServer.Base.Security;
using ExchangeAccountType = TalleRex.Providers.Base.HostedSolution.ExchangeAccountType;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half: importing a directory user into the panel.
public partial class OrganizationController
{
    // CreateSecurityGroup's checks and AddExchangeAccount call, for an object the directory already holds;
    // name@domain is the user principal name and primary address; a given password is set in the directory.
    // Returns the new account id, -1 when the organization or the directory user is missing.
    public int ImportUser(int itemId, string accountName, string displayName, string name, string domain, string password, string subscriberNumber)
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

        using (_taskManager.StartTask(OrganizationTaskSource, "IMPORT_USER", accountName, itemId))
        {
            try
            {
                var proxy = GetOrganizationProxy(org.ServiceId);
                var directoryUser = proxy.GetUserGeneralSettings(accountName, org.OrganizationId);
                if (directoryUser == null)
                    return -1;
                if (!string.IsNullOrEmpty(password))
                    proxy.SetUserPassword(org.OrganizationId, accountName, password);

                var upn = name + "@" + domain;
                var accountId = _dataProvider.AddExchangeAccount(itemId, (int)ExchangeAccountType.User, accountName, displayName,
                    upn, null, false, null, string.IsNullOrEmpty(directoryUser.SamAccountName) ? accountName : directoryUser.SamAccountName, 0, subscriberNumber, null, null, null);
                _dataProvider.UpdateExchangeAccountUserPrincipalName(accountId, upn);
                return accountId;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }
}
