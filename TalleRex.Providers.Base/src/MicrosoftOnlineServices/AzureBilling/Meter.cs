/*
 * Billing meter data contract with tiered rates and tags. RatesCount, TagsList and FirstPrice each
 * return their backing field when it was set. Otherwise they derive a value from Rates or Tags,
 * which is why the constructor creates both lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.AzureBilling
{
    [DataContract]
    [AutoDataContract]
    public class Meter
    {
        /// <summary>
        /// A stored first price within this distance of zero counts as unset; for example, 0.000001
        /// falls back to the lowest rate.
        /// </summary>
        private const double Tolerance = 0.00001;

        private double _firstPrice;
        private int _ratesCount;
        private string _tagsList;

        [DataMember]
        public long Id { set; get; }

        [DataMember]
        public string ResourceId { set; get; }

        [DataMember]
        public string Name { set; get; }

        [DataMember]
        public List<Rate> Rates { set; get; }

        [DataMember]
        public int RatesCount
        {
            set { _ratesCount = value; }
            // Zero or negative means unset; for example, with _ratesCount 0 and three rates this
            // returns 3.
            get { return _ratesCount <= 0 ? Rates.Count : _ratesCount; }
        }

        [DataMember]
        public List<string> Tags { set; get; }

        [DataMember]
        public string TagsList
        {
            set { _tagsList = value; }
            get
            {
                // Null or empty stored text falls back to joining Tags; for example, [a, b] gives
                // "a,b" once the trailing comma is trimmed.
                return !string.IsNullOrEmpty(_tagsList)
                    ? _tagsList
                    : Tags.Aggregate("", (s, s1) => s + s1 + ",").TrimEnd(',');
            }
        }

        [DataMember]
        public string Category { set; get; }

        [DataMember]
        public string Subcategory { set; get; }

        [DataMember]
        public string Region { set; get; }

        [DataMember]
        public string Unit { set; get; }

        [DataMember]
        public double IncludedQuantity { set; get; }

        [DataMember]
        public DateTime EffectiveDate { set; get; }

        [DataMember]
        public string Currency { get; set; }

        [DataMember]
        public DateTime AddingTime { set; get; }

        [DataMember]
        public double FirstPrice
        {
            set { _firstPrice = value; }
            get
            {
                if (Math.Abs(_firstPrice) > Tolerance) return _firstPrice;
                // With no rates the price is 0; otherwise it is the lowest rate price, not the
                // first one in the list.
                return Rates.Count > 0 ? Rates.Min(r => r.Price) : 0;
            }
        }

        #region Constructors

        public Meter()
        {
            Rates = new List<Rate>();
            Tags = new List<string>();
        }
        #endregion
    }
}
