/*
 * A compact ticket row holding names as plain strings, optional SLA scores, and response, plan and
 * resolve figures kept both in minutes and in hours.
 */
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.Providers.Base.Common;


namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public sealed class ConnectWiseApiTicketTiny
    {
        public string Id { get; set; }

        public string PriorityName { get; set; }
        public string Summary { get; set; }
        public string Contact { get; set; }
        public string Owner { get; set; }
        public string Company { get; set; }
        public string Board { get; set; }
        /// <summary>
        /// All users that are tech's on the ticket (Owner and additional resources)
        /// </summary>
        public string[] Techs { get; set; }
        /// <summary>
        /// An overall score beside the three per-stage scores below; null means no value was set.
        /// </summary>
        public double? SLAScore { get; set; }

        public double? SlaScoreRespond { get; set; }
        public double? SlaScorePlan { get; set; }
        public double? SlaScoreResolved { get; set; }

        public string Lag { get; set; }
        /// <summary>
        /// The three minute counts and the three hour counts are separate properties, and no code
        /// here keeps them in step.
        /// </summary>
        public int? ResolveMinutes { get; set; }
        public int? ResPlanMinutes { get; set; }
        public int? RespondMinutes { get; set; }
        public int? RespondedHours { get; set; }
        public int? ResplanHours { get; set; }
        public int? ResolutionHours { get; set; }
    }
}
