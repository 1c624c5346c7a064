using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half: Microsoft 365 resource groups of accounts. A licence carries
// a resource group when its offer lists it by the enum's name, as MailchimpController.GetUserO365ResourceGroups reads it.
public partial class OrganizationController
{
    public bool CheckIfLicenseWithEMSResourceGroupExistForAccount(int itemId, int accountId)
    {
        return CheckIfLicenseWithResourceGroupExistForAccount(itemId, accountId, O365ResourceGroups.EMS);
    }

    public bool CheckIfLicenseWithResourceGroupExistForAccount(int itemId, int accountId, O365ResourceGroups o365ResourceGroup)
    {
        var offers = new Dictionary<string, O365Offer>();
        return _microsoftOnlineServicesController.Value.GetUserO365Licenses(itemId, accountId, false, false)
            .Any(l => LicenseHasResourceGroup(l, o365ResourceGroup, offers));
    }

    public HashSet<int> GetAccountIdsWithResourceGroup(int itemId, O365ResourceGroups resourceGroup)
    {
        var offers = new Dictionary<string, O365Offer>();
        return _microsoftOnlineServicesController.Value.GetOrganizationO365Licenses(itemId)
            .Where(l => LicenseHasResourceGroup(l, resourceGroup, offers))
            .Select(l => l.AccountId)
            .ToHashSet();
    }

    private bool LicenseHasResourceGroup(O365UserLicense license, O365ResourceGroups group, Dictionary<string, O365Offer> offerCache)
    {
        // Licences without an offer id carry no resource groups.
        if (string.IsNullOrEmpty(license.OfferId))
            return false;
        if (!offerCache.TryGetValue(license.OfferId, out var offer))
            offerCache[license.OfferId] = offer = _microsoftOnlineServicesController.Value.GetO365Offer(license.OfferId, false);
        var name = group.ToString();
        return offer?.ResourceGroups != null && offer.ResourceGroups.Any(r => r.Name == name);
    }
}
