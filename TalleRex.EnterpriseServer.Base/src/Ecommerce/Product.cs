using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    /// <summary>
    /// Catalogue plan; Prices holds its selectable price options.
    /// </summary>
    public class Product
    {
        public int PlanId { get; set; }
        public int? ImageId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public decimal? Cost { get; set; }
        public decimal? SetupFee { get; set; }
        public int? CategoryId { get; set; }
        public List<ProductPrice> Prices { get; set; }
        public string ProductInfo { get; set; }
        public bool? Popular { get; set; }
        public string TaxCategory { get; set; }
        public string TaxCategorySetup { get; set; }
        public decimal? DomainTransferFee { get; set; }
    }

    /// <summary>
    /// Price option for a plan; QuantityIntervals must be non-null for any scheme except PerUnit,
    /// because GetPrice sorts them before branching.
    /// </summary>
    public class ProductPrice
    {
        public int PriceId { get; set; }
        public int PlanId { get; set; }
        public decimal? Price { get; set; }
        public PriceIntervalUnit IntervalUnit { get; set; }
        public int Interval { get; set; }
        public string Name { get; set; }
        public DateTime? ArchivedAt { get; set; }
        public PricingScheme PricingScheme { get; set; }
        public List<ProductPriceQuantityInterval> QuantityIntervals { get; set; }
        public int? ParentPriceId { get; set; }
        public string ParentPlanName { get; set; }
        public bool Disabled { get; set; }
        public bool Custom { get; set; }
        public int? ParentPlanId { get; set; }
        public decimal? PrivateDomainPrice { get; set; }

        /// <summary>
        ///     Returns price based on provided quantity and quantity intervals for tiered, stairstep and volume pricing scheme.
        /// </summary>
        public decimal GetPrice(int quantity, ProductOverriddenPrice overriddenPrice, int privateDomainsQuantity = 0)
        {
            if (PricingScheme == PricingScheme.PerUnit)
            {
                // Private domains are charged separately from the rest, e.g. price 5, private
                // price 7, quantity 3 with 1 private: 5*2 + 7*1 = 17. An override price applies to
                // both parts.
                return (overriddenPrice?.Price ?? Price ?? 0) * (quantity - privateDomainsQuantity) + (overriddenPrice?.Price ?? PrivateDomainPrice ?? 0) * privateDomainsQuantity;
            }
            // A missing start means 1 and a missing end means no upper limit; the sort fixes the
            // order in which Tiered adds up the bands.
            var sortedOverriddenPriceQuantityIntervals = QuantityIntervals.OrderBy(o => o.StartingQuantity ?? 1).ThenBy(o => o.EndingQuantity ?? int.MaxValue).ThenBy(o => o.IntervalId);
            if (PricingScheme == PricingScheme.Tiered)
            {
                decimal totalPrice = 0;
                foreach (var qInt in sortedOverriddenPriceQuantityIntervals)
                {
                    // Bands that end below the quantity are charged in full; the band holding the
                    // quantity is charged up to the quantity and the loop stops. Example: bands
                    // 1-10 at 2 and 11+ at 1, quantity 15: 10*2 + 5*1 = 25.
                    if ((qInt.EndingQuantity ?? int.MaxValue) < quantity)
                    {
                        totalPrice += ((qInt.EndingQuantity ?? int.MaxValue) - (qInt.StartingQuantity ?? 1) + 1) * (overriddenPrice?.Price ?? qInt.Price);
                    }
                    else
                    {
                        totalPrice += (quantity - (qInt.StartingQuantity ?? 1) + 1) * (overriddenPrice?.Price ?? qInt.Price);
                        break;
                    }
                }

                return totalPrice;
            }
            else
            {
                // Uses the first interval that contains the quantity, in stored order; with no
                // match the price falls back to 0.
                var interval = QuantityIntervals.FirstOrDefault(o => (o.StartingQuantity ?? 1) <= quantity && (o.EndingQuantity ?? int.MaxValue) >= quantity);
                if (PricingScheme == PricingScheme.Stairstep)
                {
                    // Stairstep gives a flat amount for the band, not multiplied by quantity.
                    return overriddenPrice?.Price ?? interval?.Price ?? 0;
                }
                else if (PricingScheme == PricingScheme.Volume)
                {
                    return (overriddenPrice?.Price ?? interval?.Price ?? 0) * (quantity - privateDomainsQuantity) + (overriddenPrice?.Price ?? interval?.PrivateDomainPrice ?? 0) * privateDomainsQuantity;
                }
            }
            // Reached by any scheme not handled above.
            return 0;
        }
    }

    public class ProductPriceQuantityInterval
    {
        public int IntervalId { get; set; }
        public int PriceId { get; set; }
        public int? StartingQuantity { get; set; }
        public int? EndingQuantity { get; set; }
        public decimal Price { get; set; }
        public decimal? PrivateDomainPrice { get; set; }
    }

    /// <summary>
    /// Manual price override; a null field means that value is not overridden.
    /// </summary>
    public class ProductOverriddenPrice
    {
        public decimal? Price { get; set; }

        public decimal? SetupFee { get; set; }

        public bool IsEmpty => !Price.HasValue && !SetupFee.HasValue;
        public bool HasValue => !IsEmpty;

        /// <summary>
        /// Returns the same instance so calls can be chained; other value types change nothing.
        /// </summary>
        public ProductOverriddenPrice SetValue(decimal? value, ProductPriceValueType type)
        {
            switch (type)
            {
                case ProductPriceValueType.Price:
                    Price = value;
                    break;
                case ProductPriceValueType.SetupFee:
                    SetupFee = value;
                    break;
            }

            return this;
        }
    }
}
