using System;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

// Members of MicrosoftOnlineServicesController that its part .Azure reads.
public partial class MicrosoftOnlineServicesController
{
    // How long Suspend keeps retrying an Azure plan Microsoft refuses to suspend while a subscription under it
    // still shows as active, and Activate the Azure subscriptions Microsoft refuses to re-enable right after
    // their plan was resumed: AzurePlanSuspensionRules.GetDeadline's example wait limit (10 minutes); the running
    // task's own deadline cuts either wait shorter (RetryUntilDeadline).
    private static readonly TimeSpan AzurePlanSuspendWaitLimit = TimeSpan.FromMinutes(10);
    private static readonly TimeSpan AzureSubscriptionsReactivateWaitLimit = TimeSpan.FromMinutes(10);
}
