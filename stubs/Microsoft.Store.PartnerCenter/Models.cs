// Stand-in for the model classes of the Partner Center SDK (Microsoft.Store.PartnerCenter.Models.*):
// the properties the callers read and set, holding data only.
using System;
using System.Collections.Generic;

namespace Microsoft.Store.PartnerCenter.Models
{
    public class ResourceAttributes
    {
        public string ObjectType { get; set; }
        public string Etag { get; set; }
    }

    public abstract class ResourceBase
    {
        public ResourceAttributes Attributes { get; set; } = new ResourceAttributes();
    }

    public class Link
    {
        public Uri Uri { get; set; }
        public string Method { get; set; }
    }

    public class StandardResourceCollectionLinks
    {
        public Link Self { get; set; }
        public Link Next { get; set; }
    }

    public class ResourceCollection<T> : ResourceBase
    {
        public IEnumerable<T> Items { get; set; } = new T[0];
        public int TotalCount { get; set; }
        public StandardResourceCollectionLinks Links { get; set; }
    }

    public class Address
    {
        public string Country { get; set; }
        public string Region { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string PostalCode { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhoneNumber { get; set; }
    }
}

namespace Microsoft.Store.PartnerCenter.Models.Customers
{
    public enum CustomerPartnerRelationship
    {
        Unknown,
        Reseller,
        Advisor,
        None
    }

    public class Customer : ResourceBase
    {
        public string Id { get; set; }
        public CustomerCompanyProfile CompanyProfile { get; set; }
        public CustomerBillingProfile BillingProfile { get; set; }
        public CustomerPartnerRelationship RelationshipToPartner { get; set; }
        public bool? AllowDelegatedAccess { get; set; }
    }

    public class CustomerCompanyProfile : ResourceBase
    {
        public string TenantId { get; set; }
        public string Domain { get; set; }
        public string CompanyName { get; set; }
    }

    public class CustomerBillingProfile : ResourceBase
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Culture { get; set; }
        public string Language { get; set; }
        public string CompanyName { get; set; }
        public Address DefaultAddress { get; set; }
    }
}

namespace Microsoft.Store.PartnerCenter.Models.Partners
{
    public class BillingProfile : ResourceBase
    {
        public Address Address { get; set; }
        public string CompanyName { get; set; }
        public string BillingCurrency { get; set; }
    }
}

namespace Microsoft.Store.PartnerCenter.Models.Usage
{
    public class SpendingBudget : ResourceBase
    {
        public decimal? Amount { get; set; }
    }
}

namespace Microsoft.Store.PartnerCenter.Models.Agreements
{
    public class Contact
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
    }

    public class Agreement : ResourceBase
    {
        public string TemplateId { get; set; }
        public DateTime DateAgreed { get; set; }
        public Contact PrimaryContact { get; set; }
        public string Type { get; set; }
        public System.Guid? AttestationId { get; set; }
    }

    public class AgreementMetaData : ResourceBase
    {
        public string TemplateId { get; set; }
        public string AgreementType { get; set; }
    }
}

namespace Microsoft.Store.PartnerCenter.Models.Users
{
    public class CustomerUser : ResourceBase
    {
        public string Id { get; set; }
        public string UserPrincipalName { get; set; }
        public string DisplayName { get; set; }
    }
}

namespace Microsoft.Store.PartnerCenter.Models.Licenses
{
    public class ProductSku
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class ServicePlan
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string ServiceName { get; set; }
        public string CapabilityStatus { get; set; }
        public string TargetType { get; set; }
    }

    public class License : ResourceBase
    {
        public ProductSku ProductSku { get; set; }
        public IEnumerable<ServicePlan> ServicePlans { get; set; } = new ServicePlan[0];
    }

    public class SubscribedSku : ResourceBase
    {
        public ProductSku ProductSku { get; set; }
        public int ActiveUnits { get; set; }
        public int SuspendedUnits { get; set; }
    }

    public class LicenseAssignment
    {
        public string SkuId { get; set; }
        public IEnumerable<string> ExcludedPlans { get; set; }
    }

    public class LicenseUpdate : ResourceBase
    {
        public IEnumerable<LicenseAssignment> LicensesToAssign { get; set; }
        public IEnumerable<string> LicensesToRemove { get; set; }
    }
}

namespace Microsoft.Store.PartnerCenter.Models.Offers
{
    public enum BillingCycleType
    {
        Unknown,
        Monthly,
        Annual,
        None,
        OneTime
    }

    public class OfferProduct
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class Offer : ResourceBase
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsAddOn { get; set; }
        public Uri Uri { get; set; }
        public string UnitType { get; set; }
        public IEnumerable<string> PrerequisiteOffers { get; set; } = new string[0];
        public OfferProduct Product { get; set; }
    }
}

namespace Microsoft.Store.PartnerCenter.Models.Orders
{
    public class OrderLineItem
    {
        public string OfferId { get; set; }
        public string FriendlyName { get; set; }
        public int Quantity { get; set; }
        public string ParentSubscriptionId { get; set; }
        public string PartnerIdOnRecord { get; set; }
    }

    public class Order : ResourceBase
    {
        public string Id { get; set; }
        public string ReferenceCustomerId { get; set; }
        public Offers.BillingCycleType BillingCycle { get; set; }
        public IEnumerable<OrderLineItem> LineItems { get; set; }
    }
}

namespace Microsoft.Store.PartnerCenter.Models.Invoices
{
    public enum BillingType
    {
        None,
        Usage,
        License
    }

    public abstract class InvoiceLineItem : ResourceBase
    {
    }
}

namespace Microsoft.Store.PartnerCenter.Models.Subscriptions
{
    public enum SubscriptionStatus
    {
        None,
        Active,
        Suspended,
        Deleted
    }

    public enum SuspensionReason
    {
        CustomerRequest,
        BillingProblem
    }

    public class SubscriptionLinks
    {
        public Link Offer { get; set; }
    }

    public class Subscription : ResourceBase
    {
        public string Id { get; set; }
        public string OfferId { get; set; }
        public string OfferName { get; set; }
        public string FriendlyName { get; set; }
        public int Quantity { get; set; }
        public string UnitType { get; set; }
        public string ParentSubscriptionId { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime EffectiveStartDate { get; set; }
        public DateTime CommitmentEndDate { get; set; }
        public SubscriptionStatus Status { get; set; }
        public IEnumerable<string> SuspensionReasons { get; set; }
        public bool AutoRenewEnabled { get; set; }
        public Invoices.BillingType BillingType { get; set; }
        public string PartnerId { get; set; }
        public string OrderId { get; set; }
        public SubscriptionLinks Links { get; set; }
    }
}

namespace Microsoft.Store.PartnerCenter.Models.RateCards
{
    public class AzureMeter
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public IDictionary<decimal, decimal> Rates { get; set; } = new Dictionary<decimal, decimal>();
        public IEnumerable<string> Tags { get; set; } = new string[0];
        public string Category { get; set; }
        public string Subcategory { get; set; }
        public string Region { get; set; }
        public string Unit { get; set; }
        public decimal IncludedQuantity { get; set; }
        public DateTime EffectiveDate { get; set; }
    }

    public class AzureRateCard : ResourceBase
    {
        public string Currency { get; set; }
        public bool IsTaxIncluded { get; set; }
        public string Locale { get; set; }
        public IEnumerable<AzureMeter> Meters { get; set; } = new AzureMeter[0];
    }
}

namespace Microsoft.Store.PartnerCenter.Models.Utilizations
{
    public enum AzureUtilizationGranularity
    {
        Daily,
        Hourly
    }

    public class AzureResource
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public string Subcategory { get; set; }
        public string Region { get; set; }
    }

    public class AzureInstanceData
    {
        public Uri ResourceUri { get; set; }
        public string Location { get; set; }
        public string PartNumber { get; set; }
        public string OrderNumber { get; set; }
        public IDictionary<string, string> Tags { get; set; }
    }

    public class AzureUtilizationRecord : ResourceBase
    {
        public DateTimeOffset UsageStartTime { get; set; }
        public DateTimeOffset UsageEndTime { get; set; }
        public AzureResource Resource { get; set; }
        public decimal Quantity { get; set; }
        public string Unit { get; set; }
        public IDictionary<string, string> InfoFields { get; set; }
        public AzureInstanceData InstanceData { get; set; }
    }
}

namespace Microsoft.Store.PartnerCenter.Models.ProductUpgrades
{
    public class ProductUpgradesRequest : ResourceBase
    {
        public string CustomerId { get; set; }
        public string ProductFamily { get; set; }
    }

    public class ProductUpgradesEligibility : ResourceBase
    {
        public string CustomerId { get; set; }
        public bool IsEligible { get; set; }
        public string Reason { get; set; }
    }

    public class ProductUpgradesStatus : ResourceBase
    {
        public string Id { get; set; }
        public string Status { get; set; }
    }
}

namespace Microsoft.Store.PartnerCenter.Models.Products
{
    public class Product : ResourceBase
    {
        public string Id { get; set; }
        public string Title { get; set; }
    }

    public class Sku : ResourceBase
    {
        public string Id { get; set; }
        public string Title { get; set; }
    }

    public class Availability : ResourceBase
    {
        public string Id { get; set; }
        public string CatalogItemId { get; set; }
        public Product Product { get; set; }
    }
}
