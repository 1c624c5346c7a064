/*
 * Maintains the Office 365 offer catalogue: reading offers at several levels of detail, importing
 * software offers from CSV, keeping prices and resource groups, and syncing service-level upgrade
 * links. Most reads go through _dataProvider readers mapped into objects by ObjectUtils, while the
 * hosting-plan query, the import and the upgrade links use EF contexts that each method creates
 * from _dbContextFactory and disposes when it returns. Most writes run inside a
 * _taskManager.StartTask scope so that errors and warnings are logged against that task. Several
 * of them catch exceptions and only log them or turn them into ResultObject errors.
 */
using CsvHelper;
using CsvHelper.Configuration;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Mapper.Csv;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
{
    /// <summary>
    /// Collects the distinct offer IDs behind add-on hosting plans, using quotas in group 50 with
    /// QuotaID of at least 60000 and a non-zero value. The ID is the quota name with "Mos.O."
    /// removed, so "Mos.O.ABC" gives "ABC". Each ID is then loaded through GetO365Offer.
    /// </summary>
    public O365Offer[] GetHostingPlanAddonsOffers()
    {
        using var _ = _dbContextFactory.Create();
        return _.HostingPlanQuotas
            .Include(hpq => hpq.Plan)
            .Include(hpq => hpq.Quota)
            .Where(hpq => hpq.Plan.IsAddon.Value)
            .Where(hpq => hpq.QuotaValue != 0)
            .Where(hpq => hpq.Quota.GroupID == 50)
            .Where(hpq => hpq.Quota.QuotaID >= 60000)
            .Select(hpq => hpq.Quota.QuotaName.Replace("Mos.O.", ""))
            .Distinct()
            .ToArray()
            .Select(offerId => GetO365Offer(offerId))
            .ToArray();
    }

    /// <summary>
    /// Keeps only CSV rows whose Tags contain "Subscription" or "Perpetual", ignoring case. Each
    /// kept row is handed to ImportNewCommerceOffer together with the offer already stored, and its
    /// AlwaysFullQuota is then copied onto the stored row. At the end, software-type offers that
    /// are missing from the CSV are flagged as not purchasable.
    /// </summary>
    public void ImportSoftwareOffers(byte[] softwareCsvData)
    {
        // Drops a leading UTF-8 byte order mark, when present, before decoding.
        int bomLength = softwareCsvData.Length >= 3 && softwareCsvData[0] == 0xEF && softwareCsvData[1] == 0xBB && softwareCsvData[2] == 0xBF ? 3 : 0;
        // With a BOM, a 10-byte array is decoded from offset 3 for 7 bytes. An empty array has no
        // BOM and decodes to an empty string.
        using var sr = new StringReader(Encoding.UTF8.GetString(softwareCsvData, bomLength, softwareCsvData.Length - bomLength));
        var config = new CsvConfiguration(CultureInfo.InvariantCulture)
        {
            Encoding = Encoding.UTF8
        };

        using var csv = new CsvReader(sr, config);
        // The map must be registered before GetRecords so the columns bind through
        // SoftwareOfferCsvMap.
        csv.Context.RegisterClassMap<SoftwareOfferCsvMap>();
        // ToArray reads the whole file once. The array is enumerated again for every offer in
        // UpdateOfferAbilityToPurchase.
        SoftwareOffer[] softwareOffers = csv.GetRecords<SoftwareOffer>()
            .Where(s => s.Tags.Contains("Subscription", StringComparison.InvariantCultureIgnoreCase)
                        || s.Tags.Contains("Perpetual", StringComparison.InvariantCultureIgnoreCase))
            .ToArray();

        using var db = _dbContextFactory.Create();
        foreach (SoftwareOffer offerData in softwareOffers)
        {
            O365Offer offer = offerData.ToO365Offer();
            // This is the stored state before this row is imported, or null for an unknown offer.
            // Passing false keeps the missing-offer message out of the log.
            O365Offer webOffer = GetO365OfferWithPrices(offer.OfferId, false);
            ImportNewCommerceOffer(webOffer, offer);

            // The lookup runs after the import and saves once per offer, and only when the offer
            // exists in the table at this point.
            O365OffersEntity offerEntity = db.O365Offers.Find(offer.OfferId);
            if (offerEntity != null)
            {
                offerEntity.AlwaysFullQuota = offer.AlwaysFullQuota;
                db.SaveChanges();
            }
        }

        UpdateOfferAbilityToPurchase(softwareOffers, db);
    }

    /// <summary>
    /// Checks only offers of SoftwareProductType. ToList moves the check into memory, so the
    /// comparison against the CSV array runs client-side with a case-sensitive ==. The flag is only
    /// ever set here, never cleared, and one SaveChanges writes all changes.
    /// </summary>
    private void UpdateOfferAbilityToPurchase(SoftwareOffer[] softwareOffers, EnterpriseServerContext db)
    {
        foreach (O365OffersEntity offer in db.O365Offers
            .Where(o => o.UnitType == SoftwareProductType)
            .ToList()
            .Where(o => !softwareOffers.Any(s => s.OfferId == o.OfferId)))
        {
            offer.IsNotAvailableForPurchase = true;
        }

        db.SaveChanges();
    }

    /// <summary>
    /// Checks every stored offer regardless of type, matching IDs with EqualsCI. Only offers not
    /// already flagged are changed and reported, so a repeated run adds no duplicate info messages.
    /// An empty array flags every offer that is still purchasable.
    /// </summary>
    private void UpdateOfferAbilityToPurchase(NewCommerceOffer[] newCommerceOffers, ResultObject result)
    {
        using var db = _dbContextFactory.Create();
        foreach (O365OffersEntity offer in db.O365Offers.ToList())
        {
            if (Array.Find(newCommerceOffers, o => o.OfferId.EqualsCI(offer.OfferId)) is null &&
                !offer.IsNotAvailableForPurchase)
            {
                offer.IsNotAvailableForPurchase = true;
                result.InfoMessages.Add(offer.DisplayName + "/" + offer.OfferId +
                                        " is not available for purchase already");
            }
        }

        db.SaveChanges();
    }

    public O365Offer[] GetO365OffersInUse()
    {
        return _dataProvider.GetO365OffersInUse().ToArray();
    }

    /// <summary>
    /// Returns the input IDs that match no add-on or unavailable offer, ignoring case. For example,
    /// ["A", "b"] with add-on "B" returns ["A"]. The offer list is fetched once, and the lazy
    /// filter is then scanned once per ID.
    /// </summary>
    public string[] ExcludeOfferAddonsAndNotAvailableIds(string[] offersIds)
    {
        IEnumerable<O365Offer> allAddons = GetO365OffersWithoutExtraData()
            .Where(o => o.IsAddOn || o.IsNotAvailableForPurchase);

        return offersIds.Where(id => allAddons.All(addon => !addon.OfferId.Equals(id, StringComparison.InvariantCultureIgnoreCase))).ToArray();
    }

    public O365Offer[] GetO365OffersWithoutExtraData()
    {
        return ObjectUtils.CreateListFromDataReader<O365Offer>(_dataProvider.GetO365Offers()).ToArray();
    }

    /// <summary>
    /// Organization statistics are loaded once for itemId. Each add-on then gets its prerequisite
    /// offers, with the predicate true when the organization already has a quota named "Mos.O."
    /// plus that prerequisite ID, ignoring case.
    /// </summary>
    public O365Offer[] GetO365OfferAddonsWithUsingQuotas(string offerId, int itemId)
    {
        OrganizationStatistics organizationStat = _organizationController.Value.GetOrganizationStatistics(itemId, false);
        O365Offer[] addonsOffers = _dataProvider.GetO365OfferAddons(offerId);
        foreach (O365Offer addonsOffer in addonsOffers)
        {
            _dataProvider.AddPrerequisiteOffersToO365OfferNewCommerce(addonsOffer,
                oid => organizationStat.O365Offers.Exists(o => o.QuotaName.EqualsCI("Mos.O." + oid)));
        }

        return addonsOffers;
    }

    /// <summary>
    /// Loads the offer and its extra data, without prices. The missing-offer warning is written
    /// only when withLog is set.
    /// </summary>
    public O365Offer GetO365Offer(string offerId, bool withLog = false)
    {
        O365Offer offer = ObjectUtils.FillObjectFromDataReader<O365Offer>(_dataProvider.GetO365Offer(offerId));
        FillOfferWithExtraData(offer);
        if (offer is null && withLog)
        {
            _taskManager.WriteWarning("Can't find offerId - " + offerId);
        }

        return offer;
    }

    /// <summary>
    /// Same prerequisite check as GetO365OfferAddonsWithUsingQuotas, but applied to one offer and
    /// without extra data.
    /// </summary>
    public O365Offer GetO365OfferWithPrerequisiteOffers(string offerId, int itemId)
    {
        OrganizationStatistics organizationStat = _organizationController.Value.GetOrganizationStatistics(itemId, false);
        O365Offer offer = ObjectUtils.FillObjectFromDataReader<O365Offer>(_dataProvider.GetO365Offer(offerId));
        _dataProvider.AddPrerequisiteOffersToO365OfferNewCommerce(offer,
            oid => organizationStat.O365Offers.Any(o => o.QuotaName.EqualsCI("Mos.O." + oid)));
        return offer;
    }

    /// <summary>
    /// Reader mapping only, with no extra data and no prerequisites.
    /// </summary>
    public O365Offer GetO365OfferLiteData(string offerId)
    {
        return ObjectUtils.FillObjectFromDataReader<O365Offer>(_dataProvider.GetO365Offer(offerId));
    }

    /// <summary>
    /// The predicate accepts every prerequisite, whatever the organization already owns.
    /// </summary>
    public O365Offer GetO365OfferWithAllPrerequisiteOffers(string offerId)
    {
        O365Offer offer = ObjectUtils.FillObjectFromDataReader<O365Offer>(_dataProvider.GetO365Offer(offerId));
        _dataProvider.AddPrerequisiteOffersToO365OfferNewCommerce(offer, oid => true);
        return offer;
    }

    /// <summary>
    /// Unlike the one-argument overload, this writes a plain message, and only when withLog is set.
    /// </summary>
    public O365Offer GetO365OfferWithPrices(string offerId, bool withLog)
    {
        O365Offer offer = ObjectUtils.FillObjectFromDataReader<O365Offer>(_dataProvider.GetO365Offer(offerId));
        FillOfferWithExtraData(offer, true);
        if (offer is null && withLog)
        {
            _taskManager.Write("Can't find offerId - " + offerId);
        }

        return offer;
    }

    /// <summary>
    /// Always writes a warning when the offer is not found.
    /// </summary>
    public O365Offer GetO365OfferWithPrices(string offerId)
    {
        O365Offer offer = ObjectUtils.FillObjectFromDataReader<O365Offer>(_dataProvider.GetO365Offer(offerId));
        FillOfferWithExtraData(offer, withPrices: true);
        if (offer is null)
        {
            _taskManager.WriteWarning("Can't find offerId - " + offerId);
        }

        return offer;
    }

    /// <summary>
    /// Inserts the offer only when no row has its OfferId, and inserts only the prices whose
    /// OfferId/Currency pair is not yet stored. Existing prices stay unchanged. Resource groups are
    /// always saved. Price insert errors are swallowed by AddO365OfferPrice, so the result stays
    /// successful.
    /// </summary>
    public ResultObject AddO365Offer(O365Offer offer)
    {
        using var db = _dbContextFactory.Create();

        if (offer is null)
        {
            throw new ArgumentNullException(nameof(offer));
        }

        var result = new ResultObject {IsSuccess = true};

        using (_taskManager.StartTask(MicrosoftOnlineServices, "ADD_OFFICE365_OFFER"))
        {
            O365OffersEntity entity = db.O365Offers.Find(offer.OfferId);
            if (entity == null)
            {
                _dataProvider.AddO365Offer(offer);
            }

            foreach (O365OfferPrice price in offer.Prices)
            {
                O365OfferPriceEntity entity2 =
                    db.O365OfferPrice.FirstOrDefault(p => p.OfferId == price.OfferId && p.Currency == price.Currency);
                if (entity2 == null)
                {
                    AddO365OfferPrice(price);
                }
            }

            SaveO365ResourceGroups(offer.OfferId, offer.ResourceGroups);

            return result;
        }
    }

    /// <summary>
    /// Replaces the stored prices entirely by deleting them and re-adding offer.Prices, so a price
    /// left out of the list disappears. Exceptions are not caught here. With updateResourcesGroups
    /// false, the stored resource groups are left as they are.
    /// </summary>
    public ResultObject UpdateO365Offer(O365Offer offer, bool updateResourcesGroups = true)
    {
        if (offer is null)
        {
            throw new ArgumentNullException(nameof(offer));
        }

        var result = new ResultObject {IsSuccess = true};
        using (_taskManager.StartTask("ORGANIZATION", "UPDATE_OFFICE365_OFFER", offer.OfferId))
        {
            _dataProvider.UpdateO365Offer(offer);
            _dataProvider.DeleteO365OfferPrices(offer.OfferId);
            foreach (O365OfferPrice price in offer.Prices)
            {
                _dataProvider.AddO365OfferPrice(price);
            }

            if (updateResourcesGroups)
            {
                SaveO365ResourceGroups(offer.OfferId, offer.ResourceGroups);
            }
        }

        return result;
    }

    /// <summary>
    /// A failed delete is returned as a result error and logged, not thrown.
    /// </summary>
    public ResultObject DeleteO365Offer(string offerId)
    {
        var result = new ResultObject {IsSuccess = true};
        using (_taskManager.StartTask(MicrosoftOnlineServices, "DELETE_OFFICE365_OFFER", offerId))
        {
            try
            {
                _dataProvider.DeleteO365Offer(offerId);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_DELETE_OFFICE365_OFFER", ex);
                _taskManager.WriteError(ex);
            }
        }

        return result;
    }

    public O365OfferPrice[] GetO365OfferPrices(string offerId)
    {
        return ObjectUtils.CreateListFromDataReader<O365OfferPrice>(_dataProvider.GetO365OfferPrices(offerId))
            .ToArray();
    }

    /// <summary>
    /// Errors are only logged, so the caller is not told when an insert fails.
    /// </summary>
    public void AddO365OfferPrice(O365OfferPrice price)
    {
        using (_taskManager.StartTask(MicrosoftOnlineServices, "ADD_OFFICE365_OFFER_PRICE"))
        {
            try
            {
                _dataProvider.AddO365OfferPrice(price);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// As with AddO365OfferPrice, failures are logged and not reported to the caller.
    /// </summary>
    public void DeleteO365OfferPrices(string offerId)
    {
        using (_taskManager.StartTask(MicrosoftOnlineServices, "DELETE_OFFICE365_OFFER_PRICES", offerId))
        {
            try
            {
                _dataProvider.DeleteO365OfferPrices(offerId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Matches parentOfferId with ==, so case handling depends on the database comparison.
    /// </summary>
    public List<Office365OfferReference> GetServiceLevelOfferUpgrades(string parentOfferId)
    {
        using var db = _dbContextFactory.Create();
        {
            return db.Office365ServiceLevelOfferUpgrades
                .Where(r => r.ParentOfferId == parentOfferId)
                .Select(r =>
                    new Office365OfferReference
                    {
                        OfferId = r.OfferId,
                        ParentOfferId = r.ParentOfferId
                    })
                .ToList();
        }
    }

    /// <summary>
    /// Makes the stored links for parentOfferId match references. For example, stored {A, B} with
    /// references [B, C] adds C and removes A. Adds are checked case-sensitively and removals
    /// case-insensitively, and one SaveChanges applies both.
    /// </summary>
    public ResultObject AddServiceLevelOfferUpgrades(string parentOfferId, List<string> references)
    {
        var result = new ResultObject {IsSuccess = true};

        using (_taskManager.StartTask(MicrosoftOnlineServices, "ADD_SERVICE_LEVEL_OFFER_UPGRADES"))
        {
            try
            {
                using var db = _dbContextFactory.Create();
                List<Office365ServiceLevelOfferUpgradesEntity> existingReferences = db
                    .Office365ServiceLevelOfferUpgrades
                    .Where(r => r.ParentOfferId == parentOfferId)
                    .ToList();

                foreach (string refId in references)
                {
                    if (existingReferences.All((r => r.OfferId != refId)))
                    {
                        db.Office365ServiceLevelOfferUpgrades.Add(new Office365ServiceLevelOfferUpgradesEntity
                        {
                            OfferId = refId,
                            ParentOfferId = parentOfferId
                        });
                    }
                }

                List<Office365ServiceLevelOfferUpgradesEntity> forRemove =
                    existingReferences.Where(r => !references.Contains(r.OfferId, StringComparer.InvariantCultureIgnoreCase)).ToList();

                db.Office365ServiceLevelOfferUpgrades.RemoveRange(forRemove);

                db.SaveChanges();

                return result;
            }
            catch (Exception ex)
            {
                // On failure, the error goes into the result, which is returned once the task
                // scope has closed.
                result.AddError("MICROSOFT_ONLINE_SERVICES_ADD_SERVICE_LEVEL_OFFER_UPGRADES", ex);
                _taskManager.WriteError(ex);
            }
        }

        return result;
    }
}
