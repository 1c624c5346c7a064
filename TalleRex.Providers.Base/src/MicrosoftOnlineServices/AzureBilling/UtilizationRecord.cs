/*
 * Data contract for one usage record over a UTC time window: the resource, the quantity and unit
 * used, and name/value info fields and tags linked back by id. UtilizationRecordAzurePlan extends
 * it with pricing and customer fields. The constructor creates both lists empty.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.AzureBilling
{
    [DataContract]
    [AutoDataContract]
    public class UtilizationRecord
    {
        public UtilizationRecord()
        {
            InfoFields = new List<NameAndValue>();
            Tags = new List<NameAndValue>();
        }

        [DataMember]
        public long Id { set; get; }

        [DataMember]
        public int OrganizationItemId { set; get; }

        [DataMember]
        public int SubscriptionCode { set; get; }

        /// <summary>
        /// Start and end times are non-nullable, so unset values default to DateTime.MinValue,
        /// unlike the nullable billing-period dates.
        /// </summary>
        [DataMember]
        public DateTime UsageStartTimeUtc { set; get; }

        [DataMember]
        public DateTime UsageEndTimeUtc { set; get; }

        [DataMember]
        public double OriginTimeOffset { set; get; }

        [DataMember]
        public string ResourceId { set; get; }

        [DataMember]
        public string ResourceName { set; get; }

        [DataMember]
        public string ResourceCategory { set; get; }

        [DataMember]
        public string ResourceSubcategory { set; get; }

        [DataMember]
        public double Quantity { set; get; }

        [DataMember]
        public string Unit { set; get; }

        /// <summary>
        /// Created empty in the constructor; each entry's UtilizationRecordId can point back to
        /// this record's Id.
        /// </summary>
        [DataMember]
        public List<NameAndValue> InfoFields { set; get; }

        [DataMember]
        public string ResourceUri { set; get; }

        [DataMember]
        public string Location { set; get; }

        [DataMember]
        public string PartNumber { set; get; }

        [DataMember]
        public string OrderNumber { get; set; }

        [DataMember]
        public List<NameAndValue> Tags { get; set; }

        [DataMember]
        public string AttributesObjectType { get; set; }

        /// <summary>
        /// Nullable, so a missing billing period stays null.
        /// </summary>
        [DataMember]
        public DateTime? BillingPeriodStartDate { get; set; }

        [DataMember]
        public DateTime? BillingPeriodEndDate { get; set; }
    }
}
