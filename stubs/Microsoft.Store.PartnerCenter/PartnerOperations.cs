// Stand-in for the operation classes of the Partner Center SDK (Microsoft.Store.PartnerCenter).
// The fluent paths can be walked, but every call that would reach the Partner Center service
// (Get, Create, Patch, Update, Delete, Query, ...) throws PartnerException.
using System;
using System.Threading.Tasks;
using Microsoft.Store.PartnerCenter.Exceptions;
using Microsoft.Store.PartnerCenter.Models;
using Microsoft.Store.PartnerCenter.Models.Agreements;
using Microsoft.Store.PartnerCenter.Models.Customers;
using Microsoft.Store.PartnerCenter.Models.Licenses;
using Microsoft.Store.PartnerCenter.Models.Offers;
using Microsoft.Store.PartnerCenter.Models.Orders;
using Microsoft.Store.PartnerCenter.Models.ProductUpgrades;
using Microsoft.Store.PartnerCenter.Models.Products;
using Microsoft.Store.PartnerCenter.Models.RateCards;
using Microsoft.Store.PartnerCenter.Models.Subscriptions;
using Microsoft.Store.PartnerCenter.Models.Usage;
using Microsoft.Store.PartnerCenter.Models.Users;
using Microsoft.Store.PartnerCenter.Models.Utilizations;

namespace Microsoft.Store.PartnerCenter
{
    public class AuthenticationToken
    {
        public AuthenticationToken(string token, DateTimeOffset expiryTime)
        {
            Token = token;
            ExpiryTime = expiryTime;
        }

        public string Token { get; }
        public DateTimeOffset ExpiryTime { get; }
    }

    public interface IPartnerCredentials
    {
        string PartnerServiceToken { get; }
    }

    public class PartnerService
    {
        public static PartnerService Instance { get; } = new PartnerService();

        public IAggregatePartner CreatePartnerOperations(IPartnerCredentials credentials)
        {
            return new AggregatePartner();
        }

        internal static PartnerException NoService()
        {
            return new PartnerException("Partner Center is not available: this build holds a stand-in for its SDK.");
        }
    }

    public interface IAggregatePartner
    {
        CustomerCollectionOperations Customers { get; }
        DomainCollectionOperations Domains { get; }
        AgreementDetailsCollectionOperations AgreementDetails { get; }
        OfferCollectionOperations Offers { get; }
        PartnerProfileOperations Profiles { get; }
        RateCardOperations RateCards { get; }
        ProductUpgradeCollectionOperations ProductUpgrades { get; }
        ProductCollectionOperations Products { get; }
        InvoiceCollectionOperations Invoices { get; }
        ResourceCollectionEnumeratorContainer Enumerators { get; }
    }

    internal class AggregatePartner : IAggregatePartner
    {
        public CustomerCollectionOperations Customers { get; } = new CustomerCollectionOperations();
        public DomainCollectionOperations Domains { get; } = new DomainCollectionOperations();
        public AgreementDetailsCollectionOperations AgreementDetails { get; } = new AgreementDetailsCollectionOperations();
        public OfferCollectionOperations Offers { get; } = new OfferCollectionOperations();
        public PartnerProfileOperations Profiles { get; } = new PartnerProfileOperations();
        public RateCardOperations RateCards { get; } = new RateCardOperations();
        public ProductUpgradeCollectionOperations ProductUpgrades { get; } = new ProductUpgradeCollectionOperations();
        public ProductCollectionOperations Products { get; } = new ProductCollectionOperations();
        public InvoiceCollectionOperations Invoices { get; } = new InvoiceCollectionOperations();
        public ResourceCollectionEnumeratorContainer Enumerators { get; } = new ResourceCollectionEnumeratorContainer();
    }

    /// <summary>Reads one resource or collection from the service.</summary>
    public class GetOperation<T>
    {
        public T Get()
        {
            throw PartnerService.NoService();
        }
    }

    public class CustomerCollectionOperations
    {
        public CustomerOperations this[string customerId] { get { return ById(customerId); } }
        public CustomerOperations ById(string customerId) { return new CustomerOperations(); }
        public Customer Create(Customer newCustomer) { throw PartnerService.NoService(); }
    }

    public class CustomerOperations : GetOperation<Customer>
    {
        public CustomerUsageBudgetOperations UsageBudget { get; } = new CustomerUsageBudgetOperations();
        public CustomerProfileCollectionOperations Profiles { get; } = new CustomerProfileCollectionOperations();
        public AgreementCollectionOperations Agreements { get; } = new AgreementCollectionOperations();
        public CustomerUserCollectionOperations Users { get; } = new CustomerUserCollectionOperations();
        public OrderCollectionOperations Orders { get; } = new OrderCollectionOperations();
        public SubscriptionCollectionOperations Subscriptions { get; } = new SubscriptionCollectionOperations();
        public GetOperation<ResourceCollection<Offer>> Offers { get; } = new GetOperation<ResourceCollection<Offer>>();
        public GetOperation<ResourceCollection<SubscribedSku>> SubscribedSkus { get; } = new GetOperation<ResourceCollection<SubscribedSku>>();
        public void Delete() { throw PartnerService.NoService(); }
        public Customer Patch(Customer customer) { throw PartnerService.NoService(); }
    }

    public class CustomerUsageBudgetOperations : GetOperation<SpendingBudget>
    {
        public SpendingBudget Patch(SpendingBudget budget) { throw PartnerService.NoService(); }
    }

    public class CustomerProfileCollectionOperations
    {
        public CustomerBillingProfileOperations Billing { get; } = new CustomerBillingProfileOperations();
    }

    public class CustomerBillingProfileOperations : GetOperation<CustomerBillingProfile>
    {
        public CustomerBillingProfile Update(CustomerBillingProfile profile) { throw PartnerService.NoService(); }
    }

    public class AgreementCollectionOperations
    {
        public Agreement Create(Agreement agreement) { throw PartnerService.NoService(); }
        public GetOperation<ResourceCollection<Agreement>> ByAgreementType(string agreementType) { return new GetOperation<ResourceCollection<Agreement>>(); }
    }

    public class AgreementDetailsCollectionOperations
    {
        public GetOperation<ResourceCollection<AgreementMetaData>> ByAgreementType(string agreementType) { return new GetOperation<ResourceCollection<AgreementMetaData>>(); }
    }

    public class DomainCollectionOperations
    {
        public DomainOperations ByDomain(string domain) { return new DomainOperations(); }
    }

    public class DomainOperations
    {
        public bool Exists() { throw PartnerService.NoService(); }
    }

    public class CustomerUserCollectionOperations : GetOperation<ResourceCollection<CustomerUser>>
    {
        public CustomerUserOperations ById(string userId) { return new CustomerUserOperations(); }
    }

    public class CustomerUserOperations : GetOperation<CustomerUser>
    {
        public GetOperation<ResourceCollection<License>> Licenses { get; } = new GetOperation<ResourceCollection<License>>();
        public LicenseUpdateOperations LicenseUpdates { get; } = new LicenseUpdateOperations();
    }

    public class LicenseUpdateOperations
    {
        public Task<LicenseUpdate> CreateAsync(LicenseUpdate update) { throw PartnerService.NoService(); }
    }

    public class OrderCollectionOperations
    {
        public Order Create(Order order) { throw PartnerService.NoService(); }
        public OrderOperations ById(string orderId) { return new OrderOperations(); }
    }

    public class OrderOperations : GetOperation<Order>
    {
        public Order Patch(Order order) { throw PartnerService.NoService(); }
    }

    public class SubscriptionCollectionOperations : GetOperation<ResourceCollection<Subscription>>
    {
        public SubscriptionOperations this[string subscriptionId] { get { return ById(subscriptionId); } }
        public SubscriptionOperations ById(string subscriptionId) { return new SubscriptionOperations(); }
    }

    public class SubscriptionOperations : GetOperation<Subscription>
    {
        public UtilizationCollectionOperations Utilization { get; } = new UtilizationCollectionOperations();
        public Subscription Patch(Subscription subscription) { throw PartnerService.NoService(); }
    }

    public class UtilizationCollectionOperations
    {
        public AzureUtilizationCollectionOperations Azure { get; } = new AzureUtilizationCollectionOperations();
    }

    public class AzureUtilizationCollectionOperations
    {
        public ResourceCollection<AzureUtilizationRecord> Query(DateTimeOffset startTime, DateTimeOffset endTime,
            AzureUtilizationGranularity granularity = AzureUtilizationGranularity.Daily, bool showDetails = true, int size = 1000)
        {
            throw PartnerService.NoService();
        }
    }

    public class OfferCollectionOperations
    {
        public OfferCountryOperations ByCountry(string country) { return new OfferCountryOperations(); }
    }

    public class OfferCountryOperations : GetOperation<ResourceCollection<Offer>>
    {
        public GetOperation<Offer> ById(string offerId) { return new GetOperation<Offer>(); }
    }

    public class PartnerProfileOperations
    {
        public GetOperation<Models.Partners.BillingProfile> BillingProfile { get; } = new GetOperation<Models.Partners.BillingProfile>();
    }

    public class RateCardOperations
    {
        public AzureRateCardOperations Azure { get; } = new AzureRateCardOperations();
    }

    public class AzureRateCardOperations
    {
        public AzureRateCard Get(string currency = null, string region = null) { throw PartnerService.NoService(); }
    }

    public class ProductUpgradeCollectionOperations
    {
        public ProductUpgradesEligibility CheckEligibility(ProductUpgradesRequest request) { throw PartnerService.NoService(); }
        public string Create(ProductUpgradesRequest request) { throw PartnerService.NoService(); }
        public ProductUpgradeOperations ById(string upgradeId) { return new ProductUpgradeOperations(); }
    }

    public class ProductUpgradeOperations
    {
        public ProductUpgradesStatus CheckStatus(ProductUpgradesRequest request) { throw PartnerService.NoService(); }
    }

    public class ProductCollectionOperations
    {
        public ProductCountryOperations ByCountry(string country) { return new ProductCountryOperations(); }
    }

    public class ProductCountryOperations
    {
        public GetOperation<ResourceCollection<Product>> ByTargetView(string targetView) { return new GetOperation<ResourceCollection<Product>>(); }
        public ProductOperations ById(string productId) { return new ProductOperations(); }
    }

    public class ProductOperations : GetOperation<Product>
    {
        public SkuCollectionOperations Skus { get; } = new SkuCollectionOperations();
    }

    public class SkuCollectionOperations : GetOperation<ResourceCollection<Sku>>
    {
        public SkuOperations ById(string skuId) { return new SkuOperations(); }
    }

    public class SkuOperations : GetOperation<Sku>
    {
        public GetOperation<ResourceCollection<Availability>> Availabilities { get; } = new GetOperation<ResourceCollection<Availability>>();
    }

    public class InvoiceCollectionOperations
    {
        public InvoiceOperations ById(string invoiceId) { return new InvoiceOperations(); }
    }

    public class InvoiceOperations
    {
        public GetOperation<ResourceCollection<Models.Invoices.InvoiceLineItem>> By(string provider, string invoiceLineItemType, string currencyCode, string period, int? size = null)
        {
            return new GetOperation<ResourceCollection<Models.Invoices.InvoiceLineItem>>();
        }
    }

    public class ResourceCollectionEnumeratorContainer
    {
        public UtilizationEnumeratorContainer Utilization { get; } = new UtilizationEnumeratorContainer();
        public ResourceCollectionEnumeratorFactory<Models.Invoices.InvoiceLineItem> InvoiceLineItems { get; } = new ResourceCollectionEnumeratorFactory<Models.Invoices.InvoiceLineItem>();
    }

    public class UtilizationEnumeratorContainer
    {
        public ResourceCollectionEnumeratorFactory<AzureUtilizationRecord> Azure { get; } = new ResourceCollectionEnumeratorFactory<AzureUtilizationRecord>();
    }

    public class ResourceCollectionEnumeratorFactory<T>
    {
        public IResourceCollectionEnumerator<ResourceCollection<T>> Create(ResourceCollection<T> firstPage)
        {
            return new ResourceCollectionEnumerator<T>(firstPage);
        }
    }

    public interface IResourceCollectionEnumerator<TCollection>
    {
        bool HasValue { get; }
        TCollection Current { get; }
        void Next();
    }

    /// <summary>
    /// Walks the pages of a collection: the first page is the one it is created with; the next
    /// pages would come from the service, so Next ends the walk when there is none.
    /// </summary>
    internal class ResourceCollectionEnumerator<T> : IResourceCollectionEnumerator<ResourceCollection<T>>
    {
        public ResourceCollectionEnumerator(ResourceCollection<T> firstPage)
        {
            Current = firstPage;
        }

        public bool HasValue { get { return Current != null; } }
        public ResourceCollection<T> Current { get; private set; }

        public void Next()
        {
            if (Current?.Links?.Next != null)
            {
                throw PartnerService.NoService();
            }
            Current = null;
        }
    }
}

namespace Microsoft.Store.PartnerCenter.Extensions
{
    public class PartnerCredentials
    {
        public static PartnerCredentials Instance { get; } = new PartnerCredentials();

        public IPartnerCredentials GenerateByUserCredentials(string clientId, AuthenticationToken authenticationToken,
            Func<AuthenticationToken, Task<AuthenticationToken>> tokenRefresher = null)
        {
            return new UserPartnerCredentials(clientId, authenticationToken, tokenRefresher);
        }

        private class UserPartnerCredentials : IPartnerCredentials
        {
            private readonly AuthenticationToken _token;

            public UserPartnerCredentials(string clientId, AuthenticationToken token, Func<AuthenticationToken, Task<AuthenticationToken>> refresher)
            {
                _token = token;
            }

            public string PartnerServiceToken { get { return _token?.Token; } }
        }
    }
}

namespace Microsoft.Store.PartnerCenter.Exceptions
{
    public class PartnerException : Exception
    {
        public PartnerException(string message) : base(message)
        {
            ServiceErrorPayload = new ApiFault { ErrorMessage = message };
        }

        public ApiFault ServiceErrorPayload { get; set; }
    }

    public class ApiFault
    {
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public System.Collections.Generic.IEnumerable<object> ErrorData { get; set; } = new object[0];
    }
}
