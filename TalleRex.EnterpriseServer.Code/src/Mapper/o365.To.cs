using Riok.Mapperly.Abstractions;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.EnterpriseServer.Code.Mapper;

/// <summary>
/// This is a mapper class to map from SoftwareOffer to another object.
/// </summary>
public static partial class EsMapper
{
    /// <summary>
    /// Generated core for the public ToO365Offer wrapper. ProductTitle becomes DisplayName, and the
    /// price, currency and product fields are skipped here because the wrapper builds them into
    /// Prices and OfferUrl.
    /// </summary>
    [MapProperty(nameof(SoftwareOffer.ProductTitle), nameof(O365Offer.DisplayName))]
    [MapperIgnoreTarget(nameof(O365Offer.OfferUrl))]
    [MapperIgnoreTarget(nameof(O365Offer.IsAvailable))]
    [MapperIgnoreTarget(nameof(O365Offer.AlwaysFullQuota))]
    [MapperIgnoreTarget(nameof(O365Offer.UnitType))]
    [MapperIgnoreTarget(nameof(O365Offer.Prices))]
    [MapperIgnoreTarget(nameof(O365Offer.PrerequisiteOffersIds))]
    [MapperIgnoreTarget(nameof(O365Offer.ResourceGroups))]
    [MapperIgnoreSource(nameof(SoftwareOffer.ProductId))]
    [MapperIgnoreSource(nameof(SoftwareOffer.Currency))]
    [MapperIgnoreSource(nameof(SoftwareOffer.UnitPrice))]
    [MapperIgnoreSource(nameof(SoftwareOffer.ErpPrice))]
    private static partial O365Offer? ToO365OfferCore(this SoftwareOffer? source);

    /// <summary>
    /// Creates a new object of type `O365Offer` and populates it with the data from a `SoftwareOffer` object.
    /// </summary>
    /// <param name="source">An existing object to map data from.</param>
    /// <returns>A new object populated with the data from the source object.</returns>
    public static O365Offer? ToO365Offer(this SoftwareOffer? source)
    {
        if (source is null)
        {
            return null;
        }

        // The source is known to be non-null, so the core mapping is used directly. The fields it
        // ignores are filled in below.
        var target = source.ToO365OfferCore();
        // This empty value is always overwritten by the product-based URL further down.
        target.OfferUrl = string.Empty;
        target.UnitType = "Software";
        target.AlwaysFullQuota = true;
        // Each offer carries exactly one price entry, built from the source's flat price fields.
        // For example, UnitPrice 12.5 with Currency "EUR" gives one O365OfferPrice with ListPrice
        // 12.5.
        target.Prices = new List<O365OfferPrice>
        {
            new()
            {
                ListPrice = source.UnitPrice,
                Currency = source.Currency,
                ErpPrice = source.ErpPrice,
                OfferId = source.OfferId
            }
        };
        // These are empty lists rather than null, so callers can enumerate them without checks.
        target.PrerequisiteOffersIds = new List<string>();
        target.ResourceGroups = new List<O365ResourceGroup>();
        // For example, ProductId 42 gives the OfferUrl "ProductId/42".
        target.OfferUrl = $"ProductId/{source.ProductId}";

        return target;
    }
}
