namespace TalleRex.EnterpriseServer.Client
{
    using TalleRex.Base.BaseProxy.Base;
    using TalleRex.Base.BaseProxy.Helpers;
    using TalleRex.Base.BaseProxy.Base.Models;
    using TalleRex.EnterpriseServer.Base.Documentation.Access;
    using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
    using TalleRex.EnterpriseServer.Base.System;
    using TalleRex.EnterpriseServer.Base.Documentation.Tags;
    using TalleRex.EnterpriseServer.Base.Documentation.Confirmation;
    
    
    /// <summary>
    /// Represents esAccessItems Service and their methods.
    /// </summary>
    public partial class esAccessItems : ServiceProxy
    {
        /// <summary>
        /// Sends a request to get the AccessItems of a linked item.
        /// </summary>
        /// <param name="linkedItemId">int that represents the LinkedItemId.</param>
        /// <param name="linkedItemTypeInt">int that represents the LinkedItemType.</param>
        /// <returns>An <see cref='AccessItem' /> array that represents the AccessItems.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public AccessItem[] GetAccessItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemTypeInt)
        {
            // The sync methods wrap the same send that the async twin awaits, so both reach one
            // endpoint with one payload shape. Changing the route or a property name in only one
            // of the pair makes the two behave differently.
            ApiResponse<AccessItem[]> response = AsyncHelpers.RunSync<ApiResponse<AccessItem[]>>(() => this.SendPostRequestAsync<AccessItem[], object>(EnviromentHelper.GetUri("esAccessItems/GetAccessItemsByLinkedItemIdAndLinkedItemType"), new
                    {
                        LinkedItemId = linkedItemId,
                        LinkedItemTypeInt = linkedItemTypeInt,
                    }));
            // A failed call never returns. GetException supplies the exception to rethrow, so Data
            // is only read after a successful response.
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
            // Data comes straight from the response with no substitution, so the caller receives
            // whatever the server deserialized.
            return response.Data;
        }
        
        /// <summary>
        /// Sends a request asynchronously to get the AccessItems of a linked item.
        /// </summary>
        /// <param name="linkedItemId">int that represents the LinkedItemId.</param>
        /// <param name="linkedItemTypeInt">int that represents the LinkedItemType.</param>
        /// <returns>Task containing an <see cref='AccessItem' /> array that represents the AccessItems.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public async System.Threading.Tasks.Task<AccessItem[]> GetAccessItemsByLinkedItemIdAndLinkedItemTypeAsync(int linkedItemId, int linkedItemTypeInt)
        {
            // This must match the sync overload's route and payload exactly.
            ApiResponse<AccessItem[]> response = await this.SendPostRequestAsync<AccessItem[], object>(EnviromentHelper.GetUri("esAccessItems/GetAccessItemsByLinkedItemIdAndLinkedItemType"), new
                    {
                        LinkedItemId = linkedItemId,
                        LinkedItemTypeInt = linkedItemTypeInt,
                    });
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// Sends a request to delete a specified AccessItem.
        /// </summary>
        /// <param name="id">int that represents the Id.</param>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public void DeleteAccessItem(int id)
        {
            // The id is posted as a bare int, not wrapped in an object. The endpoint therefore
            // expects a raw value body, and wrapping it would change the contract.
            ApiResponse response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<int>(EnviromentHelper.GetUri("esAccessItems/DeleteAccessItem"), id));
            // A void operation still checks IsSuccess. Without this check a server-side failure
            // would pass unnoticed, because no Data is returned to inspect.
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Sends a request asynchronously to delete a specified AccessItem.
        /// </summary>
        /// <param name="id">int that represents the Id.</param>
        /// <returns>Task that represents the asynchronous DeleteAccessItem operation.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public async System.Threading.Tasks.Task DeleteAccessItemAsync(int id)
        {
            // The bare int body mirrors the sync overload. Keep both unwrapped.
            ApiResponse response = await this.SendPostRequestAsync<int>(EnviromentHelper.GetUri("esAccessItems/DeleteAccessItem"), id);
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Sends a request to delete the AccessItems of a linked item.
        /// </summary>
        /// <param name="linkedItemId">int that represents the LinkedItemId.</param>
        /// <param name="linkedItemType">LinkedItemType that represents the LinkedItemType.</param>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public void DeleteAccessItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, LinkedItemType linkedItemType)
        {
            // This endpoint takes the enum under LinkedItemType, unlike the listing call, which
            // sends an int under LinkedItemTypeInt.
            ApiResponse response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(EnviromentHelper.GetUri("esAccessItems/DeleteAccessItemsByLinkedItemIdAndLinkedItemType"), new
                    {
                        LinkedItemId = linkedItemId,
                        LinkedItemType = linkedItemType,
                    }));
            // If the server rejects the delete, the failure surfaces here as the exception from
            // GetException.
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Sends a request asynchronously to delete the AccessItems of a linked item.
        /// </summary>
        /// <param name="linkedItemId">int that represents the LinkedItemId.</param>
        /// <param name="linkedItemType">LinkedItemType that represents the LinkedItemType.</param>
        /// <returns>Task that represents the asynchronous DeleteAccessItemsByLinkedItemIdAndLinkedItemType operation.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public async System.Threading.Tasks.Task DeleteAccessItemsByLinkedItemIdAndLinkedItemTypeAsync(int linkedItemId, LinkedItemType linkedItemType)
        {
            // The payload shape must stay identical to the sync overload above.
            ApiResponse response = await this.SendPostRequestAsync(EnviromentHelper.GetUri("esAccessItems/DeleteAccessItemsByLinkedItemIdAndLinkedItemType"), new
                    {
                        LinkedItemId = linkedItemId,
                        LinkedItemType = linkedItemType,
                    });
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Sends a request to update the AccessItems of a linked item.
        /// </summary>
        /// <param name="linkedItemType">LinkedItemType that represents the LinkedItemType.</param>
        /// <param name="linkedItemId">int that represents the LinkedItemId.</param>
        /// <param name="items">AccessItem[] that represents the Items.</param>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public void UpdateAccessItems(LinkedItemType linkedItemType, int linkedItemId, AccessItem[] items)
        {
            // Items is passed through as given, and this proxy does not check it for null or
            // emptiness. Whether an empty array clears the entries or is refused is decided by the
            // server.
            ApiResponse response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(EnviromentHelper.GetUri("esAccessItems/UpdateAccessItems"), new
                    {
                        LinkedItemType = linkedItemType,
                        LinkedItemId = linkedItemId,
                        Items = items,
                    }));
            // The call has no return value, so this exception is the only signal that the update
            // failed.
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Sends a request asynchronously to update the AccessItems of a linked item.
        /// </summary>
        /// <param name="linkedItemType">LinkedItemType that represents the LinkedItemType.</param>
        /// <param name="linkedItemId">int that represents the LinkedItemId.</param>
        /// <param name="items">AccessItem[] that represents the Items.</param>
        /// <returns>Task that represents the asynchronous UpdateAccessItems operation.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public async System.Threading.Tasks.Task UpdateAccessItemsAsync(LinkedItemType linkedItemType, int linkedItemId, AccessItem[] items)
        {
            // The route and the three fields must match the sync overload.
            ApiResponse response = await this.SendPostRequestAsync(EnviromentHelper.GetUri("esAccessItems/UpdateAccessItems"), new
                    {
                        LinkedItemType = linkedItemType,
                        LinkedItemId = linkedItemId,
                        Items = items,
                    });
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Sends a request to add an AccessItem.
        /// </summary>
        /// <param name="accessStatus">AccessStatus that represents the AccessStatus.</param>
        /// <param name="accessUsers">AccessItemModel[] that represents the AccessUsers.</param>
        /// <param name="linkedItemType">LinkedItemType that represents the LinkedItemType.</param>
        /// <param name="linkedItemId">int that represents the LinkedItemId.</param>
        /// <param name="createdDate">System.DateTime that represents the CreatedDate.</param>
        /// <param name="comment">string that represents the Comment.</param>
        /// <param name="updatedDate">System.DateTime that represents the UpdatedDate.</param>
        /// <param name="setAccessAvailable">Nullable System.DateTime that represents the SetAccessAvailable.</param>
        /// <param name="viewAvailableHours">Nullable int that represents the ViewAvailableHours.</param>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public void AddAccessItem(AccessStatus accessStatus, AccessItemModel[] accessUsers, LinkedItemType linkedItemType, int linkedItemId, System.DateTime createdDate, string comment, System.DateTime updatedDate, System.Nullable<System.DateTime> setAccessAvailable, System.Nullable<int> viewAvailableHours)
        {
            // All nine fields go in one object with these exact names. SetAccessAvailable and
            // ViewAvailableHours are nullable and are sent even when they have no value. Whether
            // the endpoint reads a missing value as "unset" is up to the server.
            ApiResponse response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(EnviromentHelper.GetUri("esAccessItems/AddAccessItem"), new
                    {
                        AccessStatus = accessStatus,
                        AccessUsers = accessUsers,
                        LinkedItemType = linkedItemType,
                        LinkedItemId = linkedItemId,
                        CreatedDate = createdDate,
                        Comment = comment,
                        UpdatedDate = updatedDate,
                        SetAccessAvailable = setAccessAvailable,
                        ViewAvailableHours = viewAvailableHours,
                    }));
            // Any server-side failure to add is raised here, never swallowed.
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Sends a request asynchronously to add an AccessItem.
        /// </summary>
        /// <param name="accessStatus">AccessStatus that represents the AccessStatus.</param>
        /// <param name="accessUsers">AccessItemModel[] that represents the AccessUsers.</param>
        /// <param name="linkedItemType">LinkedItemType that represents the LinkedItemType.</param>
        /// <param name="linkedItemId">int that represents the LinkedItemId.</param>
        /// <param name="createdDate">System.DateTime that represents the CreatedDate.</param>
        /// <param name="comment">string that represents the Comment.</param>
        /// <param name="updatedDate">System.DateTime that represents the UpdatedDate.</param>
        /// <param name="setAccessAvailable">Nullable System.DateTime that represents the SetAccessAvailable.</param>
        /// <param name="viewAvailableHours">Nullable int that represents the ViewAvailableHours.</param>
        /// <returns>Task that represents the asynchronous AddAccessItem operation.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public async System.Threading.Tasks.Task AddAccessItemAsync(AccessStatus accessStatus, AccessItemModel[] accessUsers, LinkedItemType linkedItemType, int linkedItemId, System.DateTime createdDate, string comment, System.DateTime updatedDate, System.Nullable<System.DateTime> setAccessAvailable, System.Nullable<int> viewAvailableHours)
        {
            // The payload must stay field-for-field the same as the sync overload.
            ApiResponse response = await this.SendPostRequestAsync(EnviromentHelper.GetUri("esAccessItems/AddAccessItem"), new
                    {
                        AccessStatus = accessStatus,
                        AccessUsers = accessUsers,
                        LinkedItemType = linkedItemType,
                        LinkedItemId = linkedItemId,
                        CreatedDate = createdDate,
                        Comment = comment,
                        UpdatedDate = updatedDate,
                        SetAccessAvailable = setAccessAvailable,
                        ViewAvailableHours = viewAvailableHours,
                    });
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Sends a request to add or update an AccessItem.
        /// </summary>
        /// <param name="accessStatus">AccessStatus that represents the AccessStatus.</param>
        /// <param name="accessUsers">AccessItemModel[] that represents the AccessUsers.</param>
        /// <param name="linkedItemType">LinkedItemType that represents the LinkedItemType.</param>
        /// <param name="linkedItemId">int that represents the LinkedItemId.</param>
        /// <param name="createdDate">System.DateTime that represents the CreatedDate.</param>
        /// <param name="comment">string that represents the Comment.</param>
        /// <param name="updatedDate">System.DateTime that represents the UpdatedDate.</param>
        /// <param name="setAccessAvailable">Nullable System.DateTime that represents the SetAccessAvailable.</param>
        /// <param name="viewAvailableHours">Nullable int that represents the ViewAvailableHours.</param>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public void AddOrUpdateAccessItem(AccessStatus accessStatus, AccessItemModel[] accessUsers, LinkedItemType linkedItemType, int linkedItemId, System.DateTime createdDate, string comment, System.DateTime updatedDate, System.Nullable<System.DateTime> setAccessAvailable, System.Nullable<int> viewAvailableHours)
        {
            // The payload is the same shape as AddAccessItem, but it is posted to
            // AddOrUpdateAccessItem. The route alone selects the different server behavior, so do
            // not merge the two methods.
            ApiResponse response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(EnviromentHelper.GetUri("esAccessItems/AddOrUpdateAccessItem"), new
                    {
                        AccessStatus = accessStatus,
                        AccessUsers = accessUsers,
                        LinkedItemType = linkedItemType,
                        LinkedItemId = linkedItemId,
                        CreatedDate = createdDate,
                        Comment = comment,
                        UpdatedDate = updatedDate,
                        SetAccessAvailable = setAccessAvailable,
                        ViewAvailableHours = viewAvailableHours,
                    }));
            // A failure is raised here as the server's exception.
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Sends a request asynchronously to add or update an AccessItem.
        /// </summary>
        /// <param name="accessStatus">AccessStatus that represents the AccessStatus.</param>
        /// <param name="accessUsers">AccessItemModel[] that represents the AccessUsers.</param>
        /// <param name="linkedItemType">LinkedItemType that represents the LinkedItemType.</param>
        /// <param name="linkedItemId">int that represents the LinkedItemId.</param>
        /// <param name="createdDate">System.DateTime that represents the CreatedDate.</param>
        /// <param name="comment">string that represents the Comment.</param>
        /// <param name="updatedDate">System.DateTime that represents the UpdatedDate.</param>
        /// <param name="setAccessAvailable">Nullable System.DateTime that represents the SetAccessAvailable.</param>
        /// <param name="viewAvailableHours">Nullable int that represents the ViewAvailableHours.</param>
        /// <returns>Task that represents the asynchronous AddOrUpdateAccessItem operation.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public async System.Threading.Tasks.Task AddOrUpdateAccessItemAsync(AccessStatus accessStatus, AccessItemModel[] accessUsers, LinkedItemType linkedItemType, int linkedItemId, System.DateTime createdDate, string comment, System.DateTime updatedDate, System.Nullable<System.DateTime> setAccessAvailable, System.Nullable<int> viewAvailableHours)
        {
            // The route and fields mirror the sync overload.
            ApiResponse response = await this.SendPostRequestAsync(EnviromentHelper.GetUri("esAccessItems/AddOrUpdateAccessItem"), new
                    {
                        AccessStatus = accessStatus,
                        AccessUsers = accessUsers,
                        LinkedItemType = linkedItemType,
                        LinkedItemId = linkedItemId,
                        CreatedDate = createdDate,
                        Comment = comment,
                        UpdatedDate = updatedDate,
                        SetAccessAvailable = setAccessAvailable,
                        ViewAvailableHours = viewAvailableHours,
                    });
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Sends a request to delete the AccessItems of the given users.
        /// </summary>
        /// <param name="accessUsers">AccessItemModel[] that represents the AccessUsers.</param>
        /// <param name="linkedItemType">LinkedItemType that represents the LinkedItemType.</param>
        /// <param name="linkedItemId">int that represents the LinkedItemId.</param>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public void DeleteAccessItemByUserId(AccessItemModel[] accessUsers, LinkedItemType linkedItemType, int linkedItemId)
        {
            // Entries are chosen by the users in AccessUsers together with the linked item's type
            // and id. The server receives all three and uses them together.
            ApiResponse response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(EnviromentHelper.GetUri("esAccessItems/DeleteAccessItemByUserId"), new
                    {
                        AccessUsers = accessUsers,
                        LinkedItemType = linkedItemType,
                        LinkedItemId = linkedItemId,
                    }));
            // A failed delete surfaces only through this throw.
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Sends a request asynchronously to delete the AccessItems of the given users.
        /// </summary>
        /// <param name="accessUsers">AccessItemModel[] that represents the AccessUsers.</param>
        /// <param name="linkedItemType">LinkedItemType that represents the LinkedItemType.</param>
        /// <param name="linkedItemId">int that represents the LinkedItemId.</param>
        /// <returns>Task that represents the asynchronous DeleteAccessItemByUserId operation.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public async System.Threading.Tasks.Task DeleteAccessItemByUserIdAsync(AccessItemModel[] accessUsers, LinkedItemType linkedItemType, int linkedItemId)
        {
            // Keep this in step with the sync overload.
            ApiResponse response = await this.SendPostRequestAsync(EnviromentHelper.GetUri("esAccessItems/DeleteAccessItemByUserId"), new
                    {
                        AccessUsers = accessUsers,
                        LinkedItemType = linkedItemType,
                        LinkedItemId = linkedItemId,
                    });
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Sends a request to request access to an item.
        /// </summary>
        /// <param name="requestData">DocRequestAccessForItemData that represents the RequestData.</param>
        /// <returns>An int.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public int RequestAccess(DocRequestAccessForItemData requestData)
        {
            // The DocRequestAccessForItemData object is posted as the whole body, not wrapped. Its
            // own property names form the contract.
            ApiResponse<int> response = AsyncHelpers.RunSync<ApiResponse<int>>(() => this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esAccessItems/RequestAccess"), requestData));
            // When IsSuccess is false the call throws, so no default int is ever returned in place
            // of a failure.
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// Sends a request asynchronously to request access to an item.
        /// </summary>
        /// <param name="requestData">DocRequestAccessForItemData that represents the RequestData.</param>
        /// <returns>Task containing an int.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public async System.Threading.Tasks.Task<int> RequestAccessAsync(DocRequestAccessForItemData requestData)
        {
            // The body and route must match the sync overload.
            ApiResponse<int> response = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esAccessItems/RequestAccess"), requestData);
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// Sends a request to request access to an album.
        /// </summary>
        /// <param name="albumId">int that represents the AlbumId.</param>
        /// <param name="confirmPageUrl">string that represents the ConfirmPageUrl.</param>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public void AlbumRequestAccess(int albumId, string confirmPageUrl)
        {
            // ConfirmPageUrl is forwarded as the caller gave it. This proxy does not build or
            // check the URL.
            ApiResponse response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(EnviromentHelper.GetUri("esAccessItems/AlbumRequestAccess"), new
                    {
                        AlbumId = albumId,
                        ConfirmPageUrl = confirmPageUrl,
                    }));
            // Failure is reported only through this exception.
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Sends a request asynchronously to request access to an album.
        /// </summary>
        /// <param name="albumId">int that represents the AlbumId.</param>
        /// <param name="confirmPageUrl">string that represents the ConfirmPageUrl.</param>
        /// <returns>Task that represents the asynchronous AlbumRequestAccess operation.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public async System.Threading.Tasks.Task AlbumRequestAccessAsync(int albumId, string confirmPageUrl)
        {
            // This mirrors the sync overload.
            ApiResponse response = await this.SendPostRequestAsync(EnviromentHelper.GetUri("esAccessItems/AlbumRequestAccess"), new
                    {
                        AlbumId = albumId,
                        ConfirmPageUrl = confirmPageUrl,
                    });
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Sends a request to get a specified AccessRequestState.
        /// </summary>
        /// <param name="linkedItemId">int that represents the LinkedItemId.</param>
        /// <param name="requestAccessUserId">int that represents the RequestAccessUserId.</param>
        /// <param name="linkedItemType">LinkedItemType that represents the LinkedItemType.</param>
        /// <returns>A DocAccessRequestState.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public DocAccessRequestState GetAccessRequestState(int linkedItemId, int requestAccessUserId, LinkedItemType linkedItemType)
        {
            // The field order in the object does not matter for binding, but the names do. The
            // parameters arrive in a different order from the Delete calls, so map each field by
            // name.
            ApiResponse<DocAccessRequestState> response = AsyncHelpers.RunSync<ApiResponse<DocAccessRequestState>>(() => this.SendPostRequestAsync<DocAccessRequestState, object>(EnviromentHelper.GetUri("esAccessItems/GetAccessRequestState"), new
                    {
                        LinkedItemId = linkedItemId,
                        RequestAccessUserId = requestAccessUserId,
                        LinkedItemType = linkedItemType,
                    }));
            // This throws before Data is read, so a failed lookup never yields a partly filled
            // state.
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
            // The state object is returned exactly as the server sent it.
            return response.Data;
        }
        
        /// <summary>
        /// Sends a request asynchronously to get a specified AccessRequestState.
        /// </summary>
        /// <param name="linkedItemId">int that represents the LinkedItemId.</param>
        /// <param name="requestAccessUserId">int that represents the RequestAccessUserId.</param>
        /// <param name="linkedItemType">LinkedItemType that represents the LinkedItemType.</param>
        /// <returns>Task containing a DocAccessRequestState.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public async System.Threading.Tasks.Task<DocAccessRequestState> GetAccessRequestStateAsync(int linkedItemId, int requestAccessUserId, LinkedItemType linkedItemType)
        {
            // Keep this identical to the sync overload.
            ApiResponse<DocAccessRequestState> response = await this.SendPostRequestAsync<DocAccessRequestState, object>(EnviromentHelper.GetUri("esAccessItems/GetAccessRequestState"), new
                    {
                        LinkedItemId = linkedItemId,
                        RequestAccessUserId = requestAccessUserId,
                        LinkedItemType = linkedItemType,
                    });
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// Sends a request to get a specified InfoForConfirmation.
        /// </summary>
        /// <param name="linkedItemId">int that represents the LinkedItemId.</param>
        /// <param name="requestAccessUserId">int that represents the RequestAccessUserId.</param>
        /// <param name="linkedItemType">LinkedItemType that represents the LinkedItemType.</param>
        /// <returns>A ConfirmModel.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public ConfirmModel GetInfoForConfirmation(int linkedItemId, int requestAccessUserId, LinkedItemType linkedItemType)
        {
            // This uses the same three identifying fields as GetAccessRequestState, posted to a
            // different route that returns a ConfirmModel.
            ApiResponse<ConfirmModel> response = AsyncHelpers.RunSync<ApiResponse<ConfirmModel>>(() => this.SendPostRequestAsync<ConfirmModel, object>(EnviromentHelper.GetUri("esAccessItems/GetInfoForConfirmation"), new
                    {
                        LinkedItemId = linkedItemId,
                        RequestAccessUserId = requestAccessUserId,
                        LinkedItemType = linkedItemType,
                    }));
            // A failure throws here rather than returning an empty model.
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// Sends a request asynchronously to get a specified InfoForConfirmation.
        /// </summary>
        /// <param name="linkedItemId">int that represents the LinkedItemId.</param>
        /// <param name="requestAccessUserId">int that represents the RequestAccessUserId.</param>
        /// <param name="linkedItemType">LinkedItemType that represents the LinkedItemType.</param>
        /// <returns>Task containing a ConfirmModel.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public async System.Threading.Tasks.Task<ConfirmModel> GetInfoForConfirmationAsync(int linkedItemId, int requestAccessUserId, LinkedItemType linkedItemType)
        {
            // This mirrors the sync overload.
            ApiResponse<ConfirmModel> response = await this.SendPostRequestAsync<ConfirmModel, object>(EnviromentHelper.GetUri("esAccessItems/GetInfoForConfirmation"), new
                    {
                        LinkedItemId = linkedItemId,
                        RequestAccessUserId = requestAccessUserId,
                        LinkedItemType = linkedItemType,
                    });
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// Sends a request to confirm an access request.
        /// </summary>
        /// <param name="linkedItemId">int that represents the LinkedItemId.</param>
        /// <param name="requestAccessUserId">int that represents the RequestAccessUserId.</param>
        /// <param name="confirmAccessRequestItem">ConfirmAccessRequestItem that represents the ConfirmAccessRequestItem.</param>
        /// <param name="linkedItemType">LinkedItemType that represents the LinkedItemType.</param>
        /// <param name="comment">string that represents the Comment.</param>
        /// <param name="viewItemUrl">string that represents the ViewItemUrl.</param>
        /// <param name="updatedDate">System.DateTime that represents the UpdatedDate.</param>
        /// <param name="setAccessAvailable">Nullable System.DateTime that represents the SetAccessAvailable.</param>
        /// <param name="viewAvailableHours">Nullable int that represents the ViewAvailableHours.</param>
        /// <param name="addToLog">bool that represents the AddToLog.</param>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public void ConfirmRequest(int linkedItemId, int requestAccessUserId, ConfirmAccessRequestItem confirmAccessRequestItem, LinkedItemType linkedItemType, string comment, string viewItemUrl, System.DateTime updatedDate, System.Nullable<System.DateTime> setAccessAvailable, System.Nullable<int> viewAvailableHours, bool addToLog = true)
        {
            // AddToLog defaults to true in the signature and is always sent, so callers who omit
            // it still request logging explicitly. The nullable date and hours are sent as they
            // are.
            ApiResponse response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(EnviromentHelper.GetUri("esAccessItems/ConfirmRequest"), new
                    {
                        LinkedItemId = linkedItemId,
                        RequestAccessUserId = requestAccessUserId,
                        ConfirmAccessRequestItem = confirmAccessRequestItem,
                        LinkedItemType = linkedItemType,
                        Comment = comment,
                        ViewItemUrl = viewItemUrl,
                        UpdatedDate = updatedDate,
                        SetAccessAvailable = setAccessAvailable,
                        ViewAvailableHours = viewAvailableHours,
                        AddToLog = addToLog,
                    }));
            // Confirmation failures are raised here, and there is no return value to check
            // instead.
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Sends a request asynchronously to confirm an access request.
        /// </summary>
        /// <param name="linkedItemId">int that represents the LinkedItemId.</param>
        /// <param name="requestAccessUserId">int that represents the RequestAccessUserId.</param>
        /// <param name="confirmAccessRequestItem">ConfirmAccessRequestItem that represents the ConfirmAccessRequestItem.</param>
        /// <param name="linkedItemType">LinkedItemType that represents the LinkedItemType.</param>
        /// <param name="comment">string that represents the Comment.</param>
        /// <param name="viewItemUrl">string that represents the ViewItemUrl.</param>
        /// <param name="updatedDate">System.DateTime that represents the UpdatedDate.</param>
        /// <param name="setAccessAvailable">Nullable System.DateTime that represents the SetAccessAvailable.</param>
        /// <param name="viewAvailableHours">Nullable int that represents the ViewAvailableHours.</param>
        /// <param name="addToLog">bool that represents the AddToLog.</param>
        /// <returns>Task that represents the asynchronous ConfirmRequest operation.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public async System.Threading.Tasks.Task ConfirmRequestAsync(int linkedItemId, int requestAccessUserId, ConfirmAccessRequestItem confirmAccessRequestItem, LinkedItemType linkedItemType, string comment, string viewItemUrl, System.DateTime updatedDate, System.Nullable<System.DateTime> setAccessAvailable, System.Nullable<int> viewAvailableHours, bool addToLog = true)
        {
            // The default for addToLog and the field names must stay the same as in the sync
            // overload.
            ApiResponse response = await this.SendPostRequestAsync(EnviromentHelper.GetUri("esAccessItems/ConfirmRequest"), new
                    {
                        LinkedItemId = linkedItemId,
                        RequestAccessUserId = requestAccessUserId,
                        ConfirmAccessRequestItem = confirmAccessRequestItem,
                        LinkedItemType = linkedItemType,
                        Comment = comment,
                        ViewItemUrl = viewItemUrl,
                        UpdatedDate = updatedDate,
                        SetAccessAvailable = setAccessAvailable,
                        ViewAvailableHours = viewAvailableHours,
                        AddToLog = addToLog,
                    });
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Sends a request to get the PendingAccessRequestsCount.
        /// </summary>
        /// <returns>An int.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public int GetPendingAccessRequestsCount()
        {
            // An empty anonymous object is sent as the body rather than nothing, so the POST still
            // carries an object payload. Removing it would change the body the endpoint receives.
            ApiResponse<int> response = AsyncHelpers.RunSync<ApiResponse<int>>(() => this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esAccessItems/GetPendingAccessRequestsCount"), new { }));
            // This throws before Data is read, so a zero count always comes from the server and
            // never from a failure.
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// Sends a request asynchronously to get the PendingAccessRequestsCount.
        /// </summary>
        /// <returns>Task containing an int.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public async System.Threading.Tasks.Task<int> GetPendingAccessRequestsCountAsync()
        {
            // This keeps the same empty body as the sync overload.
            ApiResponse<int> response = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esAccessItems/GetPendingAccessRequestsCount"), new { });
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// Sends a request to check whether an item can be viewed.
        /// </summary>
        /// <param name="tagType">TagType that represents the TagType.</param>
        /// <param name="tagTypeId">int that represents the TagTypeId.</param>
        /// <param name="linkedItemId">int that represents the LinkedItemId.</param>
        /// <param name="viewAvailableHours">int that represents the ViewAvailableHours.</param>
        /// <param name="linkedItemType">LinkedItemType that represents the LinkedItemType.</param>
        /// <param name="addToLog">bool that represents the AddToLog.</param>
        /// <returns>A bool.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public bool CanViewItem(TagType tagType, int tagTypeId, int linkedItemId, int viewAvailableHours, LinkedItemType linkedItemType, bool addToLog)
        {
            // ViewAvailableHours is a non-nullable int here, unlike the nullable value on the add
            // and confirm calls, so a value is always sent.
            ApiResponse<bool> response = AsyncHelpers.RunSync<ApiResponse<bool>>(() => this.SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esAccessItems/CanViewItem"), new
                    {
                        TagType = tagType,
                        TagTypeId = tagTypeId,
                        LinkedItemId = linkedItemId,
                        ViewAvailableHours = viewAvailableHours,
                        LinkedItemType = linkedItemType,
                        AddToLog = addToLog,
                    }));
            // A failed check throws. It does not return false, so callers cannot mistake an error
            // for "cannot view".
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
            // The bool is returned exactly as the server decided it.
            return response.Data;
        }
        
        /// <summary>
        /// Sends a request asynchronously to check whether an item can be viewed.
        /// </summary>
        /// <param name="tagType">TagType that represents the TagType.</param>
        /// <param name="tagTypeId">int that represents the TagTypeId.</param>
        /// <param name="linkedItemId">int that represents the LinkedItemId.</param>
        /// <param name="viewAvailableHours">int that represents the ViewAvailableHours.</param>
        /// <param name="linkedItemType">LinkedItemType that represents the LinkedItemType.</param>
        /// <param name="addToLog">bool that represents the AddToLog.</param>
        /// <returns>Task containing a bool.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public async System.Threading.Tasks.Task<bool> CanViewItemAsync(TagType tagType, int tagTypeId, int linkedItemId, int viewAvailableHours, LinkedItemType linkedItemType, bool addToLog)
        {
            // The route and fields mirror the sync overload.
            ApiResponse<bool> response = await this.SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esAccessItems/CanViewItem"), new
                    {
                        TagType = tagType,
                        TagTypeId = tagTypeId,
                        LinkedItemId = linkedItemId,
                        ViewAvailableHours = viewAvailableHours,
                        LinkedItemType = linkedItemType,
                        AddToLog = addToLog,
                    });
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// Sends a request to check whether there is documentation access.
        /// </summary>
        /// <param name="linkedItemType">LinkedItemType that represents the LinkedItemType.</param>
        /// <param name="linkedItemId">int that represents the LinkedItemId.</param>
        /// <returns>A bool.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public bool HasDocumentationAccess(LinkedItemType linkedItemType, int linkedItemId)
        {
            // The payload names the enum field LinkedItemType, as the delete and update calls do.
            ApiResponse<bool> response = AsyncHelpers.RunSync<ApiResponse<bool>>(() => this.SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esAccessItems/HasDocumentationAccess"), new
                    {
                        LinkedItemType = linkedItemType,
                        LinkedItemId = linkedItemId,
                    }));
            // This throws on failure, so false is only ever a real answer from the server.
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// Sends a request asynchronously to check whether there is documentation access.
        /// </summary>
        /// <param name="linkedItemType">LinkedItemType that represents the LinkedItemType.</param>
        /// <param name="linkedItemId">int that represents the LinkedItemId.</param>
        /// <returns>Task containing a bool.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public async System.Threading.Tasks.Task<bool> HasDocumentationAccessAsync(LinkedItemType linkedItemType, int linkedItemId)
        {
            // This mirrors the sync overload.
            ApiResponse<bool> response = await this.SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esAccessItems/HasDocumentationAccess"), new
                    {
                        LinkedItemType = linkedItemType,
                        LinkedItemId = linkedItemId,
                    });
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// Sends a request to get the Authorizers.
        /// </summary>
        /// <param name="itemUserId">int that represents the ItemUserId.</param>
        /// <returns>An int[].</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public int[] GetAuthorizers(int itemUserId)
        {
            // itemUserId is posted as a bare int body, like the id in DeleteAccessItem.
            ApiResponse<int[]> response = AsyncHelpers.RunSync<ApiResponse<int[]>>(() => this.SendPostRequestAsync<int[], object>(EnviromentHelper.GetUri("esAccessItems/GetAuthorizers"), itemUserId));
            // Failure throws, so a returned array always comes from a successful call. Whether it
            // can be null or empty is up to the server.
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// Sends a request asynchronously to get the Authorizers.
        /// </summary>
        /// <param name="itemUserId">int that represents the ItemUserId.</param>
        /// <returns>Task containing an int[].</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public async System.Threading.Tasks.Task<int[]> GetAuthorizersAsync(int itemUserId)
        {
            // Keep the bare int body in step with the sync overload.
            ApiResponse<int[]> response = await this.SendPostRequestAsync<int[], object>(EnviromentHelper.GetUri("esAccessItems/GetAuthorizers"), itemUserId);
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// Sends a request to send the item access creation confirmation e-mail.
        /// </summary>
        /// <param name="accessTokenGuid">Guid that represents the AccessTokenGuid.</param>
        /// <returns>An int.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public int SendRequestItemAccessCreationConfirmEmail(System.Guid accessTokenGuid)
        {
            // The Guid is posted as a bare value body. The SMS variant below uses the same shape
            // against its own route.
            ApiResponse<int> response = AsyncHelpers.RunSync<ApiResponse<int>>(() => this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esAccessItems/SendRequestItemAccessCreationConfirmEmail"), accessTokenGuid));
            // When sending fails, the error is raised here before any int is returned.
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// Sends a request asynchronously to send the item access creation confirmation e-mail.
        /// </summary>
        /// <param name="accessTokenGuid">Guid that represents the AccessTokenGuid.</param>
        /// <returns>Task containing an int.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public async System.Threading.Tasks.Task<int> SendRequestItemAccessCreationConfirmEmailAsync(System.Guid accessTokenGuid)
        {
            // This mirrors the sync overload.
            ApiResponse<int> response = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esAccessItems/SendRequestItemAccessCreationConfirmEmail"), accessTokenGuid);
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// Sends a request to send the item access creation confirmation SMS.
        /// </summary>
        /// <param name="accessTokenGuid">Guid that represents the AccessTokenGuid.</param>
        /// <returns>An int.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public int SendRequestItemAccessCreationConfirmSms(System.Guid accessTokenGuid)
        {
            // This differs from the e-mail method only by its route, and the body is the same bare
            // Guid.
            ApiResponse<int> response = AsyncHelpers.RunSync<ApiResponse<int>>(() => this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esAccessItems/SendRequestItemAccessCreationConfirmSms"), accessTokenGuid));
            // When sending fails, the error is raised here.
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// Sends a request asynchronously to send the item access creation confirmation SMS.
        /// </summary>
        /// <param name="accessTokenGuid">Guid that represents the AccessTokenGuid.</param>
        /// <returns>Task containing an int.</returns>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException'>The exception that is thrown when the Service returns an Exception</exception>
        /// <exception cref='System.Net.Http.HttpRequestException'>The exception thrown when the Server returns a HTTPStatusCode different than 200 and 204.</exception>
        /// <exception cref='TalleRex.Base.BaseProxy.Exceptions.ProtocolException'>The exception thrown when the Server returns a not handled HTTPStatusCode.</exception>
        public async System.Threading.Tasks.Task<int> SendRequestItemAccessCreationConfirmSmsAsync(System.Guid accessTokenGuid)
        {
            // This mirrors the sync overload.
            ApiResponse<int> response = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esAccessItems/SendRequestItemAccessCreationConfirmSms"), accessTokenGuid);
            if ((response.IsSuccess == false))
            {
                throw response.GetException();
            }
            return response.Data;
        }
    }
}
