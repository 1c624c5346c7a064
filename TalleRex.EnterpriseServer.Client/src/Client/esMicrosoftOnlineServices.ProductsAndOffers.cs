/*
 * Thin client proxy for the enterprise server's Microsoft online services endpoints, covering
 * products, service plans, subscriptions, and Azure and Office 365 offers. Each public method
 * posts its arguments to a fixed route under "esMicrosoftOnlineServices/", resolved by
 * EnviromentHelper.GetUri, through the SendPostRequestAsync inherited from ServiceProxy, passing
 * true as the third argument on every call. A failed response becomes the exception produced by
 * response.GetException. A successful one yields response.Data, or nothing for the import methods.
 * Most operations come in pairs: the async variant awaits the request, and the synchronous one
 * wraps the identical call in Helpers.AsyncHelpers.RunSync.
 */
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using Helpers = TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esMicrosoftOnlineServices : ServiceProxy
    {
        /// <summary>
        /// Only an async form exists for this route here. It posts an empty anonymous object, since
        /// the method has no arguments to send, and reads the response as a MicrosoftProduct array.
        /// </summary>
        public async Task<MicrosoftProduct[]> GetMicrosoftProductsAsync()
        {
            var response = await SendPostRequestAsync<MicrosoftProduct[], object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/GetMicrosoftProducts"), new { }, true);

            // On failure the caller gets the exception built by response.GetException instead of a
            // result, so Data is read only after IsSuccess has been checked.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Sends the id string itself as the request body rather than wrapping it in an object.
        /// GetProductServicePlansAsync builds the same request, so the two must change together.
        /// </summary>
        public MicrosoftProductServicePlan[] GetProductServicePlans(string id)
        {
            // RunSync receives a lambda rather than an already started task, so this synchronous
            // method reuses the async request path and the helper invokes the request itself.
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<MicrosoftProductServicePlan[], object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/GetProductServicePlans"), id, true));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<MicrosoftProductServicePlan[]> GetProductServicePlansAsync(string id)
        {
            var response = await SendPostRequestAsync<MicrosoftProductServicePlan[], object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/GetProductServicePlans"), id, true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// This route returns no data, so the non-generic SendPostRequestAsync is used and only
        /// IsSuccess is checked. Success is signalled by returning normally and failure by the
        /// thrown exception.
        /// </summary>
        public void ImportMicrosoftProductsFromInternet()
        {
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/ImportMicrosoftProductsFromInternet"), new { }, true));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Async form of the import. Awaiting it surfaces the exception from GetException at the
        /// caller's await instead of returning a value.
        /// </summary>
        public async Task ImportMicrosoftProductsFromInternetAsync()
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/ImportMicrosoftProductsFromInternet"), new { }, true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// itemId is posted as a bare integer body. GetMosSubscriptionsSimplify below posts the
        /// same id wrapped in an object together with a flag.
        /// </summary>
        public MosSubscription[] GetMosSubscriptions(int itemId)
        {
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<MosSubscription[], object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/GetMosSubscriptions"), itemId, true));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<MosSubscription[]> GetMosSubscriptionsAsync(int itemId)
        {
            var response = await SendPostRequestAsync<MosSubscription[], object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/GetMosSubscriptions"), itemId, true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Two arguments cannot be sent as one bare value, so they travel as a single anonymous
        /// object with properties ItemId and ActiveSubscriptionsOnly. The async twin must keep the
        /// same property names and values for both forms to send the same request.
        /// </summary>
        public MosSubscription[] GetMosSubscriptionsSimplify(int itemId, bool activeSubscriptionsOnly)
        {
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<MosSubscription[], object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/GetMosSubscriptionsSimplify"), new { ItemId = itemId, ActiveSubscriptionsOnly = activeSubscriptionsOnly }, true));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<MosSubscription[]> GetMosSubscriptionsSimplifyAsync(int itemId, bool activeSubscriptionsOnly)
        {
            var response = await SendPostRequestAsync<MosSubscription[], object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/GetMosSubscriptionsSimplify"), new { ItemId = itemId, ActiveSubscriptionsOnly = activeSubscriptionsOnly }, true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Parameterless read. Like the other no-argument calls here, it posts an empty anonymous
        /// object rather than null.
        /// </summary>
        public AzureOffer[] GetAzureOffers()
        {
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureOffer[], object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/GetAzureOffers"), new { }, true));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<AzureOffer[]> GetAzureOffersAsync()
        {
            var response = await SendPostRequestAsync<AzureOffer[], object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/GetAzureOffers"), new { }, true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Returns a single AzureOffer rather than an array. offerId is posted as a bare string,
        /// the same way GetHostingPlansForO365Offer posts its id.
        /// </summary>
        public AzureOffer GetAzureOfferById(string offerId)
        {
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureOffer, object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/GetAzureOfferById"), offerId, true));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<AzureOffer> GetAzureOfferByIdAsync(string offerId)
        {
            var response = await SendPostRequestAsync<AzureOffer, object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/GetAzureOfferById"), offerId, true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// offer and offerIdBefore are posted together as Offer and OfferIdBefore, and the server's
        /// ResultObject comes back as Data. A successful response therefore hands the ResultObject
        /// to the caller to inspect instead of throwing.
        /// </summary>
        public ResultObject UpdateAzureOffer(AzureOffer offer, string offerIdBefore)
        {
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/UpdateAzureOffer"), new { Offer = offer, OfferIdBefore = offerIdBefore }, true));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Same payload and route as UpdateAzureOffer. A response that is not IsSuccess throws,
        /// while any other response returns its ResultObject as it came back.
        /// </summary>
        public async Task<ResultObject> UpdateAzureOfferAsync(AzureOffer offer, string offerIdBefore)
        {
            var response = await SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/UpdateAzureOffer"), new { Offer = offer, OfferIdBefore = offerIdBefore }, true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }


        /// <summary>
        /// The filter object is posted as the whole body, and the byte array in Data is returned
        /// without being read or converted here.
        /// </summary>
        public byte[] GetO365OffersExcelData(O365OffersFilter filter)
        {
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/GetO365OffersExcelData"), filter, true));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of GetO365OffersExcelData. Both post the filter unchanged, so a change to
        /// the filter's shape affects both forms equally.
        /// </summary>
        public async Task<byte[]> GetO365OffersExcelDataAsync(O365OffersFilter filter)
        {
            var response = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/GetO365OffersExcelData"), filter, true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// offerId goes as a bare string, and the matching plans come back as a HostingPlanInfo
        /// array.
        /// </summary>
        public HostingPlanInfo[] GetHostingPlansForO365Offer(string offerId)
        {
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<HostingPlanInfo[], object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/GetHostingPlansForO365Offer"), offerId, true));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<HostingPlanInfo[]> GetHostingPlansForO365OfferAsync(string offerId)
        {
            var response = await SendPostRequestAsync<HostingPlanInfo[], object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/GetHostingPlansForO365Offer"), offerId, true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public O365Offer[] GetO365Offers()
        {
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<O365Offer[], object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/GetO365Offers"), new { }, true));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<O365Offer[]> GetO365OffersAsync()
        {
            var response = await SendPostRequestAsync<O365Offer[], object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/GetO365Offers"), new { }, true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// All six arguments, including the offerIds array and the nullable forSale and
        /// boundToAddon flags, are placed into one anonymous object as they are. This method does
        /// not check or alter any of them before sending, null values included.
        /// </summary>
        public O365OfferLite[] GetO365OffersFiltered(string[] offerIds, string productId, string skuId, string tag, bool? forSale, bool? boundToAddon)
        {
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<O365OfferLite[], object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/GetO365OffersFiltered"), new { OfferIds = offerIds, ProductId = productId, SkuId = skuId, Tag = tag, ForSale = forSale, BoundToAddon = boundToAddon }, true));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async twin of GetO365OffersFiltered. The anonymous object here must keep the same six
        /// property names, such as OfferIds and BoundToAddon, for both forms to send the same
        /// request.
        /// </summary>
        public async Task<O365OfferLite[]> GetO365OffersFilteredAsync(string[] offerIds, string productId, string skuId, string tag, bool? forSale, bool? boundToAddon)
        {
            var response = await SendPostRequestAsync<O365OfferLite[], object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/GetO365OffersFiltered"), new { OfferIds = offerIds, ProductId = productId, SkuId = skuId, Tag = tag, ForSale = forSale, BoundToAddon = boundToAddon }, true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Uses the same response type as GetO365Offers but a separate route, so the two lists come
        /// from different endpoints even though they deserialize identically.
        /// </summary>
        public O365Offer[] GetHostingPlanAddonsOffers()
        {
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<O365Offer[], object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/GetHostingPlanAddonsOffers"), new { }, true));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<O365Offer[]> GetHostingPlanAddonsOffersAsync()
        {
            var response = await SendPostRequestAsync<O365Offer[], object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/GetHostingPlanAddonsOffers"), new { }, true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// softwareCsvData is posted as the body through the non-generic overload, so nothing is
        /// returned. An unsuccessful response throws instead.
        /// </summary>
        public void ImportSoftwareOffers(byte[] softwareCsvData)
        {
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/ImportSoftwareOffers"), softwareCsvData, true));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Async form of ImportSoftwareOffers with the same route and byte array body. Callers
        /// learn of success only by the awaited task completing without an exception.
        /// </summary>
        public async Task ImportSoftwareOffersAsync(byte[] softwareCsvData)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/ImportSoftwareOffers"), softwareCsvData, true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Parameterless read with its own route that returns O365Offer items. It follows the same
        /// empty-body pattern as GetO365Offers.
        /// </summary>
        public O365Offer[] GetO365OffersInUse()
        {
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<O365Offer[], object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/GetO365OffersInUse"), new { }, true));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<O365Offer[]> GetO365OffersInUseAsync()
        {
            var response = await SendPostRequestAsync<O365Offer[], object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/GetO365OffersInUse"), new { }, true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// offerId and itemId are combined into one object with properties OfferId and ItemId,
        /// unlike the single-argument offer lookups, which post a bare value.
        /// </summary>
        public O365Offer[] GetO365OfferAddonsWithUsingQuotas(string offerId, int itemId)
        {
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<O365Offer[], object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/GetO365OfferAddonsWithUsingQuotas"), new { OfferId = offerId, ItemId = itemId }, true));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Mirrors the synchronous version's route and payload, but awaits the request instead of
        /// going through RunSync, so the calling thread is not held while it runs.
        /// </summary>
        public async Task<O365Offer[]> GetO365OfferAddonsWithUsingQuotasAsync(string offerId, int itemId)
        {
            var response = await SendPostRequestAsync<O365Offer[], object>(EnviromentHelper.GetUri(
            "esMicrosoftOnlineServices/GetO365OfferAddonsWithUsingQuotas"), new { OfferId = offerId, ItemId = itemId }, true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
    }
}
