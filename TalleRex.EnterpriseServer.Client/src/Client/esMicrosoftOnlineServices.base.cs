/*
 * Exposes the enterprise server's Microsoft Online Services operations as client calls. Each call
 * becomes one POST request to a path under esMicrosoftOnlineServices/, resolved by
 * EnviromentHelper.GetUri. Most operations come as a pair: an async method that awaits
 * SendPostRequestAsync, and a synchronous method that runs the same post through
 * AsyncHelpers.RunSync. Both forms check IsSuccess, throw the exception returned by GetException
 * when it is false, and otherwise return Data, so callers see a failed request only as an
 * exception. Nothing in these methods keeps state between calls or needs them made in any order.
 */
namespace TalleRex.EnterpriseServer.Client
{
    using System;
    using System.Threading.Tasks;
    using TalleRex.Base.BaseProxy.Base;
    using TalleRex.Base.BaseProxy.Helpers;
    using TalleRex.EnterpriseServer.Base.o365;
    using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
    using TalleRex.Providers.Base.ResultObjects;

    public partial class esMicrosoftOnlineServices : ServiceProxy
	{
        #region GetO365OfferWithPrerequisiteOffers
        /// <summary>
        /// Sends offerId and itemId together in an anonymous object. C# takes the property names
        /// from the variable names, so the body carries properties called offerId and itemId, and
        /// renaming either parameter renames what is sent.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer GetO365OfferWithPrerequisiteOffers(string offerId, int itemId)
        {
            // The first type argument, O365Offer, is the type Data is read as. The second is given
            // as object so the anonymous payload fits it without a named request class.
            var syncResponse = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer, object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365OfferWithPrerequisiteOffers"), new { offerId, itemId }));
	
            // A response with IsSuccess false never reaches the return below. The caller gets the
            // exception built by GetException rather than any offer value.
            if (!syncResponse.IsSuccess) throw syncResponse.GetException();
            // Reached only after a successful response, and Data is handed back without further
            // checks or changes.
            return syncResponse.Data;
        }

        /// <summary>
        /// Async twin of the method above. It must keep the same path string and the same payload
        /// shape, or the two forms would call different server operations for what callers treat as
        /// one call.
        /// </summary>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer> GetO365OfferWithPrerequisiteOffersAsync(string offerId, int itemId)
        {
            // The post is awaited directly rather than wrapped in AsyncHelpers.RunSync, so the
            // calling thread is not held while the request is in flight.
            var apiResponse = await this.SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer, object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365OfferWithPrerequisiteOffers"), new { offerId, itemId });
	
            // The same success check as the synchronous form, so both forms fail in the same way
            // and callers can swap one for the other.
            if (!apiResponse.IsSuccess) throw apiResponse.GetException();
            return apiResponse.Data;
        }
        
        #endregion

        #region GetO365OfferLiteData
        /// <summary>
        /// Here offerId is posted as the bare string rather than wrapped in an object, so no
        /// property name goes with it. Changing it to new { offerId } would change the shape of the
        /// body the server receives.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer GetO365OfferLiteData(string offerId)
        {
            var syncResponse = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer, object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365OfferLiteData"), offerId));
	
            if (!syncResponse.IsSuccess) throw syncResponse.GetException();
            return syncResponse.Data;
        }

        /// <summary>
        /// Async form of GetO365OfferLiteData, posting the same bare offerId to the same path.
        /// </summary>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer> GetO365OfferLiteDataAsync(string offerId)
        {
            var apiResponse = await this.SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer, object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365OfferLiteData"), offerId);
	
            if (!apiResponse.IsSuccess) throw apiResponse.GetException();
            return apiResponse.Data;
        }
        
        #endregion

        #region GetO365OfferWithAllPrerequisiteOffers
        /// <summary>
        /// Posted exactly like GetO365OfferLiteData, with the bare offerId. Only the path differs,
        /// and that path alone decides which form of the offer is returned.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer GetO365OfferWithAllPrerequisiteOffers(string offerId)
        {
            var syncResponse = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer, object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365OfferWithAllPrerequisiteOffers"), offerId));
	
            if (!syncResponse.IsSuccess) throw syncResponse.GetException();
            return syncResponse.Data;
        }

        /// <summary>
        /// Async form of the call above, with the same path and the same bare-string body.
        /// </summary>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer> GetO365OfferWithAllPrerequisiteOffersAsync(string offerId)
        {
            var apiResponse = await this.SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer, object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365OfferWithAllPrerequisiteOffers"), offerId);
	
            if (!apiResponse.IsSuccess) throw apiResponse.GetException();
            return apiResponse.Data;
        }
        
        #endregion

        #region ExcludeOfferAddonsAndNotAvailableIds
        /// <summary>
        /// The whole offersIds array is sent as the body, and the reply is read as a new string
        /// array. No filtering happens on this side, so an empty or null array goes to the server
        /// as given.
        /// </summary>
        public string[] ExcludeOfferAddonsAndNotAvailableIds(string[] offersIds)
        {
            var syncResponse = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<string[], object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/ExcludeOfferAddonsAndNotAvailableIds"), offersIds));
	
            if (!syncResponse.IsSuccess) throw syncResponse.GetException();
            // The array is returned as Data holds it. Its length and order are set by the server's
            // reply, not by offersIds.
            return syncResponse.Data;
        }

        /// <summary>
        /// Async form of the call above, with the same array body and the same string-array result.
        /// </summary>
        public async Task<string[]> ExcludeOfferAddonsAndNotAvailableIdsAsync(string[] offersIds)
        {
            var apiResponse = await this.SendPostRequestAsync<string[], object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/ExcludeOfferAddonsAndNotAvailableIds"), offersIds);
	
            if (!apiResponse.IsSuccess) throw apiResponse.GetException();
            return apiResponse.Data;
        }
        
        #endregion

        #region GetO365OfferById
        /// <summary>
        /// Another bare offerId post. Together with GetO365OfferLiteData,
        /// GetO365OfferWithAllPrerequisiteOffers and GetO365OfferByIdWithPrices, it differs only in
        /// its path, so a wrong path returns a different offer shape without any error.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer GetO365OfferById(string offerId)
        {
            var syncResponse = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer, object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365OfferById"), offerId));
	
            if (!syncResponse.IsSuccess) throw syncResponse.GetException();
            return syncResponse.Data;
        }

        /// <summary>
        /// Async form of GetO365OfferById.
        /// </summary>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer> GetO365OfferByIdAsync(string offerId)
        {
            var apiResponse = await this.SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer, object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365OfferById"), offerId);
	
            if (!apiResponse.IsSuccess) throw apiResponse.GetException();
            return apiResponse.Data;
        }
        
        #endregion

        #region GetO365OfferByIdWithPrices
        /// <summary>
        /// Sends the same body as GetO365OfferById and reads the same O365Offer type. Only the path
        /// selects the variant named for prices.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer GetO365OfferByIdWithPrices(string offerId)
        {
            var syncResponse = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer, object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365OfferByIdWithPrices"), offerId));
	
            if (!syncResponse.IsSuccess) throw syncResponse.GetException();
            return syncResponse.Data;
        }

        /// <summary>
        /// Async form of GetO365OfferByIdWithPrices.
        /// </summary>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer> GetO365OfferByIdWithPricesAsync(string offerId)
        {
            var apiResponse = await this.SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer, object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365OfferByIdWithPrices"), offerId);
	
            if (!apiResponse.IsSuccess) throw apiResponse.GetException();
            return apiResponse.Data;
        }
        
        #endregion

        #region AddO365Offer
        /// <summary>
        /// The full O365Offer object is posted as the body, and a ResultObject is read back. Only a
        /// response with IsSuccess false throws here; whatever the returned ResultObject carries is
        /// left for the caller to inspect.
        /// </summary>
        public TalleRex.Providers.Base.ResultObjects.ResultObject AddO365Offer(TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer offer)
        {
            var syncResponse = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/AddO365Offer"), offer));
	
            if (!syncResponse.IsSuccess) throw syncResponse.GetException();
            return syncResponse.Data;
        }

        /// <summary>
        /// Async form of AddO365Offer, posting the same offer object.
        /// </summary>
        public async Task<TalleRex.Providers.Base.ResultObjects.ResultObject> AddO365OfferAsync(TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer offer)
        {
            var apiResponse = await this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/AddO365Offer"), offer);
	
            if (!apiResponse.IsSuccess) throw apiResponse.GetException();
            return apiResponse.Data;
        }
        
        #endregion

        #region UpdateO365Offer
        /// <summary>
        /// Same body and result types as AddO365Offer. Only the path tells the server to update
        /// rather than add.
        /// </summary>
        public TalleRex.Providers.Base.ResultObjects.ResultObject UpdateO365Offer(TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer offer)
        {
            var syncResponse = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateO365Offer"), offer));
	
            if (!syncResponse.IsSuccess) throw syncResponse.GetException();
            return syncResponse.Data;
        }

        /// <summary>
        /// Async form of UpdateO365Offer.
        /// </summary>
        public async Task<TalleRex.Providers.Base.ResultObjects.ResultObject> UpdateO365OfferAsync(TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer offer)
        {
            var apiResponse = await this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateO365Offer"), offer);
	
            if (!apiResponse.IsSuccess) throw apiResponse.GetException();
            return apiResponse.Data;
        }
        
        #endregion

        #region DeleteO365Offer
        /// <summary>
        /// Deletion is asked for by id alone, posted as the bare string, and the outcome comes back
        /// as a ResultObject, just as for add and update.
        /// </summary>
        public TalleRex.Providers.Base.ResultObjects.ResultObject DeleteO365Offer(string offerId)
        {
            var syncResponse = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteO365Offer"), offerId));
	
            if (!syncResponse.IsSuccess) throw syncResponse.GetException();
            return syncResponse.Data;
        }

        /// <summary>
        /// Async form of DeleteO365Offer.
        /// </summary>
        public async Task<TalleRex.Providers.Base.ResultObjects.ResultObject> DeleteO365OfferAsync(string offerId)
        {
            var apiResponse = await this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteO365Offer"), offerId);
	
            if (!apiResponse.IsSuccess) throw apiResponse.GetException();
            return apiResponse.Data;
        }
        
        #endregion

        #region GetAllO365ResourceGroups
        /// <summary>
        /// Takes no arguments but still passes a payload: new {} is an anonymous object with no
        /// properties, so SendPostRequestAsync always receives a body object.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365ResourceGroup[] GetAllO365ResourceGroups()
        {
            var syncResponse = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365ResourceGroup[], object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAllO365ResourceGroups"), new {}));
	
            if (!syncResponse.IsSuccess) throw syncResponse.GetException();
            return syncResponse.Data;
        }

        /// <summary>
        /// Async form, passing the same empty anonymous object.
        /// </summary>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365ResourceGroup[]> GetAllO365ResourceGroupsAsync()
        {
            var apiResponse = await this.SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365ResourceGroup[], object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAllO365ResourceGroups"), new {});
	
            if (!apiResponse.IsSuccess) throw apiResponse.GetException();
            return apiResponse.Data;
        }
        
        #endregion

        #region GetO365OfferResourceGroups
        /// <summary>
        /// Resource groups for one offer, asked for with the bare offerId. GetAllO365ResourceGroups
        /// returns the same element type without any filter argument.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365ResourceGroup[] GetO365OfferResourceGroups(string offerId)
        {
            var syncResponse = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365ResourceGroup[], object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365OfferResourceGroups"), offerId));
	
            if (!syncResponse.IsSuccess) throw syncResponse.GetException();
            return syncResponse.Data;
        }

        /// <summary>
        /// Async form of GetO365OfferResourceGroups.
        /// </summary>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365ResourceGroup[]> GetO365OfferResourceGroupsAsync(string offerId)
        {
            var apiResponse = await this.SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365ResourceGroup[], object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365OfferResourceGroups"), offerId);
	
            if (!apiResponse.IsSuccess) throw apiResponse.GetException();
            return apiResponse.Data;
        }
        
        #endregion

        #region SaveO365ResourceGroups
        /// <summary>
        /// Uses the non-generic SendPostRequestAsync because no data is read back. The response is
        /// still checked, so returning normally means IsSuccess was true. The groups array travels
        /// next to offerId under the property name groups.
        /// </summary>
        public void SaveO365ResourceGroups(string offerId, TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365ResourceGroup[] groups)
        {
            var syncResponse = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/SaveO365ResourceGroups"), new { offerId, groups }));
	
            if (!syncResponse.IsSuccess) throw syncResponse.GetException();
        }

        /// <summary>
        /// Async form of SaveO365ResourceGroups. The returned Task completes only after the success
        /// check, and it faults with the exception from GetException on failure.
        /// </summary>
        public async Task SaveO365ResourceGroupsAsync(string offerId, TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365ResourceGroup[] groups)
        {
            var apiResponse = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/SaveO365ResourceGroups"), new { offerId, groups });
	
            if (!apiResponse.IsSuccess) throw apiResponse.GetException();
        }
        
        #endregion

        #region CheckMosOfferResourceGroup
        /// <summary>
        /// Data is read as a bool. Because a failed request throws, a false return is the server's
        /// answer and never a sign that the call failed.
        /// </summary>
        public bool CheckMosOfferResourceGroup(string resourceGroup, string[] offerIds)
        {
            var syncResponse = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<bool, object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckMosOfferResourceGroup"), new { resourceGroup, offerIds }));
	
            if (!syncResponse.IsSuccess) throw syncResponse.GetException();
            return syncResponse.Data;
        }

        /// <summary>
        /// Async form of the check, with the same resourceGroup and offerIds property names in the
        /// body.
        /// </summary>
        public async Task<bool> CheckMosOfferResourceGroupAsync(string resourceGroup, string[] offerIds)
        {
            var apiResponse = await this.SendPostRequestAsync<bool, object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckMosOfferResourceGroup"), new { resourceGroup, offerIds });
	
            if (!apiResponse.IsSuccess) throw apiResponse.GetException();
            return apiResponse.Data;
        }
        
        #endregion

        #region GetO365OneDrivesInfo
        /// <summary>
        /// Posts itemId and the array of user principal names under those property names, and reads
        /// back one array of O365OneDriveInfo. Nothing here pairs reply entries with input names,
        /// so callers must not assume the reply matches the input in length or order.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365OneDriveInfo[] GetO365OneDrivesInfo(int itemId, string[] usersPrincipalNames)
        {
            var syncResponse = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365OneDriveInfo[], object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365OneDrivesInfo"), new { itemId, usersPrincipalNames }));
	
            if (!syncResponse.IsSuccess) throw syncResponse.GetException();
            return syncResponse.Data;
        }

        /// <summary>
        /// Async form of GetO365OneDrivesInfo.
        /// </summary>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365OneDriveInfo[]> GetO365OneDrivesInfoAsync(int itemId, string[] usersPrincipalNames)
        {
            var apiResponse = await this.SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365OneDriveInfo[], object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365OneDrivesInfo"), new { itemId, usersPrincipalNames });
	
            if (!apiResponse.IsSuccess) throw apiResponse.GetException();
            return apiResponse.Data;
        }
        
        #endregion

        #region GetOneDriveInfo
        /// <summary>
        /// Unlike GetO365OneDrivesInfo, the item is sent under the name organizationItemId, and the
        /// result type comes from TalleRex.EnterpriseServer.Base.o365 rather than the Office365
        /// provider namespace. Because the anonymous property names follow the parameter names,
        /// renaming a parameter renames the field the server gets.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.o365.OneDriveInfo GetOneDriveInfo(int organizationItemId, string userPrincipalName)
        {
            var syncResponse = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.o365.OneDriveInfo, object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetOneDriveInfo"), new { organizationItemId, userPrincipalName }));
	
            if (!syncResponse.IsSuccess) throw syncResponse.GetException();
            return syncResponse.Data;
        }

        /// <summary>
        /// Async form of GetOneDriveInfo, with the same two named properties.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.o365.OneDriveInfo> GetOneDriveInfoAsync(int organizationItemId, string userPrincipalName)
        {
            var apiResponse = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.o365.OneDriveInfo, object>(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetOneDriveInfo"), new { organizationItemId, userPrincipalName });
	
            if (!apiResponse.IsSuccess) throw apiResponse.GetException();
            return apiResponse.Data;
        }
        
        #endregion

        #region RemoveOneDriveOwner
        /// <summary>
        /// Posts itemId, userPrincipalName and ownerIdentity by name through the non-generic
        /// SendPostRequestAsync, so nothing is read back.
        /// </summary>
        public void RemoveOneDriveOwner(int itemId, string userPrincipalName, string ownerIdentity)
        {
            var syncResponse = AsyncHelpers.RunSync(() =>
                this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/RemoveOneDriveOwner"), new { itemId, userPrincipalName, ownerIdentity }));
	
            // The only result of this call is whether it throws: returning normally means the
            // response reported success.
            if (!syncResponse.IsSuccess) throw syncResponse.GetException();
        }
        
        #endregion

    }
}
