/*
 * Wraps Partner Center SDK calls made through the inherited UserPartnerOperations and turns the
 * SDK's models into this program's own types through a family of static and instance Convert
 * overloads. It covers Azure rate cards, per-subscription Azure utilization records,
 * subscriptions, the partner billing profile, a customer's delegated-access flag, unbilled daily
 * rated usage line items, Azure product upgrades and the Azure plan catalog item id. Both
 * utilization readers query with a page size of 100 and drop or merge repeats by a key of resource
 * id, start, end and the URI from GetResourceUri. Every converted utilization record has its time
 * window adjusted to one hour. Failures while reading or converting data are mostly rethrown as
 * ApplicationException carrying context.
 */
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.o365.Api.Entities.PartnerCenterRestApi.AzurePlan;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TalleRex.Base.Extensions;
using Microsoft.Store.PartnerCenter.Exceptions;
using Microsoft.Store.PartnerCenter.Models.ProductUpgrades;
using Microsoft.Store.PartnerCenter.Models.Utilizations;
using SubscriptionStatus = TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.SubscriptionStatus;
using BillingType = TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.BillingType;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBilling;

namespace TalleRex.Providers.o365.Api
{
    public class PartnerCenterApiClientAzure : PartnerCenterApiClientBase
    {
        /// <summary>
        /// Page size for utilization and the threshold in the obsolete reader: a query whose
        /// TotalCount is below this value is taken as the final one.
        /// </summary>
        private readonly int _pageSizeForAzureUtilizationRecords = 100;

        public PartnerCenterApiClientAzure(string applicationId, string partnerUserName, string partnerPassword, string cspApplicationId, string cspApplicationSecret, string partnerId, string refreshToken, bool useRefreshToken) : base(applicationId, partnerUserName, partnerPassword, cspApplicationId, cspApplicationSecret, partnerId, refreshToken, useRefreshToken)
        {
        }

        /// <summary>
        /// Currency and region go to the SDK as given, so null passes straight through; the SDK
        /// rate card is then copied by the static Convert below.
        /// </summary>
        public RateCard GetAzureRateCard(string currency = null, string region = null)
        {
            var azureRateCard = UserPartnerOperations.RateCards.Azure.Get(currency,region);
            return Convert(azureRateCard);
        }

        /// <summary>
        /// Copies the card header and each meter into the program's RateCard. Decimal quantities
        /// and rate pairs are cast to double, and each rate key and value pair becomes one Rate
        /// built from that key and value in that order.
        /// </summary>
        static RateCard Convert(Microsoft.Store.PartnerCenter.Models.RateCards.AzureRateCard azureRateCard)
        {
            var rateCard = new RateCard
            {
                Currency = azureRateCard.Currency,
                IsTaxIncluded = azureRateCard.IsTaxIncluded,
                Locale = azureRateCard.Locale
            };

            foreach (var meter in azureRateCard.Meters)
            {
                var metAdd = new Meter
                {
                    ResourceId = meter.Id,
                    Name = meter.Name,
                    Category = meter.Category,
                    Subcategory = meter.Subcategory,
                    Region = meter.Region,
                    Unit = meter.Unit,
                    IncludedQuantity = (double)meter.IncludedQuantity,
                    EffectiveDate = meter.EffectiveDate,
                    Tags = meter.Tags.ToList(),
                    Rates = meter.Rates.Select(pair => new Rate((double)pair.Key, (double)pair.Value)).ToList()
                };
                // Meters are appended in the order the SDK enumerates them.
                rateCard.Meters.Add(metAdd);
            }

            return rateCard;
        }

        /// <summary>
        /// Pages by moving the query start instead of using the enumerator's Next. Each pass
        /// queries from startTime to endTimeUtc, reads only that query's first page, converts items
        /// not already seen, and moves startTime to the last item's start. The loop ends when the
        /// enumerator has no value or when TotalCount is under the page size. Repeats are dropped,
        /// not merged.
        /// </summary>
        [Obsolete]
        public IEnumerable<UtilizationRecord> GetAzureUtilizationRecordsWorkaroundApiBug(string customerId, string subscriptionId, DateTime startTimeUtc, DateTime endTimeUtc, UtilizationGranularity granularity = UtilizationGranularity.Daily)
        {
            var returnValue = new List<UtilizationRecord>();
            // Used as a set of seen records, so its bool value is always true.
            var aggregatedRecordCheck = new Dictionary<Tuple<string, DateTime, DateTime, string>, bool>(); // ResourceId, StartDate, EndDate, ResourceUri
            var aggregatePartner = UserPartnerOperations;
            var startTime = startTimeUtc;
            // Despite its name, this holds the end time of the most recently processed item, not a
            // maximum; it is only used to jump past a page whose items all share one start.
            var maxEndTime = startTimeUtc;
            while(true)
            {
                var queryStartTime = startTime;
                // The subscription id is upper-cased here before it indexes the subscription
                // collection.
                var filter = aggregatePartner.Customers[customerId].Subscriptions[subscriptionId.ToUpper()].Utilization.Azure.Query(
                    new DateTimeOffset(queryStartTime, new TimeSpan(0)),
                    new DateTimeOffset(endTimeUtc, new TimeSpan(0)),
                    granularity == UtilizationGranularity.Daily ? Microsoft.Store.PartnerCenter.Models.Utilizations.AzureUtilizationGranularity.Daily : Microsoft.Store.PartnerCenter.Models.Utilizations.AzureUtilizationGranularity.Hourly,
                    true,
                    _pageSizeForAzureUtilizationRecords
                    );

                var record = aggregatePartner.Enumerators.Utilization.Azure.Create(filter);
                if (!record.HasValue)
                    break;

                // The next query starts at the previous page's last start time, so items at that
                // exact start come back again; the key check below removes them.
                foreach (var item in filter.Items.Where(u => u.UsageStartTime.UtcDateTime >= queryStartTime))
                {
                    startTime = item.UsageStartTime.UtcDateTime;
                    maxEndTime = item.UsageEndTime.UtcDateTime;
                    var key = new Tuple<string, DateTime, DateTime, string>(item.Resource.Id, item.UsageStartTime.UtcDateTime,
                        item.UsageEndTime.UtcDateTime, GetResourceUri(item));
                    if (aggregatedRecordCheck.ContainsKey(key))
                        continue;

                    var utilizationRecord = Convert(item);
                    returnValue.Add(utilizationRecord);
                    aggregatedRecordCheck.Add(key, true);
                }
                // Fewer total records than one page means the current query already returned
                // everything left.
                if(filter.TotalCount < _pageSizeForAzureUtilizationRecords)
                {
                    break;
                }
                // Prevents an endless repeat. Example: all 100 items start at 10:00 and the last
                // ends at 11:00, so startTime stays at 10:00 and equals the first item's start.
                // The next query would return the same page, so startTime jumps to 11:00.
                if (startTime == filter.Items.First().UsageStartTime.UtcDateTime)
                {
                    startTime = maxEndTime;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Any exception during mapping or adjustment is rethrown as ApplicationException whose
        /// message is the source record serialized to JSON. A null InstanceData gives empty
        /// Location, PartNumber and OrderNumber and null Tags. A null InfoFields gives null
        /// InfoFields.
        /// </summary>
        static UtilizationRecord Convert(Microsoft.Store.PartnerCenter.Models.Utilizations.AzureUtilizationRecord azureUtilizationRecord)
        {
            try
            {
                var returnValue = new UtilizationRecord
                {
                    UsageStartTimeUtc = azureUtilizationRecord.UsageStartTime.UtcDateTime,
                    UsageEndTimeUtc = azureUtilizationRecord.UsageEndTime.UtcDateTime,
                    OriginTimeOffset = azureUtilizationRecord.UsageStartTime.Offset.TotalHours,
                    ResourceId = azureUtilizationRecord.Resource.Id,
                    ResourceName = azureUtilizationRecord.Resource.Name,
                    ResourceCategory = azureUtilizationRecord.Resource.Category,
                    ResourceSubcategory = azureUtilizationRecord.Resource.Subcategory,
                    Quantity = (double)azureUtilizationRecord.Quantity,
                    Unit = azureUtilizationRecord.Unit,
                    InfoFields = azureUtilizationRecord.InfoFields?.Select(f => new NameAndValue { Name = f.Key, Value = f.Value }).ToList(),
                    ResourceUri = GetResourceUri(azureUtilizationRecord),
                    Location = azureUtilizationRecord.InstanceData?.Location ?? "",
                    PartNumber = azureUtilizationRecord.InstanceData?.PartNumber ?? "",
                    OrderNumber = azureUtilizationRecord.InstanceData?.OrderNumber ?? "",
                    Tags = azureUtilizationRecord.InstanceData?.Tags?.Select(t => new NameAndValue { Name = t.Key, Value = t.Value }).ToList(),
                    AttributesObjectType = azureUtilizationRecord.Attributes.ObjectType,
                };

                // Устранение нередко встречавшиехся несоответсвей записей утилизации.
                // * Период записи не равен 1 часу. В основном встречался 2-ух часовой диапазон, но были и тоже неправильные 24-дневные.
                if (returnValue.UsageEndTimeUtc.Subtract(returnValue.UsageStartTimeUtc).Hours > 1)
                {
                    // Only the Hours component of the span is checked. A 10:00–12:00 record
                    // becomes 10:00–11:00.
                    returnValue.UsageEndTimeUtc = returnValue.UsageStartTimeUtc.AddHours(1);
                }
                // * Записи с одинаковым временем начала и окончания использования. Так быть не должно.
                if (returnValue.UsageStartTimeUtc == returnValue.UsageEndTimeUtc)
                {
                    // This runs after the truncation above, so a 10:00–10:00 record becomes
                    // 09:00–10:00.
                    returnValue.UsageStartTimeUtc = returnValue.UsageEndTimeUtc.AddHours(-1);
                }

                return returnValue;
            }
            catch (Exception e)
            {
                throw new ApplicationException(azureUtilizationRecord == null ? "azureUtilizationRecord: null" : JsonConvert.SerializeObject(azureUtilizationRecord), e);
            }
        }

        /// <summary>
        /// Gives the URI used both for the duplicate key and for UtilizationRecord.ResourceUri, so
        /// the two always agree. If InstanceData is null, the info fields are joined as
        /// "/key/value" per pair, e.g. {a:1, b:2} gives "/a/1/b/2". With no info fields either, the
        /// result is an empty string.
        /// </summary>
        static string GetResourceUri(Microsoft.Store.PartnerCenter.Models.Utilizations.AzureUtilizationRecord azureUtilizationRecord)
        {
            var returnValue = azureUtilizationRecord.InstanceData?.ResourceUri.ToString();
            if (returnValue == null)
            {
                if (azureUtilizationRecord.InfoFields != null)
                {
                    return azureUtilizationRecord.InfoFields.Aggregate("",
                        (string s, System.Collections.Generic.KeyValuePair<string, string> pair) =>
                            s + "/" + pair.Key + "/" + pair.Value);
                }
                returnValue = "";
            }
            return returnValue;
        }

        /// <summary>
        /// Reads every page of one subscription's utilization for the window. The query is retried
        /// with an earlier end time, and duplicate records are merged by adding their quantities.
        /// Hourly granularity is the default here, unlike the obsolete method.
        /// </summary>
        public IEnumerable<UtilizationRecord> GetAzureUtilizationRecords(string customerId, string subscriptionId, DateTime startTimeUtc, DateTime endTimeUtc, UtilizationGranularity granularity = UtilizationGranularity.Hourly)
        {
            var returnValue = new List<UtilizationRecord>();
            var aggregatePartner = UserPartnerOperations;
            //2019-02-28T18:00:00.0000 Future date don't exists in tables of Azure consumption
            Microsoft.Store.PartnerCenter.Models.ResourceCollection<Microsoft.Store.PartnerCenter.Models.Utilizations.AzureUtilizationRecord> resource = null;
            // Five attempts in all. Example: with end 18:00 the attempts use 18:00, 17:00, 16:00,
            // 15:00 and 14:00 before giving up.
            int retryCount = 0;
            const int maxRetryCount = 5;
            System.Exception preExeption;
            while (true)
            {
                // Cleared on each pass, so a final failure reports only the last attempt's
                // exception, or none if the query just returned null.
                preExeption = null;
                try
                {
                    // The subscription id is passed as given, without upper-casing.
                    resource = aggregatePartner.Customers[customerId].Subscriptions[subscriptionId]
                        .Utilization.Azure.Query(
                            new DateTimeOffset(startTimeUtc, new TimeSpan(0)),
                            new DateTimeOffset(endTimeUtc, new TimeSpan(0)),
                            granularity == UtilizationGranularity.Daily ? Microsoft.Store.PartnerCenter.Models.Utilizations.AzureUtilizationGranularity.Daily : Microsoft.Store.PartnerCenter.Models.Utilizations.AzureUtilizationGranularity.Hourly,
                            true,
                            _pageSizeForAzureUtilizationRecords
                        );
                }
                catch (System.Exception exc)
                {
                    preExeption = exc;
                }

                if(resource != null)
                    break;
                
                retryCount++;
                if(retryCount >= maxRetryCount)
                    break;
                // Each failed attempt moves the end back an hour. When all attempts fail, the
                // exception message shows this decremented end, e.g. 14:00 for an 18:00 request.
                endTimeUtc = endTimeUtc.AddHours(-1);
            }

            if(resource == null)
                throw new System.ApplicationException($@"'Utilization Records' from {startTimeUtc}(UTC) to {endTimeUtc}(UTC) are requested with fail. {preExeption?.Message}. " +
                    @"Try to repeat collecting later.", preExeption);

            // The enumerator walks every page of the query result through Next below.
            var record = aggregatePartner.Enumerators.Utilization.Azure.Create(resource);
            if (record == null)
                throw new System.ApplicationException(@"'Utilization Records Enumerator' is requested with fail. Try to repeat collecting later.");

            var recordCheck = new Dictionary<Tuple<string, DateTime, DateTime, string>, bool>(); // ResourceId, StartDate, EndDate, ResourceUri
            // Each page is checked for null, and a missing page aborts the whole collection with
            // an exception.
            while (record.HasValue)
            {
                var azureUtilizationRecordPage = record.Current;
                if(azureUtilizationRecordPage == null)
                    throw new System.ApplicationException(@"'Utilization Records Page' is requested with fail. Try to repeat collecting later.");

                // Records starting before the requested start are left out.
                foreach (var item in azureUtilizationRecordPage.Items.Where(u => u.UsageStartTime.UtcDateTime >= startTimeUtc))
                {
                    var utilizationRecord = Convert(item);
                    var key = new Tuple<string, DateTime, DateTime, string>(item.Resource.Id, item.UsageStartTime.UtcDateTime,
                        item.UsageEndTime.UtcDateTime, GetResourceUri(item));
                    // A repeated key adds its quantity to the record kept first instead of adding
                    // a new row.
                    if (recordCheck.ContainsKey(key))
                    {
                        // Find matches on the normalized times set by Convert. Since those are
                        // derived from the same raw times as the key, the first record stored
                        // under this key always matches, and rec is not null here.
                        var rec = returnValue.Find(existing =>
                            existing.UsageStartTimeUtc == utilizationRecord.UsageStartTimeUtc &&
                            existing.UsageEndTimeUtc == utilizationRecord.UsageEndTimeUtc &&
                            existing.ResourceId == utilizationRecord.ResourceId &&
                            existing.ResourceUri == utilizationRecord.ResourceUri);
                        rec.Quantity += utilizationRecord.Quantity;
                        continue;
                    }
                    recordCheck.Add(key, true);
                    returnValue.Add(utilizationRecord);
                }
                record.Next();
            }

            return returnValue;
        }
        
        public Subscription GetCustomerSubscription(string customerId, string subscriptionId)
        {
            // All of the customer's subscriptions are fetched and the id is matched without regard
            // to case. When nothing matches, an exception reports that the subscription was not found.
            var subscription = UserPartnerOperations.Customers.ById(customerId).Subscriptions.Get().Items.FirstOrDefault(s => s.Id.EqualsCI(subscriptionId));
            if (subscription == null)
                throw new System.ApplicationException($@"Subscription '{subscriptionId}' is not found for customer '{customerId}'.");
            return Convert(subscription);
        }

        /// <summary>
        /// Reads the current subscription, changes only FriendlyName, and sends the whole object
        /// back with Patch. Both calls use the upper-cased id.
        /// </summary>
        public void UpdateSubscriptionFriendlyName(string customerId, string subscriptionId, string newFriendlyName)
        {
            var s = UserPartnerOperations.Customers.ById(customerId).Subscriptions.ById(subscriptionId.ToUpper()).Get();
            s.FriendlyName = newFriendlyName;
            UserPartnerOperations.Customers.ById(customerId).Subscriptions.ById(subscriptionId.ToUpper()).Patch(s);
        }

        /// <summary>
        /// Status maps Active to Active, Suspended to Suspended and Deleted to Disabled; any other
        /// status becomes Expired. Billing type maps License and Usage, and anything else becomes
        /// Unknown.
        /// </summary>
        Subscription Convert(Microsoft.Store.PartnerCenter.Models.Subscriptions.Subscription subscription)
        {
            return new Subscription
            {
                Id = subscription.Id,
                OfferId = subscription.OfferId,
                OfferName = subscription.OfferName,
                FriendlyName = subscription.FriendlyName,
                Quantity = subscription.Quantity,
                UnitType = subscription.UnitType,
                CreationDate = subscription.CreationDate,
                EffectiveStartDate = subscription.EffectiveStartDate,
                CommitmentEndDate = subscription.CommitmentEndDate,
                Status = subscription.Status == Microsoft.Store.PartnerCenter.Models.Subscriptions.SubscriptionStatus.Active
                    ? SubscriptionStatus.Active
                    : (subscription.Status == Microsoft.Store.PartnerCenter.Models.Subscriptions.SubscriptionStatus.Suspended
                        ? SubscriptionStatus.Suspended
                        : (subscription.Status == Microsoft.Store.PartnerCenter.Models.Subscriptions.SubscriptionStatus.Deleted
                            ? SubscriptionStatus.Disabled
                            : SubscriptionStatus.Expired)),
                AutoRenewEnabled = subscription.AutoRenewEnabled,
                BillingType = subscription.BillingType == Microsoft.Store.PartnerCenter.Models.Invoices.BillingType.License ?
                    BillingType.License
                    : (subscription.BillingType == Microsoft.Store.PartnerCenter.Models.Invoices.BillingType.Usage ? BillingType.Usage : BillingType.Unknown),
                OrderId = subscription.OrderId
            };
        }

        /// <summary>
        /// One call for the partner's own billing profile; GetAzurePlanCatalogItemId depends on its
        /// Country.
        /// </summary>
        public PartnerBillingProfile GetPartnerBillingProfile()
        {
            var profile = UserPartnerOperations.Profiles.BillingProfile.Get();
            return Convert(profile);
        }

        /// <summary>
        /// Country is read through Address, so a profile without an address throws here.
        /// </summary>
        PartnerBillingProfile Convert(Microsoft.Store.PartnerCenter.Models.Partners.BillingProfile profile)
        {
            return new PartnerBillingProfile
            {
                Country = profile.Address.Country,
                CompanyName = profile.CompanyName,
                BillingCurrency = profile.BillingCurrency
            };
        }

        /// <summary>
        /// Returns the SDK customer as is; only the delegated-access check uses it.
        /// </summary>
        Microsoft.Store.PartnerCenter.Models.Customers.Customer GetCustomerDetails(string customerId)
        {
            return UserPartnerOperations.Customers.ById(customerId).Get();
        }
        /// <summary>
        /// Проверка возможности доступа провайдера к tenant компании-клиента из нашего о365 CloudMonitor Service
        /// </summary>
        /// <param name="customerId">Id компании клиента в партнерском центре</param>
        public bool IsAllowedDelegateAccessForCustomer(string customerId)
        {
            var customer = GetCustomerDetails(customerId);
            // A customer with no delegated-access value is treated as not allowed.
            if (customer.AllowDelegatedAccess.HasValue)
                return customer.AllowDelegatedAccess.Value;
            else
                return false;
        }

        /// <summary>
        /// Reads the unbilled invoice's one-time usage line items for the currency and period, 100
        /// per page. Pages are filtered to one customer and converted to
        /// UtilizationRecordAzurePlan. The period enum name is lower-cased before it is sent.
        /// </summary>
        public IEnumerable<UtilizationRecordAzurePlan> GetDailyRatedUsages(string customerId, string currency, AzurePlanInvoicePeriod period)
        {
            var returnValue = new List<UtilizationRecordAzurePlan>();
            var aggregatePartner = UserPartnerOperations;
            var resource = aggregatePartner.Invoices.ById("unbilled").By("OneTime", "UsageLineItems", currency,
                period.ToString().ToLower(), 100).Get();
            var record = aggregatePartner.Enumerators.InvoiceLineItems.Create(resource);
            while (record.HasValue)
            {
                var invoicePage = record.Current;

                // Each SDK item is serialized and deserialized into the program's InvoiceLineItem,
                // so fields map by JSON name. When customerId.IsNullOrEmpty() holds, items of
                // every customer are kept; otherwise CustomerId must match ignoring case.
                var invoiceLineItems = invoicePage.Items.Select(item =>
                            JsonConvert.DeserializeObject<InvoiceLineItem>(JsonConvert.SerializeObject(item))).Where(item => customerId.IsNullOrEmpty() ||
                           (item.CustomerId.Equals(customerId, StringComparison.InvariantCultureIgnoreCase)));

                var utilizationRecords = invoiceLineItems.Select(Convert);
                returnValue.AddRange(utilizationRecords);
                record.Next();
            }
            return returnValue;
        }

        /// <summary>
        /// Same unbilled query, with the provider spelled "onetime", but every item of every page
        /// is returned untouched as object with no customer filter and no conversion.
        /// </summary>
        public IEnumerable<object> GetDailyRatedUsagesOriginal(string customerId, string currency, AzurePlanInvoicePeriod period)
        {
            var returnValue = new List<object>();
            var aggregatePartner = UserPartnerOperations;
            var resource = aggregatePartner.Invoices.ById("unbilled").By("onetime", "UsageLineItems", currency,
                period.ToString().ToLower(), 100).Get();
            var record = aggregatePartner.Enumerators.InvoiceLineItems.Create(resource);
            while (record.HasValue)
            {
                var invoicePage = record.Current;

                var invoiceLineItems = invoicePage.Items;

                returnValue.AddRange(invoiceLineItems);
                record.Next();
            }
            return returnValue;
        }

        /// <summary>
        /// A line item stands for one day, from UsageDate to UsageDate plus one day, with offset 0.
        /// The meter fields fill the resource fields, pre-tax total becomes BillingTotal and
        /// EntitlementId becomes SubscriptionId. Errors are wrapped with the item's JSON, like the
        /// utilization Convert.
        /// </summary>
        static UtilizationRecordAzurePlan Convert(InvoiceLineItem invoiceLineItem)
        {
            try
            {
                var returnValue = new UtilizationRecordAzurePlan
                {
                    UsageStartTimeUtc = invoiceLineItem.UsageDate,
                    UsageEndTimeUtc = invoiceLineItem.UsageDate.AddDays(1),
                    OriginTimeOffset = 0,
                    ResourceId = invoiceLineItem.MeterId,
                    ResourceName = invoiceLineItem.MeterName,
                    ResourceCategory = invoiceLineItem.MeterCategory,
                    ResourceSubcategory = invoiceLineItem.MeterSubCategory,
                    Quantity = (double) invoiceLineItem.Quantity,
                    Unit = invoiceLineItem.UnitOfMeasure,
                    InfoFields = new List<NameAndValue>(),
                    ResourceUri = invoiceLineItem.ResourceUri,
                    Location = invoiceLineItem.ResourceLocation ?? "",
                    PartNumber = "", //no data
                    OrderNumber = "", //no data
                    Tags = new List<NameAndValue>(), //no data
                    AttributesObjectType = invoiceLineItem.Attributes.ObjectType,
                    BillingTotal = (double) invoiceLineItem.BillingPreTaxTotal,
                    SubscriptionId = invoiceLineItem.EntitlementId,

                    EffectiveUnitPrice = invoiceLineItem.EffectiveUnitPrice,
                    Currency = invoiceLineItem.BillingCurrency,
                    RateOfPartnerEarnedCredit = invoiceLineItem.RateOfPartnerEarnedCredit
                };

                return returnValue;
            }
            catch (Exception e)
            {
                throw new ApplicationException(invoiceLineItem == null ? "azureUtilizationRecord: null" : JsonConvert.SerializeObject(invoiceLineItem), e);
            }
        }

        /// <summary>
        /// Asks Partner Center whether the tenant can take the upgrade for the "azure" product
        /// family and copies back only the reason and the eligibility flag.
        /// </summary>
        public AzureProductUpgradesEligibility CheckProductUpgradeEligibility(string tenantId)
        {
            var productUpgrade = "azure";

            var productUpgradesRequest = new ProductUpgradesRequest
            {
                CustomerId = tenantId,
                ProductFamily = productUpgrade,
            };

            var eligibility = UserPartnerOperations.ProductUpgrades.CheckEligibility(productUpgradesRequest);

            var azureProductUpgradesEligibility = new AzureProductUpgradesEligibility
            {
                Reason = eligibility.Reason,
                IsEligible = eligibility.IsEligible
            };

            return azureProductUpgradesEligibility;
        }

        /// <summary>
        /// Starts the Azure upgrade for the tenant. The returned location string is split on "/"
        /// and its second segment is taken as the upgrade id, e.g. "x/abc/y" gives "abc". A
        /// location with no slash makes the index fail with IndexOutOfRangeException.
        /// </summary>
        public string CreateProductUpgradeRequest(string tenantId) 
        {
            var productUpgrade = "Azure";

            var productUpgradesRequest = new ProductUpgradesRequest
            {
                CustomerId = tenantId,
                ProductFamily = productUpgrade,
            };

            var createdUpgradeLocation = UserPartnerOperations.ProductUpgrades.Create(productUpgradesRequest);
            return Regex.Split(createdUpgradeLocation, "/")[1];
        }

        /// <summary>
        /// Uses the id from CreateProductUpgradeRequest. The request body repeats the tenant and
        /// family.
        /// </summary>
        public bool CheckStatusProductUpgradeRequest(string tenantId, string upgradeId)
        {
            var productUpgrade = "Azure";

            var productUpgradesRequest = new ProductUpgradesRequest
            {
                CustomerId = tenantId,
                ProductFamily = productUpgrade,
            };

            var status = UserPartnerOperations.ProductUpgrades.ById(upgradeId).CheckStatus(productUpgradesRequest);

            // True only when the status text matches "completed" via EqualsCI; any other state,
            // including one still in progress, gives false.
            return status.Status.EqualsCI("completed");
        }

        /// <summary>
        /// Walks four calls: the billing profile for the country, then the products for the
        /// "MicrosoftAzure" target view, then the SKUs of the first product titled "Azure plan",
        /// then that SKU's availabilities. Returns the first availability whose product is titled
        /// "Azure plan".
        /// </summary>
        public string GetAzurePlanCatalogItemId()
        {
            var partnerInfo = GetPartnerBillingProfile();

            var service = UserPartnerOperations.Products.ByCountry(partnerInfo.Country).ByTargetView("MicrosoftAzure").Get();
            var product = service.Items.FirstOrDefault(p => p.Title.EqualsCI("Azure plan"));

            if (product != null)
            {
                var skus = UserPartnerOperations.Products.ByCountry(partnerInfo.Country).ById(product.Id).Skus.Get();
                var sku = skus.Items.FirstOrDefault(s => s.Title.EqualsCI("Azure plan"));

                if (sku != null)
                {
                    var availabilities = UserPartnerOperations.Products.ByCountry(partnerInfo.Country).ById(product.Id).Skus.ById(sku.Id).Availabilities.Get();
                    var availability = availabilities.Items.FirstOrDefault(a => a.Product.Title.EqualsCI("Azure plan"));
                    if (availability != null)
                    {
                        return availability.CatalogItemId;
                    }
                }
            }

            // Any step that finds no matching item ends here, so callers get an empty string
            // instead of an exception.
            return string.Empty;
        }
    }
}
