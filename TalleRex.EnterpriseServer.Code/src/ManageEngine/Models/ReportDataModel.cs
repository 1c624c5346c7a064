/*
 * Holds the data for a ServiceDesk-to-ConnectWise sync report. The report object carries the
 * package owner, the organization, the delivery settings and a list of per-ticket result items,
 * and it recomputes its summary counts from those items each time they are read. A flat,
 * all-string row type mirrors one item plus customer and organization names, and a small model
 * carries the package id, the notification address and the after-hours flag for the sync task.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.HostedSolution;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Models
{
    public class ServiceDeskConnectWiseSyncReportData
    {
        public UserInfo PackageOwner { get; set; }
        public Organization Organization { get; set; }
        public bool SendReportToCustomer { get; set; }
        public string SendReportToCustomerEmail { get; set; }
        public List<ServiceDeskConnectWiseSyncReportDataItem> Items { get; set; }
        /// <summary>
        /// This value is stored directly, unlike the counts below, which are derived from Items on
        /// every read.
        /// </summary>
        public int NumberOfTicketsOpenInConnectWise { get; set; }
        public int NumberOfTicketsClosedInConnectWiseOpenInServiceDesk
        {
            get
            {
                // The constructor starts Items as an empty list, but the public setter can assign
                // null; in that case each derived count returns 0.
                if (Items == null)
                    return 0;

                // Unlike the create and update counts, this count does not exclude items that
                // carry an ErrorMessage.
                return Items.Count(x => x.Action == ServiceDeskConnectWiseSyncReportDataItemAction.ClosedInConnectWiseOpenInServiceDesk);
            }
        }
        public int NumberOfItemsFailedToSync
        {
            get
            {
                if (Items == null)
                    return 0;

                // An item counts as failed when its ErrorMessage is not null or whitespace,
                // whatever its action or applications.
                return Items.Count(x => !string.IsNullOrWhiteSpace(x.ErrorMessage));
            }
        }
        public int NumberOfTicketsCreatedAtConnectWise
        {
            get
            {
                if (Items == null)
                    return 0;

                // Example: one Create to ConnectWise with no error, one Create to ConnectWise with
                // ErrorMessage "timeout", and one Update to ManageEngineSdp with no error give 1
                // created here, 1 failed, 0 updated at ConnectWise and 1 updated at ServiceDesk.
                return Items.Count(x => string.IsNullOrWhiteSpace(x.ErrorMessage) && x.Action == ServiceDeskConnectWiseSyncReportDataItemAction.Create && x.DestinationApplication == ServiceDeskConnectWiseSyncReportApplication.ConnectWise);
            }
        }
        public int NumberOfTicketsUpdatedAtConnectWise
        {
            get
            {
                if (Items == null)
                    return 0;

                return Items.Count(x => string.IsNullOrWhiteSpace(x.ErrorMessage) && x.Action == ServiceDeskConnectWiseSyncReportDataItemAction.Update && x.DestinationApplication == ServiceDeskConnectWiseSyncReportApplication.ConnectWise);
            }
        }
        public int NumberOfRequestsUpdatedAtServiceDesk
        {
            get
            {
                if (Items == null)
                    return 0;

                return Items.Count(x => string.IsNullOrWhiteSpace(x.ErrorMessage) && x.Action == ServiceDeskConnectWiseSyncReportDataItemAction.Update && x.DestinationApplication == ServiceDeskConnectWiseSyncReportApplication.ManageEngineSdp);
            }
        }

        public ServiceDeskConnectWiseSyncReportData()
        {
            Items = new List<ServiceDeskConnectWiseSyncReportDataItem>();
        }
    }

    public class ServiceDeskConnectWiseSyncReportDataItem
    {
        public long RequestId { get; set; }
        public int TicketId { get; set; }
        public string TicketName { get; set; }
        public ServiceDeskConnectWiseSyncReportDataItemAction Action { get; set; }
        public ServiceDeskConnectWiseSyncReportApplication SourceApplication { get; set; }
        public ServiceDeskConnectWiseSyncReportApplication DestinationApplication { get; set; }
        public string ErrorMessage { get; set; }
        public string Reason { get; set; }
    }

    /// <summary>
    /// Every field is a string, so ids, enum values and names must already be formatted as text
    /// before a row is filled.
    /// </summary>
    public class ServiceDeskConnectWiseSyncReportExcelData
    {
        public string CustomerUsername { get; set; }
        public string CustomerName { get; set; }
        public string OrganizationName { get; set; }
        public string RequestId { get; set; }
        public string TicketId { get; set; }
        public string TicketName { get; set; }
        public string Action { get; set; }
        public string SourceApplication { get; set; }
        public string DestinationApplication { get; set; }
        public string ErrorMessage { get; set; }
        public string Reason { get; set; }
    }

    public class ServiceDeskConnectWiseSyncTaskInputDataModel
    {
        public int PackageId { get; set; }
        public string EmailAddressToNotify { get; set; }
        public bool SkipAfterHours { get; set; }
    }
}
