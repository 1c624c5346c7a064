/*
 * Exposes the enterprise server's backup-history, Microsoft 365 backup service app,
 * protected-items settings, Azure rate card, upgrade eligibility and burn-rate operations as
 * client methods on the esMicrosoftOnlineServices proxy. Each operation comes in a blocking form
 * and an awaitable Async form, and both forms post the same body to the same relative route
 * through SendPostRequestAsync. Every method checks the IsSuccess flag on the returned response.
 * When the flag is false, it throws the exception that the response supplies; otherwise it returns
 * the response's Data, or nothing for the void pairs. None of these methods reads or writes
 * fields, so they can be called in any order and none depends on an earlier call.
 */
using System;

using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;

using TalleRex.Providers.Base;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBilling;

using TalleRex.Base.BaseProxy.Base.Models;

namespace TalleRex.EnterpriseServer.Client
{	 	
	public partial class esMicrosoftOnlineServices: TalleRex.Base.BaseProxy.Base.ServiceProxy
	{

	
		#region Public Methods
		
		/// <summary>
		/// Fetches one history item for objectId on deviceId. The request goes to the
		/// esWindowsAgent route, not the esMicrosoftOnlineServices route that most methods in this
		/// class use, so any routing change must treat this pair and the Set pair separately.
		/// </summary>
		public BackupReportObjectHistoryItem GetLastBackupReportObjectHistoryItem(int deviceId, System.Guid objectId, System.Nullable<System.DateTime> date)
        {
            // RunSync takes the lambda's task and returns its ApiResponse, so the caller gets a
            // result without awaiting. The anonymous object's property names form the request
            // fields and must stay in line with what the endpoint reads. A null date is posted as
            // null; no default is substituted.
            ApiResponse<BackupReportObjectHistoryItem> _result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<BackupReportObjectHistoryItem, object>(EnviromentHelper.GetUri("esWindowsAgent/GetLastBackupReportObjectHistoryItem"), new
                {
                   deviceId = deviceId, 
                   objectId = objectId, 
                   date = date                    
                }, true)
            );

            // A failed response carries no usable Data, so this check must come before the return;
            // reordering would hand callers an empty or default value instead of an error.
            if (!_result_.IsSuccess)
            {
                // The thrown exception is built by the response itself, so callers receive the
                // error the response describes rather than a null result they must test for.
                throw _result_.GetException();
            }

            // Data is returned as the response holds it; there is no null check here, so a
            // successful response with no payload reaches the caller as null.
            return _result_.Data;
        }	
		
		#endregion
		
		#region Async Methods


        /// <summary>
        /// Awaitable twin of GetLastBackupReportObjectHistoryItem. It must keep the same route and
        /// the same three fields, or the two forms would silently call different endpoints or send
        /// different bodies.
        /// </summary>
        public async System.Threading.Tasks.Task<BackupReportObjectHistoryItem> GetLastBackupReportObjectHistoryItemAsync(int deviceId, System.Guid objectId, System.Nullable<System.DateTime> date)
        {
            // Awaiting the send directly means the calling thread is not held while the request
            // runs, unlike the RunSync wrapper in the blocking form.
            ApiResponse<BackupReportObjectHistoryItem> _result_ = await SendPostRequestAsync<BackupReportObjectHistoryItem, object>(EnviromentHelper.GetUri("esWindowsAgent/GetLastBackupReportObjectHistoryItem"), new
                {
                   deviceId = deviceId, 
                   objectId = objectId, 
                   date = date                    
                }, true);

            if (!_result_.IsSuccess)
            {
                // Throwing inside an async method faults the returned Task, so the exception
                // surfaces where the caller awaits it.
                throw _result_.GetException();
            }

            return _result_.Data;
        }		

		#endregion		
	 
	
		#region Public Methods
		
		/// <summary>
		/// Stores item as the latest history entry for objectId on deviceId, again through the
		/// esWindowsAgent route. Because the method returns void, success is signalled only by the
		/// absence of an exception.
		/// </summary>
		public void SetLastBackupReportObjectHistoryItem(int deviceId, System.Guid objectId, BackupReportObjectHistoryItem item)
        {
            // This uses the non-generic SendPostRequestAsync, so the response has no Data and only
            // its IsSuccess flag matters.
            ApiResponse _result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SetLastBackupReportObjectHistoryItem"), new
                {
                   deviceId = deviceId, 
                   objectId = objectId, 
                   item = item                    
                }, true)
            );

            if (!_result_.IsSuccess)
            {
                throw _result_.GetException();
            }
        }	
		
		#endregion
		
		#region Async Methods


        /// <summary>
        /// Awaitable form of SetLastBackupReportObjectHistoryItem. The returned Task completes
        /// normally on success and faults with the response's exception on failure.
        /// </summary>
        public async System.Threading.Tasks.Task SetLastBackupReportObjectHistoryItemAsync(int deviceId, System.Guid objectId, BackupReportObjectHistoryItem item)
        {
            ApiResponse _result_ = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SetLastBackupReportObjectHistoryItem"), new
                {
                   deviceId = deviceId, 
                   objectId = objectId, 
                   item = item                    
                }, true);

            if (!_result_.IsSuccess)
            {
                throw _result_.GetException();
            }
        }		

		#endregion		
	 
	
		#region Public Methods
		
		/// <summary>
		/// Reads the backup service app status for one item id; the same status type is returned by
		/// the register, cancel and remove calls below.
		/// </summary>
		public M365BackupServiceAppStatus GetM365BackupServiceAppStatus(int itemId)
        {
            // The bare itemId is the whole request body rather than a field of an anonymous
            // object, unlike the multi-argument methods, so the endpoint receives a single value
            // with no name.
            ApiResponse<M365BackupServiceAppStatus> _result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<M365BackupServiceAppStatus, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupServiceAppStatus"), itemId, true)
            );

            if (!_result_.IsSuccess)
            {
                throw _result_.GetException();
            }

            return _result_.Data;
        }	
		
		#endregion
		
		#region Async Methods


        /// <summary>
        /// Awaitable form; it posts the same bare itemId body to the same route.
        /// </summary>
        public async System.Threading.Tasks.Task<M365BackupServiceAppStatus> GetM365BackupServiceAppStatusAsync(int itemId)
        {
            ApiResponse<M365BackupServiceAppStatus> _result_ = await SendPostRequestAsync<M365BackupServiceAppStatus, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupServiceAppStatus"), itemId, true);

            if (!_result_.IsSuccess)
            {
                throw _result_.GetException();
            }

            return _result_.Data;
        }		

		#endregion		
	 
	
		#region Public Methods
		
		/// <summary>
		/// Registers and activates the backup service app for itemId from an authCode and
		/// redirectUri pair, then returns the resulting status. confirmTakeover is forwarded
		/// unchanged, and the client performs no checks of its own on any of the four arguments.
		/// </summary>
		public M365BackupServiceAppStatus RegisterAndActivateM365BackupServiceApp(int itemId, string authCode, string redirectUri, bool confirmTakeover)
        {
            // All four arguments travel together in one anonymous object; empty or null strings
            // are posted as they are.
            ApiResponse<M365BackupServiceAppStatus> _result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<M365BackupServiceAppStatus, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RegisterAndActivateM365BackupServiceApp"), new
                {
                   itemId = itemId, 
                   authCode = authCode, 
                   redirectUri = redirectUri, 
                   confirmTakeover = confirmTakeover                    
                }, true)
            );

            if (!_result_.IsSuccess)
            {
                throw _result_.GetException();
            }

            return _result_.Data;
        }	
		
		#endregion
		
		#region Async Methods


        /// <summary>
        /// Awaitable form of RegisterAndActivateM365BackupServiceApp; the route and all four fields
        /// must match the blocking version.
        /// </summary>
        public async System.Threading.Tasks.Task<M365BackupServiceAppStatus> RegisterAndActivateM365BackupServiceAppAsync(int itemId, string authCode, string redirectUri, bool confirmTakeover)
        {
            ApiResponse<M365BackupServiceAppStatus> _result_ = await SendPostRequestAsync<M365BackupServiceAppStatus, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RegisterAndActivateM365BackupServiceApp"), new
                {
                   itemId = itemId, 
                   authCode = authCode, 
                   redirectUri = redirectUri, 
                   confirmTakeover = confirmTakeover                    
                }, true);

            if (!_result_.IsSuccess)
            {
                throw _result_.GetException();
            }

            return _result_.Data;
        }		

		#endregion		
	 
	
		#region Public Methods
		
		/// <summary>
		/// Takes the same authCode and redirectUri as registration, plus the serviceAppId of the
		/// app concerned, and returns the status that the response reports after the cancel.
		/// </summary>
		public M365BackupServiceAppStatus CancelM365BackupServiceAppTakeover(int itemId, string authCode, string redirectUri, string serviceAppId)
        {
            // serviceAppId takes the place of confirmTakeover here; the other three field names
            // are shared with the register request.
            ApiResponse<M365BackupServiceAppStatus> _result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<M365BackupServiceAppStatus, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CancelM365BackupServiceAppTakeover"), new
                {
                   itemId = itemId, 
                   authCode = authCode, 
                   redirectUri = redirectUri, 
                   serviceAppId = serviceAppId                    
                }, true)
            );

            if (!_result_.IsSuccess)
            {
                throw _result_.GetException();
            }

            return _result_.Data;
        }	
		
		#endregion
		
		#region Async Methods


        /// <summary>
        /// Awaitable form of CancelM365BackupServiceAppTakeover, with an identical route and body.
        /// </summary>
        public async System.Threading.Tasks.Task<M365BackupServiceAppStatus> CancelM365BackupServiceAppTakeoverAsync(int itemId, string authCode, string redirectUri, string serviceAppId)
        {
            ApiResponse<M365BackupServiceAppStatus> _result_ = await SendPostRequestAsync<M365BackupServiceAppStatus, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CancelM365BackupServiceAppTakeover"), new
                {
                   itemId = itemId, 
                   authCode = authCode, 
                   redirectUri = redirectUri, 
                   serviceAppId = serviceAppId                    
                }, true);

            if (!_result_.IsSuccess)
            {
                throw _result_.GetException();
            }

            return _result_.Data;
        }		

		#endregion		
	 
	
		#region Public Methods
		
		/// <summary>
		/// Removes the service app identified by serviceAppId for itemId. confirmRemoval is passed
		/// through without being checked here, so whatever it controls happens beyond this method.
		/// </summary>
		public M365BackupServiceAppStatus RemoveM365BackupServiceApp(int itemId, string serviceAppId, bool confirmRemoval)
        {
            // Three fields are sent; unlike the register and cancel calls, no authCode or
            // redirectUri is included.
            ApiResponse<M365BackupServiceAppStatus> _result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<M365BackupServiceAppStatus, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RemoveM365BackupServiceApp"), new
                {
                   itemId = itemId, 
                   serviceAppId = serviceAppId, 
                   confirmRemoval = confirmRemoval                    
                }, true)
            );

            if (!_result_.IsSuccess)
            {
                throw _result_.GetException();
            }

            return _result_.Data;
        }	
		
		#endregion
		
		#region Async Methods


        /// <summary>
        /// Awaitable form of RemoveM365BackupServiceApp, with an identical route and body.
        /// </summary>
        public async System.Threading.Tasks.Task<M365BackupServiceAppStatus> RemoveM365BackupServiceAppAsync(int itemId, string serviceAppId, bool confirmRemoval)
        {
            ApiResponse<M365BackupServiceAppStatus> _result_ = await SendPostRequestAsync<M365BackupServiceAppStatus, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RemoveM365BackupServiceApp"), new
                {
                   itemId = itemId, 
                   serviceAppId = serviceAppId, 
                   confirmRemoval = confirmRemoval                    
                }, true);

            if (!_result_.IsSuccess)
            {
                throw _result_.GetException();
            }

            return _result_.Data;
        }		

		#endregion		
	 
	
		#region Public Methods
		
		/// <summary>
		/// Looks up protected-items settings by both the item id and the azureId string. The
		/// returned type is the one that UpdateBackupProtectedItemsSettings accepts, so a read,
		/// edit and write cycle can pass the object straight back.
		/// </summary>
		public AzureBackupsProtectedItemsSettings GetBackupProtectedItemsSettings(int itemId, string azureId)
        {
            // itemId and azureId are wrapped together; a null azureId is sent as null rather than
            // rejected.
            ApiResponse<AzureBackupsProtectedItemsSettings> _result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureBackupsProtectedItemsSettings, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetBackupProtectedItemsSettings"), new
                {
                   itemId = itemId, 
                   azureId = azureId                    
                }, true)
            );

            if (!_result_.IsSuccess)
            {
                throw _result_.GetException();
            }

            return _result_.Data;
        }	
		
		#endregion
		
		#region Async Methods


        /// <summary>
        /// Awaitable form of GetBackupProtectedItemsSettings, with an identical route and body.
        /// </summary>
        public async System.Threading.Tasks.Task<AzureBackupsProtectedItemsSettings> GetBackupProtectedItemsSettingsAsync(int itemId, string azureId)
        {
            ApiResponse<AzureBackupsProtectedItemsSettings> _result_ = await SendPostRequestAsync<AzureBackupsProtectedItemsSettings, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetBackupProtectedItemsSettings"), new
                {
                   itemId = itemId, 
                   azureId = azureId                    
                }, true);

            if (!_result_.IsSuccess)
            {
                throw _result_.GetException();
            }

            return _result_.Data;
        }		

		#endregion		
	 
	
		#region Public Methods
		
		/// <summary>
		/// The settings object itself is the request body, so every value the caller leaves in it
		/// goes to the endpoint; nothing is merged with stored values on the client side.
		/// </summary>
		public void UpdateBackupProtectedItemsSettings(AzureBackupsProtectedItemsSettings settings)
        {
            // This is a non-generic send with no Data to return, so the method only throws on
            // failure.
            ApiResponse _result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateBackupProtectedItemsSettings"), settings, true)
            );

            if (!_result_.IsSuccess)
            {
                throw _result_.GetException();
            }
        }	
		
		#endregion
		
		#region Async Methods


        /// <summary>
        /// Awaitable form of UpdateBackupProtectedItemsSettings; its Task faults with the
        /// response's exception on failure.
        /// </summary>
        public async System.Threading.Tasks.Task UpdateBackupProtectedItemsSettingsAsync(AzureBackupsProtectedItemsSettings settings)
        {
            ApiResponse _result_ = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateBackupProtectedItemsSettings"), settings, true);

            if (!_result_.IsSuccess)
            {
                throw _result_.GetException();
            }
        }		

		#endregion		
	 
	
		#region Public Methods
		
		/// <summary>
		/// Requests one page of rate card meters. The filter and sort strings are forwarded
		/// verbatim, and maximumRows and startRowIndex are not range-checked here, so zero or
		/// negative values reach the endpoint unchanged.
		/// </summary>
		public MetersPaged GetAzureRateCadrMetersPaged(string filterColumn, string filterValue, string filterAdditionalExpression, int maximumRows, int startRowIndex, string sortColumn)
        {
            // The route string matches the method name character for character; the route, not the
            // method name, decides which endpoint is reached, so a rename of the method must leave
            // it alone.
            ApiResponse<MetersPaged> _result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<MetersPaged, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureRateCadrMetersPaged"), new
                {
                   filterColumn = filterColumn, 
                   filterValue = filterValue, 
                   filterAdditionalExpression = filterAdditionalExpression, 
                   maximumRows = maximumRows, 
                   startRowIndex = startRowIndex, 
                   sortColumn = sortColumn                    
                }, true)
            );

            if (!_result_.IsSuccess)
            {
                throw _result_.GetException();
            }

            return _result_.Data;
        }	
		
		#endregion
		
		#region Async Methods


        /// <summary>
        /// Awaitable form of the paged meter query; all six fields must stay in step with the
        /// blocking version.
        /// </summary>
        public async System.Threading.Tasks.Task<MetersPaged> GetAzureRateCadrMetersPagedAsync(string filterColumn, string filterValue, string filterAdditionalExpression, int maximumRows, int startRowIndex, string sortColumn)
        {
            ApiResponse<MetersPaged> _result_ = await SendPostRequestAsync<MetersPaged, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureRateCadrMetersPaged"), new
                {
                   filterColumn = filterColumn, 
                   filterValue = filterValue, 
                   filterAdditionalExpression = filterAdditionalExpression, 
                   maximumRows = maximumRows, 
                   startRowIndex = startRowIndex, 
                   sortColumn = sortColumn                    
                }, true);

            if (!_result_.IsSuccess)
            {
                throw _result_.GetException();
            }

            return _result_.Data;
        }		

		#endregion		
	 
	
		#region Public Methods
		
		/// <summary>
		/// Gets the rates for one meter. meterId is a long, unlike the int item ids used elsewhere,
		/// and it is posted as the bare body.
		/// </summary>
		public Rate[] GetAzureRateCardMeteRates(long meterId)
        {
            // The result is an array, and no conversion of a null Data to an empty array happens
            // here.
            ApiResponse<Rate[]> _result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Rate[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureRateCardMeteRates"), meterId, true)
            );

            if (!_result_.IsSuccess)
            {
                throw _result_.GetException();
            }

            return _result_.Data;
        }	
		
		#endregion
		
		#region Async Methods


        /// <summary>
        /// Awaitable form of GetAzureRateCardMeteRates, with the same bare meterId body.
        /// </summary>
        public async System.Threading.Tasks.Task<Rate[]> GetAzureRateCardMeteRatesAsync(long meterId)
        {
            ApiResponse<Rate[]> _result_ = await SendPostRequestAsync<Rate[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureRateCardMeteRates"), meterId, true);

            if (!_result_.IsSuccess)
            {
                throw _result_.GetException();
            }

            return _result_.Data;
        }		

		#endregion		
	 
	
		#region Public Methods
		
		/// <summary>
		/// Takes no arguments, but an empty anonymous object is still posted as the body, because
		/// the generic SendPostRequestAsync always takes one.
		/// </summary>
		public RateCard[] GetAzureRateCards()
        {
            // The empty object keeps the request shape consistent with the other generic calls;
            // dropping it would need a different overload.
            ApiResponse<RateCard[]> _result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<RateCard[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureRateCards"), new { }, true)
            );

            if (!_result_.IsSuccess)
            {
                throw _result_.GetException();
            }

            return _result_.Data;
        }	
		
		#endregion
		
		#region Async Methods


        /// <summary>
        /// Awaitable form of GetAzureRateCards, posting the same empty body.
        /// </summary>
        public async System.Threading.Tasks.Task<RateCard[]> GetAzureRateCardsAsync()
        {
            ApiResponse<RateCard[]> _result_ = await SendPostRequestAsync<RateCard[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureRateCards"), new { }, true);

            if (!_result_.IsSuccess)
            {
                throw _result_.GetException();
            }

            return _result_.Data;
        }		

		#endregion		
	 
	
		#region Public Methods
		
		/// <summary>
		/// Checks upgrade eligibility for one item id, which is sent as the bare body like the
		/// status and rate lookups.
		/// </summary>
		public AzureProductUpgradesEligibility CheckAzureProductUpgradeEligibility(int itemId)
        {
            ApiResponse<AzureProductUpgradesEligibility> _result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureProductUpgradesEligibility, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckAzureProductUpgradeEligibility"), itemId, true)
            );

            if (!_result_.IsSuccess)
            {
                throw _result_.GetException();
            }

            return _result_.Data;
        }	
		
		#endregion
		
		#region Async Methods


        /// <summary>
        /// Awaitable form of CheckAzureProductUpgradeEligibility, with the same route and body.
        /// </summary>
        public async System.Threading.Tasks.Task<AzureProductUpgradesEligibility> CheckAzureProductUpgradeEligibilityAsync(int itemId)
        {
            ApiResponse<AzureProductUpgradesEligibility> _result_ = await SendPostRequestAsync<AzureProductUpgradesEligibility, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckAzureProductUpgradeEligibility"), itemId, true);

            if (!_result_.IsSuccess)
            {
                throw _result_.GetException();
            }

            return _result_.Data;
        }		

		#endregion		
	 
	
		#region Public Methods
		
		/// <summary>
		/// Fetches burn-rate data for one billing period. billingYear, billingMonth and currentDay
		/// are separate ints with no date validation here, so a pair such as month 13 or day 0 is
		/// posted as given. The resourceGroups and subscriptions arrays are forwarded as they are,
		/// null included.
		/// </summary>
		public BurnRateData GetAzureBurnRateData(int organizationItemId, int billingYear, int billingMonth, int currentDay, bool isSystemLevelMode, string[] resourceGroups, string[] subscriptions)
        {
            // Seven fields go in one object; isSystemLevelMode is sent alongside
            // organizationItemId, and the client does not reconcile the two.
            ApiResponse<BurnRateData> _result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<BurnRateData, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureBurnRateData"), new
                {
                   organizationItemId = organizationItemId, 
                   billingYear = billingYear, 
                   billingMonth = billingMonth, 
                   currentDay = currentDay, 
                   isSystemLevelMode = isSystemLevelMode, 
                   resourceGroups = resourceGroups, 
                   subscriptions = subscriptions                    
                }, true)
            );

            if (!_result_.IsSuccess)
            {
                throw _result_.GetException();
            }

            return _result_.Data;
        }	
		
		#endregion
		
		#region Async Methods


        /// <summary>
        /// Awaitable form of GetAzureBurnRateData. Its route and seven fields must match the
        /// blocking version exactly.
        /// </summary>
        public async System.Threading.Tasks.Task<BurnRateData> GetAzureBurnRateDataAsync(int organizationItemId, int billingYear, int billingMonth, int currentDay, bool isSystemLevelMode, string[] resourceGroups, string[] subscriptions)
        {
            ApiResponse<BurnRateData> _result_ = await SendPostRequestAsync<BurnRateData, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureBurnRateData"), new
                {
                   organizationItemId = organizationItemId, 
                   billingYear = billingYear, 
                   billingMonth = billingMonth, 
                   currentDay = currentDay, 
                   isSystemLevelMode = isSystemLevelMode, 
                   resourceGroups = resourceGroups, 
                   subscriptions = subscriptions                    
                }, true);

            if (!_result_.IsSuccess)
            {
                throw _result_.GetException();
            }

            return _result_.Data;
        }		

		#endregion		
	 	
	}

}
