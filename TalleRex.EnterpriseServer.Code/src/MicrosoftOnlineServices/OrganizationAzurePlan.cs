using System;
using System.Collections.Generic;
using System.Globalization;
using TalleRex.Core.Server.Client;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

/// <summary>
/// One organization's Azure plan as a Suspend or Activate run of MicrosoftOnlineServicesController
/// works on it: the plan, the proxy that reaches its tenant, and what the run did to it so far.
/// </summary>
internal sealed class OrganizationAzurePlan
{
    public OrganizationAzurePlan(int itemId, Guid tenantId, string azurePlanId, MicrosoftOnlineServicesProxy mos)
    {
        ItemId = itemId;
        TenantId = tenantId;
        AzurePlanId = azurePlanId;
        Mos = mos;
    }

    public int ItemId { get; }

    public Guid TenantId { get; }

    // Partner Center's customer id is the tenant id in the "D" form, as the Azure plan calls of
    // AzureSubscriptionsController pass it.
    public string CustomerId => TenantId.ToString("D", CultureInfo.InvariantCulture);

    public string AzurePlanId { get; }

    public MicrosoftOnlineServicesProxy Mos { get; }

    // Set when Suspend disabled at least one Azure subscription of the plan in this run.
    public bool DisabledNow { get; set; }

    // Set when Activate resumed the plan in this run.
    public bool ResumedNow { get; set; }

    // Microsoft's last refusal, kept for a retry and for the failure reported at the deadline.
    public Exception LastRefusal { get; set; }

    // The Azure subscriptions (entitlements) still to re-enable.
    public List<string> EntitlementIds { get; } = new();
}
