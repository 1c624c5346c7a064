/*
 * Compares license rows stored per user with per-SKU license counts reported by Microsoft,
 * yielding one reconciliation row per SKU seen on either side, and also maps and filters offer
 * records. Build groups both inputs by SKU ID, picks each SKU's most common offer, fills in
 * Microsoft counts and a difference, then asks Note to explain any mismatch. Tags extracts
 * nonempty resource group names and is shared by Build, ToLite and Filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	public static class LicenseReconciliationBuilder
	{
		public static OrganizationLicenseReconciliationRow[] Build(IEnumerable<O365UserLicense> storedLicenses, IEnumerable<Providers.Base.MicrosoftOnlineServices.AzureAD.MsolAccountLicense> microsoftLicenses, IReadOnlyDictionary<string, O365Offer> offersById)
		{
			Dictionary<Guid, List<O365UserLicense>> storedBySku = storedLicenses.GroupBy((O365UserLicense l) => l.SkuId).ToDictionary((IGrouping<Guid, O365UserLicense> g) => g.Key, (IGrouping<Guid, O365UserLicense> g) => g.ToList());
			// A null Microsoft list leaves this dictionary null, which later means Microsoft data
			// is unknown; ActiveUnits sum to Prepaid, ConsumedUnits sum to Assigned, and the part
			// number comes from the group's first license.
			Dictionary<Guid, (int Prepaid, int Assigned, string Part)> microsoftBySku = microsoftLicenses?.GroupBy((Providers.Base.MicrosoftOnlineServices.AzureAD.MsolAccountLicense l) => l.SkuId).ToDictionary((IGrouping<Guid, Providers.Base.MicrosoftOnlineServices.AzureAD.MsolAccountLicense> g) => g.Key, (IGrouping<Guid, Providers.Base.MicrosoftOnlineServices.AzureAD.MsolAccountLicense> g) => (g.Sum((Providers.Base.MicrosoftOnlineServices.AzureAD.MsolAccountLicense x) => x.ActiveUnits), g.Sum((Providers.Base.MicrosoftOnlineServices.AzureAD.MsolAccountLicense x) => x.ConsumedUnits), g.First().SkuPartNumber));
			List<OrganizationLicenseReconciliationRow> rows = new List<OrganizationLicenseReconciliationRow>();
			// The union gives SKUs found on only one side a row too; stored {A,B} and Microsoft
			// {B,C} yield A, B and C.
			foreach (Guid skuId in storedBySku.Keys.Union(microsoftBySku?.Keys ?? Enumerable.Empty<Guid>()))
			{
				storedBySku.TryGetValue(skuId, out var skuLicenses);
				// A SKU known only to Microsoft gets an empty list, so its stored counts are zero.
				skuLicenses = skuLicenses ?? new List<O365UserLicense>();
				OrganizationLicenseReconciliationRow organizationLicenseReconciliationRow = new OrganizationLicenseReconciliationRow
				{
					SkuId = skuId,
					StoredRows = skuLicenses.Count,
					StoredRowsWithoutOffer = skuLicenses.Count(Office365LicensesController.HasNoOffer)
				};
				// Picks the offer ID used by the most stored rows, ignoring case; rows X, X, Y
				// give X, and a tie keeps the group seen first because the ordering is stable.
				string offerId = (from g in skuLicenses.Where((O365UserLicense l) => !Office365LicensesController.HasNoOffer(l)).GroupBy((O365UserLicense l) => l.OfferId, StringComparer.OrdinalIgnoreCase)
					orderby g.Count() descending
					select g.Key).FirstOrDefault();
				if (offerId != null)
				{
					organizationLicenseReconciliationRow.OfferId = offerId;
					// An offer ID missing from the dictionary leaves OfferName and Tags unset, so
					// the name falls back below.
					if (offersById.TryGetValue(offerId, out O365Offer offer))
					{
						organizationLicenseReconciliationRow.OfferName = offer.DisplayName;
						organizationLicenseReconciliationRow.Tags = Tags(offer);
					}
				}
				// Falls back to the first nonempty stored license name.
				organizationLicenseReconciliationRow.OfferName = organizationLicenseReconciliationRow.OfferName ?? skuLicenses.Select((O365UserLicense l) => l.Name).FirstOrDefault((string n) => !string.IsNullOrEmpty(n));
				if (microsoftBySku != null && microsoftBySku.TryGetValue(skuId, out var microsoftCounts))
				{
					organizationLicenseReconciliationRow.MicrosoftPrepaid = microsoftCounts.Prepaid;
					organizationLicenseReconciliationRow.MicrosoftAssigned = microsoftCounts.Assigned;
					organizationLicenseReconciliationRow.SkuPartNumber = microsoftCounts.Part;
					// Positive when Microsoft assigns more; 10 assigned against 7 stored gives 3.
					// It stays null when Microsoft does not list the SKU.
					organizationLicenseReconciliationRow.Difference = microsoftCounts.Assigned - organizationLicenseReconciliationRow.StoredRows;
				}
				organizationLicenseReconciliationRow.Note = Note(organizationLicenseReconciliationRow, microsoftBySku != null);
				rows.Add(organizationLicenseReconciliationRow);
			}
			// Largest mismatches come first: a difference of -3 with 2 offerless rows scores 5.
			// Ties go by Microsoft's assigned count, or the stored count when Microsoft has none.
			return (from r in rows
				orderby Math.Abs(r.Difference.GetValueOrDefault()) + r.StoredRowsWithoutOffer descending, r.MicrosoftAssigned ?? r.StoredRows descending
				select r).ToArray();
		}

		/// <summary>
		/// Joins all applicable messages with spaces, returning null when there is nothing to
		/// report.
		/// </summary>
		private static string Note(OrganizationLicenseReconciliationRow row, bool microsoftKnown)
		{
			List<string> list = new List<string>();
			if (row.StoredRowsWithoutOffer > 0)
			{
				list.Add($"{row.StoredRowsWithoutOffer} stored row(s) have no offer ID, so their offer tags are not applied.");
			}
			// When Microsoft data is absent, Difference is null, so neither comparison below
			// matches and only the offerless message can appear.
			if (microsoftKnown && !row.MicrosoftAssigned.HasValue)
			{
				list.Add("TalleRex stores this SKU but Microsoft does not list it for the tenant (removed or expired subscription).");
			}
			else if (row.Difference > 0)
			{
				list.Add($"Microsoft has {row.Difference} more assigned than TalleRex stores (accounts TalleRex does not track as Microsoft 365 users, or not synced yet).");
			}
			else if (row.Difference < 0)
			{
				list.Add($"TalleRex stores {-row.Difference} more than Microsoft has assigned (stale rows; the next license sync removes them).");
			}
			return (list.Count > 0) ? string.Join(" ", list) : null;
		}

		/// <summary>
		/// A null offer or null resource groups yields an empty array rather than null.
		/// </summary>
		public static string[] Tags(O365Offer? offer)
		{
			return offer?.ResourceGroups?.Select((O365ResourceGroup g) => g.Name)?.Where((string n) => !string.IsNullOrEmpty(n))?.ToArray() ?? Array.Empty<string>();
		}

		/// <summary>
		/// BoundToAddon is true only when a set is given and contains the offer ID, using that
		/// set's own comparer.
		/// </summary>
		public static O365OfferLite ToLite(O365Offer offer, ISet<string>? boundToAddon)
		{
			return new O365OfferLite
			{
				OfferId = offer.OfferId,
				DisplayName = offer.DisplayName,
				ProductSkuId = offer.ProductSkuId,
				Tags = Tags(offer),
				IsAddOn = offer.IsAddOn,
				ForSale = !offer.IsNotAvailableForPurchase,
				IsExternal = offer.IsExternal,
				BoundToAddon = (boundToAddon != null && boundToAddon.Contains(offer.OfferId))
			};
		}

		/// <summary>
		/// Each supplied criterion narrows the sequence lazily; null or blank criteria are skipped,
		/// and string matches are trimmed and case-insensitive.
		/// </summary>
		public static IEnumerable<O365Offer> Filter(IEnumerable<O365Offer> offers, string[]? offerIds, string? productId, string? skuId, string? tag, bool? forSale, bool? boundToAddon, ISet<string>? boundOfferIds)
		{
			if (offerIds != null && offerIds.Length != 0)
			{
				HashSet<string> ids = new HashSet<string>(offerIds, StringComparer.OrdinalIgnoreCase);
				offers = offers.Where((O365Offer o) => ids.Contains(o.OfferId));
			}
			if (!string.IsNullOrWhiteSpace(productId))
			{
				offers = offers.Where((O365Offer o) => string.Equals(o.ProductId, productId.Trim(), StringComparison.OrdinalIgnoreCase));
			}
			if (!string.IsNullOrWhiteSpace(skuId))
			{
				offers = offers.Where((O365Offer o) => string.Equals(o.ProductSkuId, skuId.Trim(), StringComparison.OrdinalIgnoreCase));
			}
			if (!string.IsNullOrWhiteSpace(tag))
			{
				offers = offers.Where((O365Offer o) => Tags(o).Contains(tag.Trim(), StringComparer.OrdinalIgnoreCase));
			}
			if (forSale.HasValue)
			{
				offers = offers.Where((O365Offer o) => !o.IsNotAvailableForPurchase == forSale.Value);
			}
			if (boundToAddon.HasValue)
			{
				// A null set counts every offer as unbound, so true yields nothing and false keeps
				// all.
				offers = offers.Where((O365Offer o) => (boundOfferIds?.Contains(o.OfferId) ?? false) == boundToAddon.Value);
			}
			return offers;
		}
	}
}
