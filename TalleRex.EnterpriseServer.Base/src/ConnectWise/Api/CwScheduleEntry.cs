/*
 * One schedule entry: the member it is for, its start and end, status and type references, and an
 * optional hour count.
 */
using TalleRex.EnterpriseServer.Base.Common;

using System;

namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public sealed class CwScheduleEntry
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public ConnectWiseMemberReference Member { get; set; }
        public DateTimeOffset DateStart { get; set; }
        public DateTimeOffset DateEnd { get; set; }
        public CwScheduleStatusReference Status { get; set; }
        public CwScheduleTypeReference Type { get; set; }
        public double? Hours { get; set; }
    }
}
