// Stand-in for the TaxJar client (package Taxjar, which no registry here serves). TaxJar is a
// cloud tax-rate service and is not rebuilt: every call throws TaxjarException as an unreachable
// service would, so callers take their own failure paths. Only the members that TalleRex.Providers.Ecommerce.Authorize
// (TalleRex.Providers.Ecommerce.Authorize) calls are here.
using System;
using System.Collections.Generic;

namespace Taxjar
{
    public class TaxjarException : Exception
    {
        public TaxjarException(string message) : base(message) { }
    }

    public class RateResponseAttributes
    {
        public string Zip { get; set; }
        public string State { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
    }

    public class TaxResponseAttributes
    {
        public decimal AmountToCollect { get; set; }
        public decimal Rate { get; set; }
    }

    public class OrderResponseAttributes
    {
        public string TransactionId { get; set; }
    }

    public class Category
    {
        public string Name { get; set; }
        public string ProductTaxCode { get; set; }
        public string Description { get; set; }
    }

    public class TaxjarApi
    {
        public TaxjarApi(string token)
        {
            ApiToken = token;
        }

        public string ApiToken { get; }

        private T Unreachable<T>()
        {
            throw new TaxjarException("TaxJar is not reachable: the TaxJar client is a stand-in here.");
        }

        public RateResponseAttributes RatesForLocation(string zip, object parameters = null) => Unreachable<RateResponseAttributes>();

        public TaxResponseAttributes TaxForOrder(object parameters) => Unreachable<TaxResponseAttributes>();

        public OrderResponseAttributes CreateOrder(object parameters) => Unreachable<OrderResponseAttributes>();

        public List<Category> Categories() => Unreachable<List<Category>>();
    }
}
