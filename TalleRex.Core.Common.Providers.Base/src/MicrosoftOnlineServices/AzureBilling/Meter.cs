/*
 * Describes one billable meter with its price tiers, tags and descriptive fields. RatesCount,
 * TagsList and FirstPrice return a value assigned directly when there is one, and otherwise derive
 * it from the Rates or Tags lists, which the constructor creates empty.
 */
using TalleRex.Core.Common.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureBilling
{
    [AutoDataContract]
    public class Meter
    {
        private const double Tolerance = 0.000_01;

        private int _ratesCount;
        private string _tagsList;

        private double _firstPrice;
        public long Id { get; set; }
        public string ResourceId { get; set; }
        public string Name { get; set; }
        public List<Rate> Rates { get; set; }
        public int RatesCount
        {
            // Zero or a negative count counts as unset and falls back to the live list; e.g. a
            // stored 0 with 3 rates gives 3.
            get => _ratesCount > 0 ? _ratesCount : Rates.Count;
            set => _ratesCount = value;
        }
        public List<string> Tags { get; set; }
        public string TagsList
        {
            get
            {
                if (!string.IsNullOrEmpty(_tagsList))
                {
                    return _tagsList;
                }

                // Joins tags with commas when no list string was set; e.g. tags a and b give
                // "a,b", and no tags give "".
                return Tags.Aggregate("", (s, s1) => s + s1 + ",").TrimEnd(',');
            }
            set => _tagsList = value;
        }
        
        public string Category { get; set; }
        public string Subcategory { get; set; }
        public string Region { get; set; }
        public string Unit { get; set; }
        public double IncludedQuantity { get; set; }
        public DateTime EffectiveDate { get; set; }
        public string Currency { get; set; }
        public DateTime AddingTime { get; set; }
        public double FirstPrice
        {
            // A stored price within Tolerance of zero counts as unset; then the lowest Price among
            // Rates is used, or 0 with no rates. E.g. rates priced 5 and 2 give 2.
            get => Math.Abs(_firstPrice) > Tolerance ? _firstPrice : Rates.Count != 0 ? Rates.Min(r => r.Price) : 0;
            set => _firstPrice = value;
        }

        public Meter()
        {
            Rates = new List<Rate>();
            Tags = new List<string>();
        }
    }
}
