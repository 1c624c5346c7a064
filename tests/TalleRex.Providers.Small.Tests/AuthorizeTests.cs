using System;
using TalleRex.Providers;
using TalleRex.Providers.Ecommerce;
using TalleRex.Providers.Ecommerce.Authorize;
using Xunit;

namespace TalleRex.Providers.Small.Tests
{
    public class AuthorizeTests
    {
        private static Authorize Provider() => new Authorize
        {
            ProviderSettings = new ServiceProviderSettings(new[] { "Environment=SANDBOX", "ApiLoginIDForTest=login", "ApiTransactionKeyForTest=key", "TaxJarApiToken=token" })
        };

        [Fact]
        public void CredentialsTheGatewayRefusesAreReportedInvalid()
        {
            Assert.False(Provider().VerifySettings("login", "key", "SANDBOX"));
        }

        [Fact]
        public void WithNoEnvironmentSetTheSandboxCredentialsAreSent()
        {
            var provider = new Authorize { ProviderSettings = new ServiceProviderSettings(new[] { "ApiLoginID=live", "ApiLoginIDForTest=login" }) };

            Assert.Equal("login", provider.Settings.name);
        }

        [Fact]
        public void ATransactionTheGatewayDoesNotApproveThrowsItsMessage()
        {
            var ex = Assert.ThrowsAny<Exception>(() => Provider().CreateTransaction("c1",
                new Transaction { PaymentProfileId = "p1", Amount = 12.5m, TransactionType = TransactionType.AuthCaptureTransaction }));

            Assert.Contains("not reachable", ex.Message);
        }

        [Fact]
        public void WithoutTheTaxServiceAnOrderIsPricedWithoutTax()
        {
            var price = Provider().GetTaxForOrder(new[]
            {
                new TaxJarLineItem { Id = 7, Quantity = 2, UnitPrice = 5.00m },
                new TaxJarLineItem { Id = 7, Quantity = 1, UnitPrice = 3.50m }
            }, new TaxJarAddress { Country = "US", Zip = "10001" }, new TaxJarAddress[0]);

            Assert.Equal(13.50m, price.Amount);
            Assert.Equal(0m, price.TaxAmount);
            Assert.Equal(13.50m, price.TotalAmount);
        }
    }
}
