using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using ExchangeAccountType = TalleRex.Providers.Base.HostedSolution.ExchangeAccountType;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>
/// The mailbox accounts maintenance of Microsoft 365 organizations (MailboxAccountsMaintenanceTask), over the tenant's
/// mailbox listing: each panel account is matched to its mailbox (MailboxAccountTypeReconciler.MailboxIndex) and one
/// report line is written per change made, or that test mode would make.
/// </summary>
public partial class OrganizationController
{
    /// <summary>
    /// For the organization (every Microsoft 365 organization when OrgItemId is 0): retypes the accounts whose mailbox
    /// kind changed in Exchange Online (ChangeAccountType, MailboxAccountTypeReconciler's rule), disables the enabled
    /// accounts of shared, room and equipment mailboxes (Disable*Mailboxes), puts the accounts of those mailboxes on
    /// the given service level (EnforceServiceLevel) and, with LicenseVerification, raises the ConnectWise opportunity
    /// of each user mailbox that holds no licence (Office365LicensesController.SetMailboxLicenseOpportunityAsync).
    /// </summary>
    public async Task<MailboxAccountsMaintenanceResult> MailboxAccountsMaintenanceAsync(DisableMailboxesOptions options)
    {
        var result = new MailboxAccountsMaintenanceResult();
        var organizations = options.OrgItemId > 0
            ? new[] { GetOrganization(options.OrgItemId) }
            : GetAllOrganizations().Where(o => GetOrganizationO365Settings(o.Id)?.TenantId != null).ToArray();
        foreach (var org in organizations.Where(o => o != null))
        {
            try
            {
                await MailboxAccountsMaintenanceAsync(options, org, result.Items);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Mailbox maintenance of " + org.Name);
                result.Items.Add(new MailboxMaintenanceReportItem { Organization = org.Name, Status = "Error: " + ex.Message, IsError = true });
            }
        }
        return result;
    }

    private async Task MailboxAccountsMaintenanceAsync(DisableMailboxesOptions options, Organization org, List<MailboxMaintenanceReportItem> items)
    {
        var index = new MailboxAccountTypeReconciler.MailboxIndex(_exchangeOnlineController.Value.GetExchangeOnlineMailboxes(org.Id) ?? Array.Empty<ExchangeOnlineMailboxTableItem>());
        var accounts = GetOrganizationAccounts(org.Id, MailboxAccountTypeReconciler.ReconciledTypes);
        if (MailboxAccountTypeReconciler.IsEmptyListSuspicious(index.Count, accounts.Select(a => a.AccountType)))
            throw new InvalidOperationException("Exchange Online listed no mailbox, while the organization has mailbox accounts.");

        var licenses = options.LicenseVerification
            ? _microsoftOnlineServicesController.Value.GetUsersO365Licenses(org.Id, accounts.Select(a => a.AccountId).ToArray())
            : null;
        foreach (var account in accounts)
        {
            var mailbox = index.Find(account.AzureObjectId, account.UserPrincipalName, account.PrimaryEmailAddress);
            var type = mailbox?.TypeDetails;
            void Report(string status, bool error = false, Action<MailboxMaintenanceReportItem> more = null)
            {
                var item = new MailboxMaintenanceReportItem
                {
                    Organization = org.Name, Mailbox = account.PrimaryEmailAddress ?? account.UserPrincipalName,
                    MailboxType = type?.ToString() ?? account.AccountType.ToString(), Status = status, IsError = error
                };
                more?.Invoke(item);
                items.Add(item);
            }

            try
            {
                if (options.ChangeAccountType && MailboxAccountTypeReconciler.ResolveTarget(account.AccountType, type, true) is { } target)
                {
                    if (!options.IsTestMode)
                        _dataProvider.UpdateExchangeAccountType(account.AccountId, (int)target, true);
                    Report("Account type changed from " + account.AccountType + " to " + target);
                }

                var kindDisabled = type switch
                {
                    ExchangeOnlineRecipientTypeDetails.SharedMailbox => options.DisableSharedMailboxes,
                    ExchangeOnlineRecipientTypeDetails.RoomMailbox => options.DisableRoomMailboxes,
                    ExchangeOnlineRecipientTypeDetails.EquipmentMailbox => options.DisableEquipmentMailboxes,
                    _ => (bool?)null
                };
                if (kindDisabled == true && !account.Disabled)
                {
                    if (!options.IsTestMode)
                        await DisableOrganizationUserAccountExt(org.Id, account.AccountId, new DisableUserOptions { DisableUser = true });
                    Report("Account disabled");
                }
                if (kindDisabled.HasValue && options.EnforceServiceLevel && options.ServiceLevelId > 0 && account.LevelId != options.ServiceLevelId)
                {
                    if (!options.IsTestMode)
                        SetUserServiceLevel(org.Id, account.AccountId, options.ServiceLevelId);
                    Report("Service level set to " + (string.IsNullOrEmpty(options.ServiceLevelName) ? options.ServiceLevelId.ToString() : options.ServiceLevelName));
                }

                var held = licenses != null && licenses.TryGetValue(account.AccountId, out var l) ? l : null;
                if (licenses != null && type == ExchangeOnlineRecipientTypeDetails.UserMailbox && (held == null || held.Length == 0))
                {
                    var opportunity = await _serviceProvider.GetRequiredService<IOffice365LicensesController>().SetMailboxLicenseOpportunityAsync(
                        org.Id, org.PackageId, org.Name, account.AccountId, account.UserPrincipalName, "It is a user mailbox with no licence assigned.", options.IsTestMode);
                    Report("Licence required", more: i =>
                    {
                        i.CurrentLicenses = string.Empty;
                        i.OpportunityId = opportunity.OpportunityId > 0 ? opportunity.OpportunityId : null;
                        i.OpportunityStatus = opportunity.Status;
                        i.SalesRep = opportunity.SalesRep;
                    });
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Mailbox maintenance of " + account.UserPrincipalName);
                Report("Error: " + ex.Message, true);
            }
        }
    }
}
