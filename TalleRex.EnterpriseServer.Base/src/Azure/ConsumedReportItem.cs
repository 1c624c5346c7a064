using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    /// <summary>
    /// One metered resource line. Its cost is split across tiered rates in RatesWithMaxValue.
    /// </summary>
    public class ConsumedReportItem
    {
        #region backing fields

        /// <summary>
        /// Built lazily from _ratesWithMaxValue. Only assigning RatesWithMaxValue clears it, so
        /// changing Consumed or IncludedQuantity after the first read leaves stale tier values.
        /// </summary>
        private List<BillableItem> _billableItems;
        private List<RateWithMaxValue> _ratesWithMaxValue;

        #endregion

        #region properties

        public DateTime StartDateTimeUtc { get; set; }
        public DateTime EndDateTimeUtc { get; set; }

        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }

        public string ResourceId { get; set; }

        public string ResourceCategory { get; set; }
        public string ResourceSubcategory { get; set; }

        public string ResourceName { get; set; }
        public string ResourceUri { get; set; }
        public long MeterId { get; set; }
        public string Unit { get; set; }

        public double Consumed { get; set; }

        public double IncludedQuantity { get; set; }
        public string Currency { get; set; }

        /// <summary>
        /// Free quantity is subtracted first, and the result never goes below zero. For example,
        /// Consumed 120 with IncludedQuantity 100 gives 20, and Consumed 80 gives 0.
        /// </summary>
        public double Billable => Math.Max(Consumed - IncludedQuantity, 0);

        #endregion

        public ConsumedReportItem()
        {
            _ratesWithMaxValue = new List<RateWithMaxValue>();
        }

        /// <summary>
        /// Sums over the tiers. With no rates every total is 0.
        /// </summary>
        public double ExternalCost => BillableItems.Sum(i => i.ExternalCost);

        /// <summary>
        ///     This is what customer should pay to platform provider
        /// </summary>
        public double Margin => BillableItems.Sum(i => i.Margin);

        public double ExternalPrice => BillableItems.Sum(i => i.ExternalPrice);
        /// <summary>
        /// Rounds to two decimals before converting to decimal.
        /// </summary>
        public decimal ExternalPriceRounded { get { return (decimal) Math.Round(ExternalPrice, 2); } }

        #region these properties are probably not required, but still needed for backward compatibility in UI

        /// <summary>
        /// This is used as a fallback and in case Rates tier is not specified for the item. Is used for backward compatibility only.
        /// </summary>
        public double FirstMinimumValue
        {
            // Falls back to 0 when no tier exists.
            get { return _ratesWithMaxValue.FirstOrDefault()?.MinimumValue ?? 0; }
        }

        /// <summary>
        /// This is used as a fallback and in case Rates tier is not specified for the item. Is used for backward compatibility only.
        /// </summary>
        public double FirstPrice { get { return _ratesWithMaxValue.FirstOrDefault()?.Price ?? 0; } }

        public double Price { get; set; }

        public double FirstPriceWithMargin { get { return _ratesWithMaxValue.FirstOrDefault()?.PriceWithMargin ?? 0; } }

        public List<BillableItem> BillableItems
        {
            get
            {
                if (_billableItems == null)
                {
                    // Splits Billable over each tier's range. Take Billable 150 with tiers 0–100
                    // and 100–200: the first tier gets 100 and the second gets 50. An open tier
                    // (null maximum) takes everything above its minimum. A tier starting above
                    // Billable gets 0.
                    _billableItems = _ratesWithMaxValue.Select(r =>
                    {
                        return new BillableItem
                        {
                            MinimumValue = r.MinimumValue,
                            MaximumValue = r.MaximumValue,
                            MarginPercent = r.MarginPercent,
                            Price = r.Price,
                            BillableValue =
                                r.MaximumValue != null && Billable > r.MinimumValue && Billable < r.MaximumValue
                                    ? Billable - r.MinimumValue
                                    : r.MaximumValue != null && Billable >= r.MaximumValue
                                        ? r.MaximumValue.Value - r.MinimumValue
                                        : Math.Max(Billable - r.MinimumValue, 0)
                        };
                    }).ToList();
                }

                return _billableItems;
            }
        }

        #endregion

        #region properties with back fields

        /// <summary>
        /// Assigning a new list drops the cached BillableItems so they are rebuilt from the new
        /// tiers.
        /// </summary>
        public List<RateWithMaxValue> RatesWithMaxValue
        {
            get { return _ratesWithMaxValue; }
            set
            {
                _billableItems = null;
                _ratesWithMaxValue = value;
            }
        }

        public string Resource
        {
            get { return ResourceHelper.Resource(this.ResourceUri); }
        }

        public string ResourceGroup
        {
            get { return ResourceHelper.ResourceGroup(this.ResourceUri); }
        }

        #endregion

        // Set by EsMapper.ToConsumedReportItem for a line read from a partner invoice.
        public string ConsumedUnit { get; set; }
        public bool IsAccounted { get; set; }
        public bool IsFromPartnerInvoice { get; set; }
        public bool PartnerInvoiceNotBilled { get; set; }
        public BillableItem BillableItem { get; set; }
    

        /// <summary>
        /// The Azure subscription the usage was recorded under; the consumption report groups its items by it.
        /// </summary>
        public string SubscriptionId { get; set; }
    }
}
