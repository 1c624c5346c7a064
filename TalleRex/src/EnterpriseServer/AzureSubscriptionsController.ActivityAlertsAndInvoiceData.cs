/*
 * Exposes Azure activity-alert queries and declares the helper types used around invoice
 * calculation. QueryAzureActivityAlerts gets a service from CreateMicrosoftOnlineService together
 * with an out value, then asks that out value for the alerts. Failures are caught and reported
 * through the task manager. RoleComparer orders role names, and the remaining types only carry
 * data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Interfaces;

namespace TalleRex.EnterpriseServer
{
    public partial class AzureSubscriptionsController : IAzureSubscriptionsController
    {
        public AzureActivityItem[] QueryAzureActivityAlerts(int itemId, string resourceGroupName, string workspaceName)
        {
            try
            {
                // CreateMicrosoftOnlineService returns o365 and also fills mos through its out
                // parameter, and both are needed for the query.
                var o365 = CreateMicrosoftOnlineService(itemId, out var mos);

                return mos.QueryAzureActivityAlerts(o365, resourceGroupName, workspaceName).ToArray();
            }
            catch (Exception ex)
            {
                // A task is started only on the failure path, so that WriteErrorAndCompleteTask
                // has a task to record the exception against.
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_QueryAzureActivityAlerts");
                WriteErrorAndCompleteTask(ex);
            }
            // Callers get null rather than an empty array when the query throws, so they must
            // check for null.
            return null;
        }

        /// <summary>
        /// A mutable class that pairs an amount and a period with lists of utilization records and
        /// invoice items for one organization item.
        /// </summary>
        private class MiddleDataForInvoicesCalc
        {
            public DateTime Period { get; set; }
            public decimal Amount { get; set; }
            public List<UtilizationRecord> NotInvoicedRecords { get; set; }
            public List<AzureEcInvoiceItem> InvoiceItems { get; set; }
            public int OrganizationItemId { get; set; }
        }

        public class RoleComparer : IComparer<string>
        {
            private readonly string[] _specRoles = { "Owner", "Contributor", "Reader" };

            /// <summary>
            /// Any name in _specRoles compares greater than a name not in it, so Owner, Contributor
            /// and Reader sort after custom roles. Two names of the same kind compare ordinally, which is
            /// case-sensitive.
            /// </summary>
            public int Compare(string x, string y)

            {
                // When only one of x and y is a built-in role, that one compares greater.
                var xSpec = _specRoles.Any(r => r == x);
                var ySpec = _specRoles.Any(r => r == y);
                if (xSpec != ySpec) return xSpec ? 1 : -1;

                // Example: sorting Reader, Billing, Owner and Contributor gives Billing,
                // Contributor, Owner, Reader.
                return string.Compare(x, y, StringComparison.Ordinal);
            }
        }

        #region Invoice 2.0
        /// <summary>
        /// This is a struct, so each assignment copies all four fields rather than sharing one
        /// instance.
        /// </summary>
        private struct InitialDataForInvoicesCalc
        {
            public int OrganizationItemId;
            public string Currency;
            public int MarginPercent;
            public int RateCardId;
        }

        private struct CreateInvoiceResult
        {
            public Organization Organization;
            public decimal InvoiceId;
        }
        #endregion
    }
}
