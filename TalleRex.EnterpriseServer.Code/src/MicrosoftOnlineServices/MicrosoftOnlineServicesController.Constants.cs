using System;
using System.Collections.Concurrent;
using System.Threading;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    // Constants and shared state that parts of this class read.
    public partial class MicrosoftOnlineServicesController
    {
        /// <summary>Pause between two attempts of the Azure plan retry loop (.RetryHelpersAndO365CleanUp reports it in whole minutes).</summary>
        private static readonly TimeSpan AzurePlanRetryPause = TimeSpan.FromMinutes(1);

        /// <summary>Time kept free before the running task's own cut-off when waiting for Azure plan work (.RetryHelpersAndO365CleanUp): AzurePlanSuspensionRules.GetDeadline's example.</summary>
        private static readonly TimeSpan AzurePlanTaskReserve = TimeSpan.FromSeconds(30);

        /// <summary>The report periods Microsoft Graph's usage reports accept (D7, D30, D90, D180); .cs falls back to D30.</summary>
        private static readonly string[] AllowedCopilotReportPeriods = { "D7", "D30", "D90", "D180" };

        /// <summary>One audit-query semaphore per tenant id, for the life of the process (.cs GetTenantSemaphore).</summary>
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> _tenantQuerySemaphores =
            new ConcurrentDictionary<string, SemaphoreSlim>(StringComparer.Ordinal);

        /// <summary>How old a completed mailbox archive may be and still be reused (.MailboxExport): one day.</summary>
        private static readonly TimeSpan CompletedArchiveMaxAge = TimeSpan.FromDays(1);

        /// <summary>Microsoft Graph application roles the e-mail remediation reads with (.EDiscoveryAndEmailRemediation).</summary>
        private static readonly string[] EmailRemediationReadGraphRoles = { "Mail.Read" };

        /// <summary>Microsoft Graph application roles the e-mail remediation moves and deletes messages with (.EDiscoveryAndEmailRemediation).</summary>
        private static readonly string[] EmailRemediationWriteGraphRoles = { "Mail.ReadWrite" };

        /// <summary>Microsoft Graph application roles a threat submission needs (.EDiscoveryAndEmailRemediation).</summary>
        private static readonly string[] EmailSubmissionGraphRoles = { "ThreatSubmission.ReadWrite.All" };

        /// <summary>Orders the customer-create check-and-set among callers in this process (.CustomerCreation).</summary>
        private static readonly object LockObjectForCustomerCreate = new object();

        /// <summary>
        /// The account types GetOrganizationO365UsersCount counts (.GroupSyncAndCounts): those of TalleRex.EnterpriseServer.DataBase's procedure of that name
        /// (AccountType in (7,1,6,5,10,15)).
        /// </summary>
        private static readonly ExchangeAccountType[] O365UsersCountAccountTypes =
        {
            ExchangeAccountType.User, ExchangeAccountType.Mailbox, ExchangeAccountType.Equipment,
            ExchangeAccountType.Room, ExchangeAccountType.SharedMailbox, ExchangeAccountType.OnlineSharedMailbox
        };
    }
}
