using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class EcommercePriceTests
    {
        // EcommerceDataProvider prorates and sums subscription charges with the two-argument GetPrice (no private domains).
        [Fact]
        public void A_subscription_price_without_private_domains_is_quantity_times_the_unit_or_overridden_price()
        {
            var perUnit = new ProductPrice { PricingScheme = PricingScheme.PerUnit, Price = 5m, PrivateDomainPrice = 7m };
            Assert.Equal(15m, perUnit.GetPrice(3, null));
            Assert.Equal(12m, perUnit.GetPrice(3, new ProductOverriddenPrice { Price = 4m }));

            var tiered = new ProductPrice
            {
                PricingScheme = PricingScheme.Tiered,
                QuantityIntervals = new List<ProductPriceQuantityInterval>
                {
                    new ProductPriceQuantityInterval { StartingQuantity = 1, EndingQuantity = 10, Price = 2m },
                    new ProductPriceQuantityInterval { StartingQuantity = 11, EndingQuantity = null, Price = 1m }
                }
            };
            Assert.Equal(25m, tiered.GetPrice(15, null));
        }
    }
}
