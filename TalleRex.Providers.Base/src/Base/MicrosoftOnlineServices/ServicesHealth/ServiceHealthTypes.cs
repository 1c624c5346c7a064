/*
 * Health state of one service, with its list of issues. Each issue holds its feature, description,
 * classification, resolution flag and optional start, end and last-modified timestamps.
 */
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.ServicesHealth
{
    public class ServiceHealth
    {
        public string Id { get; set; }
        public string Service { get; set; }
        public ServiceHealthStatuses Status { get; set; }
        public ServiceHealthIssue[] Issues { get; set; }
    }

    public class ServiceHealthIssue
    {
        public string Feature { get; set; }
        public string FeatureGroup { get; set; }
        public string ImpactDescription { get; set; }
        public bool IsResolved { get; set; }
        public string Title { get; set; }
        public string Id { get; set; }
        public ServiceHealthClassificationType ClassificationType { get; set; }
        /// <summary>
        /// The three timestamps are nullable, so an absent value stays null instead of
        /// DateTimeOffset.MinValue.
        /// </summary>
        public DateTimeOffset? StartDateTime { get; set; }
        public DateTimeOffset? EndDateTime { get; set; }
        public DateTimeOffset? LastModifiedDateTime { get; set; }
    }
}
