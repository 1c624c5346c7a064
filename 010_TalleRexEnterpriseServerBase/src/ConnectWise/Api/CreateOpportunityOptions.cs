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
    }
}
