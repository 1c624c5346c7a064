using System.Collections.Generic;
using Microsoft.AspNetCore.Http;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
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

        // A peer-role access level for every access question; users 7 (owned by 3), 9 (owned by 4) and their resellers 3 and 4.
        private static EcommerceController Controller(int level, UserInfo caller)
        {
            var data = global::System.Reflection.DispatchProxy.Create<IDataProvider, ProvisioningTests.Responder>();
            ((ProvisioningTests.Responder)(object)data).Answer = (name, args) => name == nameof(IDataProvider.GetPeerRoleAccess) ? level : null;
            var users = global::System.Reflection.DispatchProxy.Create<IUserController, ProvisioningTests.Responder>();
            ((ProvisioningTests.Responder)(object)users).Answer = (name, args) => name == nameof(IUserController.GetUserInternally) && args[0] is int id
                ? new UserInfoInternal { UserId = id, OwnerId = id switch { 7 => 3, 9 => 4, _ => 1 }, RoleId = id > 4 ? 3 : 2 }
                : null;
            var security = new SecurityContext(new HttpContextAccessor(), data, null, new Defer<IUserController>(() => users), null, null);
            security.Initialize(user: caller);
            return new EcommerceController(security, new Defer<IUserController>(() => users), null, null, null, null, null, null, null, data,
                null, null, null, null, null, null);
        }

        [Fact]
        public void Overriding_a_client_price_needs_edit_access_to_client_pricing_and_view_access_is_not_enough()
        {
            var peer = new UserInfo { UserId = 8, OwnerId = 1, RoleId = 3, IsPeer = true, PeerRoleId = 5 };

            Assert.False(Controller(1, peer).AllowChangeOverriddenPrice());
            Assert.Throws<BusinessErrorException>(() => Controller(1, peer).SetOverriddenPriceValue(2, 3, 4m, default));
            Assert.True(Controller(2, peer).AllowChangeOverriddenPrice());
        }

        [Fact]
        public void A_user_gets_no_balance_or_transaction_count_of_another_users_payment_profile()
        {
            var controller = Controller(0, new UserInfo { UserId = 7, OwnerId = 3, RoleId = 3 });

            Assert.Throws<BusinessErrorException>(() => controller.GetPaymentProfileBalance(9, 1));
            Assert.Throws<BusinessErrorException>(() => controller.GetPaymentProfileTransactionsDataSourceCount(9, 1));
        }
    }
}
