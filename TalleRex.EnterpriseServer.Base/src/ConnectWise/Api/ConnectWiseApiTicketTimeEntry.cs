/*
 * A ticket time entry with two derived values that Newtonsoft.Json skips. One is a member
 * reference built from Identifier and MemberName. The other is the counted time, the span from
 * TimeStart to TimeEnd less HoursDeduct.
 */
using TalleRex.EnterpriseServer.Base.Common;

using System;

namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiTicketTimeEntry
    {
        public int Id { get; set; }
        public string Notes { get; set; }
        public string MemberName { get; set; }
        public string Identifier { get; set; }
        public string EnteredBy { get; set; }
        public DateTimeOffset TimeStart { get; set; }
        public DateTimeOffset TimeEnd { get; set; }
        public string WorkType { get; set; }
        public int? ChargeToId { get; set; }
        public ConnectWiseApiTimeEntryChargeToType? ChargeToType { get; set; }
        public bool BillableNoCharge { get; set; }
        /// <summary>
        /// A null value deducts nothing when ActionTime is computed.
        /// </summary>
        public double? HoursDeduct { get; set; }
        public DateTimeOffset? LastUpdated { get; set; }
        // The check-in reports' names: the member the entry is for, and the time it counts (its span
        // less the deducted hours).
        [Newtonsoft.Json.JsonIgnore]
        public ConnectWiseMemberReference Member => new ConnectWiseMemberReference { Identifier = Identifier, Name = MemberName };
        /// <summary>
        /// For example, 09:00 to 11:30 with HoursDeduct 0.5 gives 2 hours, and a null HoursDeduct
        /// gives the full 2.5.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public TimeSpan ActionTime => TimeEnd - TimeStart - TimeSpan.FromHours(HoursDeduct ?? 0);
    }
}
