using TalleRex.EnterpriseServer.Base.Common;

using System;

namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    /// <summary>
    /// Options used when opening an opportunity. The default rep, stage and status are given by
    /// identity or name rather than by id.
    /// </summary>
    public class CreateOpportunityOptions
    {
        public string Notes { get; set; }
        public string Name { get; set; }
        public string DefaultSalesRepIdentity { get; set; }
        public DateTimeOffset ClosedDate { get; set; }
        public string StageDefaultName { get; set; }
        public string StatusDefaultName { get; set; }
        public string Source { get; set; }
        public string Type { get; set; }

        /// <summary>The same date as ClosedDate, under the name the opportunity request reads.</summary>
        public DateTimeOffset CloseDate { get => ClosedDate; set => ClosedDate = value; }

        /// <summary>The same stage as StageDefaultName, under the name the opportunity request reads.</summary>
        public string Stage { get => StageDefaultName; set => StageDefaultName = value; }
    }
}
