/*
 * One usage entry for a resource over a UTC time window: quantity and unit, resource identity and
 * category, location, part and order numbers, and an attributes type string. InfoFields and Tags
 * are lists of NameAndValue pairs that the constructor creates empty. UtilizationRecordAzurePlan
 * extends this type with price fields.
 */
using TalleRex.Core.Common.Attributes;
using System;
using System.Collections.Generic;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureBilling
{
    [AutoDataContract]
    public class UtilizationRecord
    {
        public long Id { get; set; }
        public int OrganizationItemId { get; set; }
        public int SubscriptionCode { get; set; }
        public DateTime UsageStartTimeUtc { get; set; }
        public DateTime UsageEndTimeUtc { get; set; }
        public double OriginTimeOffset { get; set; }
        public string ResourceId { get; set; }
        public string ResourceName { get; set; }
        public string ResourceCategory { get; set; }
        public string ResourceSubcategory { get; set; }
        public double Quantity { get; set; }
        public string Unit { get; set; }
        public List<NameAndValue> InfoFields { get; set; }
        public string ResourceUri { get; set; }
        public string Location { get; set; }
        public string PartNumber { get; set; }
        public string OrderNumber { get; set; }
        public List<NameAndValue> Tags { get; set; }
        public string AttributesObjectType { get; set; }
        /// <summary>
        /// The billing period dates are nullable and stay null unless set, unlike the usage window
        /// times, which default to DateTime.MinValue.
        /// </summary>
        public DateTime? BillingPeriodStartDate { get; set; }
        public DateTime? BillingPeriodEndDate { get; set; }

        public UtilizationRecord()
        {
            InfoFields = new List<NameAndValue>();
            Tags = new List<NameAndValue>();
        }

    }
}
