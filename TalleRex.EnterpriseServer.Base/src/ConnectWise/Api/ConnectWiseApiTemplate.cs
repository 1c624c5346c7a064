/*
 * Ticket template as it comes from the API: nested board, type, subtype, item, status, company and
 * several id/name references, along with summary and problem text, budget hours, a group of
 * billing and invoice flags, notification flags and audit stamps. Most flags and numbers are
 * nullable so that unset values stay apart from false or zero. Its tasks use the database task
 * record ConnectWiseTemplateTask, which is why the Db namespace is imported.
 */
using TalleRex.EnterpriseServer.Base.ConnectWise.Db;

namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiTemplate
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public ConnectWiseApiBoardInfo Board { get; set; }

        public ConnectWiseApiTicketType Type { get; set; }

        public ConnectWiseApiTicketItem Item { get; set; }

        public ConnectWiseApiTicketSubType Subtype { get; set; }

        /// <summary>
        /// Several references here use the generic id/name shape instead of a dedicated model.
        /// </summary>
        public ConnectWiseApiIdName ServiceLocation { get; set; }

        public ConnectWiseApiTicketStatus Status { get; set; }

        public ConnectWiseApiIdName Source { get; set; }

        public ConnectWiseApiIdName Priority { get; set; }

        public ConnectWiseApiIdName Team { get; set; }

        public ConnectWiseApiCompany Company { get; set; }

        public ConnectWiseApiIdName Contact { get; set; }

        public ConnectWiseApiIdName Site { get; set; }

        /// <summary>
        /// Nullable like the other flags below, so an absent value differs from false.
        /// </summary>
        public bool? AssignedNotifyFlag { get; set; }

        public ConnectWiseApiIdName Location { get; set; }

        public ConnectWiseApiIdName Department { get; set; }

        public string Summary { get; set; }

        public string Problem { get; set; }

        /// <summary>
        /// Nullable hours, so "no budget" differs from zero hours.
        /// </summary>
        public double? HoursBudget { get; set; }

        public string InternalAnalysis { get; set; }

        public bool? TimeBillableFlag { get; set; }

        public bool? ExpenseBillableFlag { get; set; }

        public string PurchaseOrderNumber { get; set; }

        public string Reference { get; set; }

        /// <summary>
        /// The underscore in this name differs from the other flag names; any name-based mapping
        /// has to match it exactly.
        /// </summary>
        public bool? BillComplete_Flag { get; set; }

        public bool? BillServiceSeparatelyFlag { get; set; }

        public double? BillingAmount { get; set; }

        public bool? BillUnapprovedTimeAndExpensesFlag { get; set; }

        public bool? OverrideFlag { get; set; }

        public bool? TimeInvoiceFlag { get; set; }

        public bool? ExpenseInvoiceFlag { get; set; }

        public bool? ProductInvoiceFlag { get; set; }

        public ConnectWiseApiIdName Agreement { get; set; }

        public string BillingMethod { get; set; }

        /// <summary>
        /// Declared without the nullable marker, unlike Severity in the ticket and create-ticket
        /// models.
        /// </summary>
        public ConnectWiseApiTicketSeverity Severity { get; set; }

        public ConnectWiseApiTicketImpact Impact { get; set; }

        public ConnectWiseApiIdName AssignedBy { get; set; }

        /// <summary>
        /// Nullable day counts; a missing value differs from zero days.
        /// </summary>
        public int? ScheduleDaysBefore { get; set; }

        public int? ServiceDaysBefore { get; set; }

        public bool? AttachScheduleToNewServiceFlag { get; set; }

        public bool? TemplateFlag { get; set; }

        public bool? EmailContactFlag { get; set; }

        public bool? EmailResourceFlag { get; set; }

        public bool? EmailCCFlag { get; set; }

        public string EmailCC { get; set; }

        public bool? RestrictDownpaymentFlag { get; set; }

        /// <summary>
        /// The audit stamps here are strings rather than DateTimeOffset, so no date parsing happens
        /// in this model.
        /// </summary>
        public string LastUpdated { get; set; }

        public string UpdatedBy { get; set; }

        public string DateEntered { get; set; }

        public string EnteredBy { get; set; }

        /// <summary>
        /// Each task carries its own TemplateId.
        /// </summary>
        public List<ConnectWiseTemplateTask> Tasks { get; set; }
    }
}
