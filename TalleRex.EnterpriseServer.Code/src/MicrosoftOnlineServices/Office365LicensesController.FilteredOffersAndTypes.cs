/*
 * Adds paged, filtered reads over stored Office 365 licenses and offer data to the licenses
 * controller. GetOrganizationLicensesPaged filters one organization's stored licenses and pages
 * them with a base64 cursor holding the last returned row id, which DecodeLicenseCursor turns back
 * into a starting point. It then joins each row on the page to the organization's users and to
 * offer details. GetO365OffersFiltered filters a catalog the caller supplies against the offer ids
 * bound to hosting plan add-ons. GetLicenseMismatchesAcrossOrgs groups stored counts by
 * organization, can add Microsoft's consumed units while a time budget lasts, and keeps only SKUs
 * that show a mismatch.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class Office365LicensesController : IOffice365LicensesController
    {
        /// <summary>
        /// Paged list of an organization's stored licenses, filtered by SKU and/or offer, with
        /// stateless cursor paging ordered by the stored row id.
        /// </summary>
        public async global::System.Threading.Tasks.Task<OrganizationLicenseRowsPaged> GetOrganizationLicensesPaged(
            int itemId, string skuId, string offerId, bool onlyUnmatched, string cursor, int pageSize)
        {
            // Ordering by Id is required: the cursor selects rows with a larger Id, so pages stay
            // consistent only while rows come back in ascending Id order.
            var query = GetStoredOrganizationLicenses(itemId).OrderBy(l => l.Id).AsEnumerable();
            if (!string.IsNullOrWhiteSpace(skuId))
            {
                // A skuId that is not a GUID does not switch the filter off; Guid.Empty is used as
                // the value to compare instead.
                var skuGuid = Guid.TryParse(skuId, out var skuParsed) ? skuParsed : Guid.Empty;
                query = query.Where(l => l.SkuId == skuGuid);
            }
            if (!string.IsNullOrWhiteSpace(offerId))
            {
                // Both sides are compared trimmed and case-insensitively, so " abc " matches a
                // stored "ABC".
                query = query.Where(l => string.Equals(l.OfferId, offerId.Trim(), StringComparison.OrdinalIgnoreCase));
            }
            // Only rows that do not map to an offer (the "Only mismatched" switch).
            if (onlyUnmatched)
            {
                query = query.Where(HasNoOffer);
            }
            // The full filtered list is materialized before paging so that TotalCount reflects
            // every match, not just the current page.
            var matched = query.ToList();

            var afterId = DecodeLicenseCursor(cursor);
            // Zero or negative sizes fall back to the default, and larger requests are capped at
            // the maximum.
            var size = pageSize <= 0 ? DefaultLicensePageSize : Math.Min(pageSize, MaxLicensePageSize);
            // One row beyond the page size is fetched as a probe, so the method can tell whether
            // another page exists without a second query.
            var page = matched
                .Where(l => l.Id > afterId)
                .Take(size + 1)
                .ToList();

            string nextCursor = null;
            if (page.Count > size)
            {
                // The probe row is dropped and the cursor is built from the last kept row, so a
                // last Id of 42 becomes "L42" encoded as base64.
                page.RemoveAt(size);
                nextCursor = Convert.ToBase64String(Encoding.UTF8.GetBytes("L" + page[page.Count - 1].Id.ToString(CultureInfo.InvariantCulture)));
            }

            // Every user of the organization is fetched in one call, with int.MaxValue as the
            // count; a null result becomes an empty list.
            var users = (await _organizationController.Value.GetOrganizationUsersPagedSimple(itemId, null, null, null, 0, int.MaxValue, null, null, -1, false, false, 0, null, ""))?.PageUsers ?? Array.Empty<OrganizationUser>();
            // Grouping before ToDictionary keeps a duplicate AccountId from throwing; the first
            // user in each group wins.
            var byId = users.GroupBy(a => a.AccountId).ToDictionary(g => g.Key, g => g.First());

            // Offer details are looked up only for page rows that have an offer.
            var offers = GetOffersById(page.Where(l => !HasNoOffer(l)).Select(l => l.OfferId));

            return new OrganizationLicenseRowsPaged
            {
                TotalCount = matched.Count,
                NextCursor = nextCursor,
                Rows = page.Select(l =>
                {
                    // A license whose account is not found still produces a row, with a null
                    // UserPrincipalName and DisplayName.
                    byId.TryGetValue(l.AccountId, out var account);
                    var hasOffer = !HasNoOffer(l);
                    // The name comes from the offer catalog when one is found and falls back to
                    // the stored name; rows without an offer are always flagged external.
                    return new OrganizationLicenseRow
                    {
                        LicenseId = l.Id,
                        AccountId = l.AccountId,
                        UserPrincipalName = account?.UserPrincipalName,
                        DisplayName = account?.DisplayName,
                        SkuId = l.SkuId,
                        OfferId = hasOffer ? l.OfferId : null,
                        Name = hasOffer && offers.TryGetValue(l.OfferId, out var o) ? o.DisplayName : l.Name,
                        IsExternal = !hasOffer || new O365Offer(l.OfferId).IsExternal,
                        HasOffer = hasOffer
                    };
                }).ToArray()
            };
        }

        /// <summary>
        /// An empty cursor means the first page, meaning rows with an Id above 0; anything else
        /// must decode to "L" followed by an integer.
        /// </summary>
        private static int DecodeLicenseCursor(string cursor)
        {
            if (string.IsNullOrEmpty(cursor)) return 0;
            try
            {
                var value = Encoding.UTF8.GetString(Convert.FromBase64String(cursor));
                // Text that decodes but lacks the "L" prefix or a parsable integer is rejected,
                // for example "X42" or "Labc".
                if (!value.StartsWith("L", StringComparison.Ordinal) || !int.TryParse(value.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out var id))
                {
                    throw new ArgumentException("The cursor is not valid; start again without a cursor.", nameof(cursor));
                }
                return id;
            }
            catch (FormatException)
            {
                // Base64 that cannot be decoded raises FormatException, which is turned into the
                // same ArgumentException as any other bad cursor.
                throw new ArgumentException("The cursor is not valid; start again without a cursor.", nameof(cursor));
            }
        }

        /// <summary>
        /// Extended offer information: the caller sends the catalog and gets back the filtered
        /// offers with reconciliation facts. Nothing is read from Microsoft here.
        /// </summary>
        public O365OfferLite[] GetO365OffersFiltered(O365Offer[] catalog, string[] offerIds, string productId, string skuId,
            string tag, bool? forSale, bool? boundToAddon)
        {
            // Offer ids bound to hosting plan add-ons are matched case-insensitively; a null list
            // from the controller gives an empty set.
            var bound = new HashSet<string>(
                (_microsoftOnlineServicesController.Value.GetHostingPlanAddonsOffers() ?? Array.Empty<O365Offer>()).Select(o => o.OfferId),
                StringComparer.OrdinalIgnoreCase);
            // A null catalog is treated as empty, and the same bound set drives both the
            // boundToAddon filter and the reconciliation facts in each result.
            return LicenseReconciliationBuilder.Filter(catalog ?? Array.Empty<O365Offer>(),
                offerIds, productId, skuId, tag, forSale, boundToAddon, bound)
                .Select(o => LicenseReconciliationBuilder.ToLite(o, bound))
                .ToArray();
        }


        /// <summary>
        /// Read access for many organizations at once: the DB counts for the allowed organizations
        /// in one query, and Microsoft's counts per organization only for orgItemIds, only when
        /// includeMicrosoftCounts is set, capped at MaxOrganizationsWithMicrosoftCounts, and only
        /// while the read fits the time budget. Organizations with nothing to show are left out.
        /// </summary>
        public LicenseMismatchOrganization[] GetLicenseMismatchesAcrossOrgs(int[] orgItemIds, bool includeMicrosoftCounts)
        {
            var sw = Stopwatch.StartNew();
            // A null or empty orgItemIds means all organizations, and the HashSet collapses
            // duplicate ids.
            var requested = orgItemIds != null && orgItemIds.Length > 0 ? new HashSet<int>(orgItemIds) : null;
            if (includeMicrosoftCounts)
            {
                // Microsoft counts need an explicit list within the cap, so asking for them across
                // all organizations throws.
                if (requested == null || requested.Count > MaxOrganizationsWithMicrosoftCounts)
                {
                    throw new ArgumentException(
                        $"Microsoft's counts are read per organization: pass at most {MaxOrganizationsWithMicrosoftCounts} orgItemIds with includeMicrosoftCounts.",
                        nameof(orgItemIds));
                }
            }

            // Administrators pass every organization; other callers are limited by the access
            // filter from the security context.
            var canAccess = _securityContext.IsAdministrator
                ? (Func<int, bool>)(_ => true)
                : _securityContext.CreateOrgAccessFilter();

            // The provider is told whether every organization was requested, and the results are
            // then narrowed to the requested and accessible ones.
            var rows = _dataProvider.GetO365LicenseCountsByOrganization(requested == null)
                .Where(c => (requested == null || requested.Contains(c.ItemId)) && canAccess(c.ItemId))
                .GroupBy(c => c.ItemId);

            var result = new List<LicenseMismatchOrganization>();
            foreach (var group in rows)
            {
                var skus = group.Select(c => new LicenseMismatchSku
                {
                    SkuId = c.SkuId,
                    Name = c.Name,
                    StoredRows = c.StoredRows,
                    StoredRowsWithoutOffer = c.StoredRowsWithoutOffer
                }).ToList();

                // The 30-second budget is measured from the start of the call; once it runs out,
                // later organizations keep their Microsoft counts unset.
                if (includeMicrosoftCounts && sw.ElapsedMilliseconds < 30000)
                {
                    // When Microsoft's licenses cannot be read, the organization keeps only its
                    // stored counts.
                    var msLicenses = TryGetMicrosoftLicenses(group.Key, out _);
                    if (msLicenses != null)
                    {
                        // Consumed units are summed per SKU, so two entries for one SKU with 3 and
                        // 5 units give 8.
                        var byAccount = msLicenses.GroupBy(l => l.SkuId)
                            .ToDictionary(g => g.Key, g => g.Sum(x => x.ConsumedUnits));
                        foreach (var sku in skus)
                        {
                            // A stored SKU that Microsoft does not report gets 0, which makes any
                            // stored rows count as a mismatch.
                            sku.MicrosoftAssigned = byAccount.TryGetValue(sku.SkuId, out var n) ? n : 0;
                        }
                    }
                }

                // A SKU is a finding when it has rows without an offer, or when a Microsoft count
                // exists and differs from the stored count (for example 10 stored against 8
                // assigned).
                var findings = skus.Where(s => s.StoredRowsWithoutOffer > 0
                                               || s.MicrosoftAssigned is { } a && a != s.StoredRows)
                    .OrderByDescending(s => s.StoredRowsWithoutOffer)
                    .ToArray();
                // Organizations without findings are left out, and organization names are read
                // only for those that are kept.
                if (findings.Length > 0)
                {
                    result.Add(new LicenseMismatchOrganization
                    {
                        ItemId = group.Key,
                        OrganizationName = _organizationController.Value.GetOrganization(group.Key, false)?.Name,
                        Skus = findings
                    });
                }
            }

            // Organizations with the most rows lacking an offer are listed first.
            return result.OrderByDescending(o => o.Skus.Sum(s => s.StoredRowsWithoutOffer)).ToArray();
        }

        /// <summary>
        /// Holds per-operation audit facts: the entry owner and base license name are fixed at
        /// creation, while Removed and Assigned can be set afterwards.
        /// </summary>
        private sealed class LicenseAuditScope
        {
            public bool CallerWritesEntry { get; init; }
            public string BaseLicenseName { get; init; }
            public bool Removed { get; set; }
            public bool Assigned { get; set; }
        }

        /// <summary>
        /// Immutable holder for the proxy, settings, offer, partner account, allocated quota and
        /// item id given to its constructor.
        /// </summary>
        private sealed class SeatReservation
        {
            public SeatReservation(MicrosoftOnlineServicesProxy mos, OrganizationO365Settings settings, O365Offer offer,
                string partnerAccountId, int quotaAllocatedValue, int itemId)
            {
                Mos = mos;
                Settings = settings;
                Offer = offer;
                PartnerAccountId = partnerAccountId;
                QuotaAllocatedValue = quotaAllocatedValue;
                ItemId = itemId;
            }

            public MicrosoftOnlineServicesProxy Mos { get; }
            public OrganizationO365Settings Settings { get; }
            public O365Offer Offer { get; }
            public string PartnerAccountId { get; }
            public int QuotaAllocatedValue { get; }
            public int ItemId { get; }
        }
    }
}
