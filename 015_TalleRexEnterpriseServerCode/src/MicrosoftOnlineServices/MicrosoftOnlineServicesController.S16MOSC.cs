using System;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

// Members of MicrosoftOnlineServicesController that its parts (.4, .Azure) name and no line defines (s16mosc).
public partial class MicrosoftOnlineServicesController
{
    // How long Suspend keeps retrying an Azure plan Microsoft refuses to suspend while a subscription under it
    // still shows as active, and Activate the Azure subscriptions Microsoft refuses to re-enable right after
    // their plan was resumed; the pause between two tries; the time left to the task's own deadline that the
    // retries never use. No line gives the values: AzurePlanSuspensionRules.GetDeadline's example (a 10 minute
    // wait limit, a 30 second reserve), and a whole minute between tries (the retry message counts minutes).
    private static readonly TimeSpan AzurePlanSuspendWaitLimit = TimeSpan.FromMinutes(10);
    private static readonly TimeSpan AzureSubscriptionsReactivateWaitLimit = TimeSpan.FromMinutes(10);
    private static readonly TimeSpan AzurePlanRetryPause = TimeSpan.FromMinutes(1);
    private static readonly TimeSpan AzurePlanTaskReserve = TimeSpan.FromSeconds(30);
}
