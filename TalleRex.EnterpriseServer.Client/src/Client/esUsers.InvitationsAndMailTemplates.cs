/*
 * Client-side wrappers for the server's "esUsers" endpoints that handle peer and user invitations,
 * approval lists and per-user mail templates. Every operation comes as a blocking method and an
 * Async twin, and both post the same payload to the same relative path through
 * SendPostRequestAsync, with EnviromentHelper.GetUri turning the path into a full address. A lone
 * id is posted as the bare value, while several arguments are wrapped in an anonymous object whose
 * property names make up the payload's shape. Every method checks IsSuccess and throws the
 * exception built by response.GetException, so callers never see an unsuccessful response object.
 */
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Exceptions;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using System;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.EnterpriseServer.Base.MailTemplate;

namespace TalleRex.EnterpriseServer.Client
{
	public partial class esUsers : ServiceProxy
	{
        /// <summary>
        /// Blocking wrapper whose int result is whatever the server puts in Data; this class does
        /// not read or check it.
        /// </summary>
        public int DeletePeerInvitation(int userId)
		{
            // AsyncHelpers.RunSync holds the calling thread until the posted request finishes,
            // which lets non-async callers use the same request code as DeletePeerInvitationAsync.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/DeletePeerInvitation"), userId));
            // An unsuccessful response is never returned, so a result read from Data always
            // belongs to a request the server reported as a success.
            if (!response.IsSuccess)
            {
                // The exception comes from the response itself, so its type and message depend on
                // what GetException builds from the failed call.
                throw response.GetException();
            }
            // Data is passed through as received, with no range or sign checks in this class.
            return response.Data;
		}
		
		/// <summary>
		/// Async twin of DeletePeerInvitation: it awaits the same post instead of blocking, and it
		/// raises the same exception on failure.
		/// </summary>
		public async System.Threading.Tasks.Task<int> DeletePeerInvitationAsync(int userId)
		{
			var response = await SendPostRequestAsync<int,object>(EnviromentHelper.GetUri("esUsers/DeletePeerInvitation"), userId);
			if (!response.IsSuccess)
            {
				throw response.GetException();
            }
			return response.Data;
		}
		
		/// <summary>
		/// Same pattern as DeletePeerInvitation, but it posts to a separate endpoint path, so the
		/// two cannot be swapped.
		/// </summary>
		public int DeleteUserInvitation(int userId)
		{
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/DeleteUserInvitation"), userId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}
		
		/// <summary>
		/// Awaiting counterpart of DeleteUserInvitation; any change to the path or payload has to
		/// be made in both methods.
		/// </summary>
		public async System.Threading.Tasks.Task<int> DeleteUserInvitationAsync(int userId)
		{
			var response = await SendPostRequestAsync<int,object>(EnviromentHelper.GetUri("esUsers/DeleteUserInvitation"), userId);
			if (!response.IsSuccess)
            {
				throw response.GetException();
            }
			return response.Data;
		}
		
		/// <summary>
		/// Paging and filter values go to the server unchanged; no startRow or maximumRows bounds
		/// are checked here, so zero, negative or null arguments reach the endpoint as given.
		/// </summary>
		public PeerInvitationsPaged GetPeersInvitationsPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
            // Each argument becomes a property of the same name in the anonymous object, so
            // renaming a property changes the payload the endpoint receives even when the method
            // signature stays the same.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PeerInvitationsPaged, object>(EnviromentHelper.GetUri("esUsers/GetPeersInvitationsPaged"), new
{
	userId = userId,
	filterColumn = filterColumn,
	filterValue = filterValue,
	sortColumn = sortColumn,
	startRow = startRow,
	maximumRows = maximumRows
}));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}
		
		/// <summary>
		/// Awaiting counterpart of GetPeersInvitationsPaged, sending the same six-property payload.
		/// </summary>
		public async System.Threading.Tasks.Task<PeerInvitationsPaged> GetPeersInvitationsPagedAsync(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			var response = await SendPostRequestAsync<PeerInvitationsPaged,object>(EnviromentHelper.GetUri("esUsers/GetPeersInvitationsPaged"), new
	{
		userId = userId,
		filterColumn = filterColumn,
		filterValue = filterValue,
		sortColumn = sortColumn,
		startRow = startRow,
		maximumRows = maximumRows
	});
			if (!response.IsSuccess)
            {
				throw response.GetException();
            }
			return response.Data;
		}
		
		/// <summary>
		/// Shares the six-argument paging shape of GetPeersInvitationsPaged but returns
		/// UserForApprovingPaged from its own endpoint.
		/// </summary>
		public UserForApprovingPaged GetUsersForApprovingPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserForApprovingPaged, object>(EnviromentHelper.GetUri("esUsers/GetUsersForApprovingPaged"), new
{
	userId = userId,
	filterColumn = filterColumn,
	filterValue = filterValue,
	sortColumn = sortColumn,
	startRow = startRow,
	maximumRows = maximumRows
}));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}
		
		/// <summary>
		/// Awaiting counterpart of GetUsersForApprovingPaged; the payload property names must stay
		/// identical to the blocking version.
		/// </summary>
		public async System.Threading.Tasks.Task<UserForApprovingPaged> GetUsersForApprovingPagedAsync(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			var response = await SendPostRequestAsync<UserForApprovingPaged,object>(EnviromentHelper.GetUri("esUsers/GetUsersForApprovingPaged"), new
	{
		userId = userId,
		filterColumn = filterColumn,
		filterValue = filterValue,
		sortColumn = sortColumn,
		startRow = startRow,
		maximumRows = maximumRows
	});
			if (!response.IsSuccess)
            {
				throw response.GetException();
            }
			return response.Data;
		}
		
		/// <summary>
		/// The non-generic SendPostRequestAsync overload is used because no result is read back, so
		/// success is shown only by the absence of an exception.
		/// </summary>
		public void UpdatePeerInvitationCreatedCode(int userId, string baseUrl)
		{
            // The baseUrl string is sent as given, with no trimming or null check in this method.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/UpdatePeerInvitationCreatedCode"), new
{
	userId = userId,
	baseUrl = baseUrl
}));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
		}
		
		/// <summary>
		/// Awaiting counterpart of UpdatePeerInvitationCreatedCode, returning a plain Task that
		/// faults when the response is unsuccessful.
		/// </summary>
		public async System.Threading.Tasks.Task UpdatePeerInvitationCreatedCodeAsync(int userId, string baseUrl)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/UpdatePeerInvitationCreatedCode"), new
	{
		userId = userId,
		baseUrl = baseUrl
	});
			if (!response.IsSuccess)
            {
				throw response.GetException();
            }
		}

		/// <summary>
		/// Posts the bare peerId and returns the server's bool; a failed request throws rather than
		/// being read as false.
		/// </summary>
		public bool CanReinvitePeer(int peerId)
		{
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esUsers/CanReinvitePeer"), peerId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}
		
		/// <summary>
		/// Awaiting counterpart of CanReinvitePeer.
		/// </summary>
		public async System.Threading.Tasks.Task<bool> CanReinvitePeerAsync(int peerId)
		{
			var response = await SendPostRequestAsync<bool,object>(EnviromentHelper.GetUri("esUsers/CanReinvitePeer"), peerId);
			if (!response.IsSuccess)
            {
				throw response.GetException();
            }
			return response.Data;
		}
		
		/// <summary>
		/// The body names its id property userId even though CanReinvitePeer names its argument
		/// peerId, so the property name here has to match what this endpoint reads.
		/// </summary>
		public void ReinvitePeer(int userId, string baseUrl)
		{
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/ReinvitePeer"), new
{
	userId = userId,
	baseUrl = baseUrl
}));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
		}
		
		/// <summary>
		/// Awaiting counterpart of ReinvitePeer, posting the same userId and baseUrl properties.
		/// </summary>
		public async System.Threading.Tasks.Task ReinvitePeerAsync(int userId, string baseUrl)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/ReinvitePeer"), new
	{
		userId = userId,
		baseUrl = baseUrl
	});
			if (!response.IsSuccess)
            {
				throw response.GetException();
            }
		}
		
		/// <summary>
		/// Adds a selfCreatedUser flag to the userId and baseUrl payload; the flag is forwarded
		/// unchanged and nothing in this class branches on it.
		/// </summary>
		public void ReInviteUser(int userId, string baseUrl, bool selfCreatedUser)
		{
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/ReInviteUser"), new
{
	userId = userId,
	baseUrl = baseUrl,
	selfCreatedUser = selfCreatedUser
}));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
		
		/// <summary>
		/// Awaiting counterpart of ReInviteUser, sending the same three properties.
		/// </summary>
		public async System.Threading.Tasks.Task ReInviteUserAsync(int userId, string baseUrl, bool selfCreatedUser)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/ReInviteUser"), new
	{
		userId = userId,
		baseUrl = baseUrl,
		selfCreatedUser = selfCreatedUser
	});
			if (!response.IsSuccess)
            {
				throw response.GetException();
            }
        }
		
		/// <summary>
		/// Sends reason as given, so a null or empty reason reaches the server unchanged, and
		/// nothing is returned.
		/// </summary>
		public void RejectUser(int userId, string reason)
		{
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/RejectUser"), new
{
	userId = userId,
	reason = reason
}));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
		
		/// <summary>
		/// Awaiting counterpart of RejectUser.
		/// </summary>
		public async System.Threading.Tasks.Task RejectUserAsync(int userId, string reason)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/RejectUser"), new
	{
		userId = userId,
		reason = reason
	});
			if (!response.IsSuccess)
            {
				throw response.GetException();
            }
        }

		/// <summary>
		/// Looks a template up by userId and name and returns the MailTemplateItem from Data, which
		/// may be null if the server sends none.
		/// </summary>
		public MailTemplateItem GetMailTemplate(int userId, string name)
		{
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<MailTemplateItem, object>(EnviromentHelper.GetUri("esUsers/GetMailTemplate"), new
{
	userId = userId,
	name = name
}));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}
		
		/// <summary>
		/// Awaiting counterpart of GetMailTemplate.
		/// </summary>
		public async System.Threading.Tasks.Task<MailTemplateItem> GetMailTemplateAsync(int userId, string name)
		{
			var response = await SendPostRequestAsync<MailTemplateItem,object>(EnviromentHelper.GetUri("esUsers/GetMailTemplate"), new
	{
		userId = userId,
		name = name
	});
			if (!response.IsSuccess)
            {
				throw response.GetException();
            }
			return response.Data;
		}
		
		/// <summary>
		/// Posts the same userId and name payload as GetMailTemplate, but to a separate path, so
		/// the two return whatever their own endpoints supply.
		/// </summary>
		public MailTemplateItem GetDefaultMailTemplate(int userId, string name)
		{
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<MailTemplateItem, object>(EnviromentHelper.GetUri("esUsers/GetDefaultMailTemplate"), new
{
	userId = userId,
	name = name
}));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}
		
		/// <summary>
		/// Awaiting counterpart of GetDefaultMailTemplate.
		/// </summary>
		public async System.Threading.Tasks.Task<MailTemplateItem> GetDefaultMailTemplateAsync(int userId, string name)
		{
			var response = await SendPostRequestAsync<MailTemplateItem,object>(EnviromentHelper.GetUri("esUsers/GetDefaultMailTemplate"), new
	{
		userId = userId,
		name = name
	});
			if (!response.IsSuccess)
            {
				throw response.GetException();
            }
			return response.Data;
		}
		
		/// <summary>
		/// Returns the string array from Data as received; this class neither checks it for null
		/// nor copies it.
		/// </summary>
		public string[] GetMailTemplateVariables(int userId, string name)
		{
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esUsers/GetMailTemplateVariables"), new
{
	userId = userId,
	name = name
}));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}
		
		/// <summary>
		/// Awaiting counterpart of GetMailTemplateVariables.
		/// </summary>
		public async System.Threading.Tasks.Task<string[]> GetMailTemplateVariablesAsync(int userId, string name)
		{
			var response = await SendPostRequestAsync<string[],object>(EnviromentHelper.GetUri("esUsers/GetMailTemplateVariables"), new
	{
		userId = userId,
		name = name
	});
			if (!response.IsSuccess)
            {
				throw response.GetException();
            }
			return response.Data;
		}
		
		/// <summary>
		/// The whole MailTemplateItem goes into the payload as the template property, so the fields
		/// the endpoint receives are whatever that object exposes when it is serialized.
		/// </summary>
		public int SetMailTemplate(int userId, MailTemplateItem template)
		{
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/SetMailTemplate"), new
{
	userId = userId,
	template = template
}));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}
		
		/// <summary>
		/// Awaiting counterpart of SetMailTemplate, sending the same userId and template
		/// properties.
		/// </summary>
		public async System.Threading.Tasks.Task<int> SetMailTemplateAsync(int userId, MailTemplateItem template)
		{
			var response = await SendPostRequestAsync<int,object>(EnviromentHelper.GetUri("esUsers/SetMailTemplate"), new
	{
		userId = userId,
		template = template
	});
			if (!response.IsSuccess)
            {
				throw response.GetException();
            }
			return response.Data;
		}
		
		/// <summary>
		/// Named reset for one template, sending userId and name the same way as GetMailTemplate
		/// and returning the server's int.
		/// </summary>
		public int ResetMailTemplate(int userId, string name)
		{
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/ResetMailTemplate"), new
{
	userId = userId,
	name = name
}));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}
		
		/// <summary>
		/// Awaiting counterpart of ResetMailTemplate.
		/// </summary>
		public async System.Threading.Tasks.Task<int> ResetMailTemplateAsync(int userId, string name)
		{
			var response = await SendPostRequestAsync<int,object>(EnviromentHelper.GetUri("esUsers/ResetMailTemplate"), new
	{
		userId = userId,
		name = name
	});
			if (!response.IsSuccess)
            {
				throw response.GetException();
            }
			return response.Data;
		}
		
		/// <summary>
		/// Unlike ResetMailTemplate, this posts the bare userId with no name, so the server gets a
		/// single value rather than an object.
		/// </summary>
		public int ResetAllMailTemplates(int userId)
		{
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/ResetAllMailTemplates"), userId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}
		
		/// <summary>
		/// Awaiting counterpart of ResetAllMailTemplates, also posting the bare id.
		/// </summary>
		public async System.Threading.Tasks.Task<int> ResetAllMailTemplatesAsync(int userId)
		{
			var response = await SendPostRequestAsync<int,object>(EnviromentHelper.GetUri("esUsers/ResetAllMailTemplates"), userId);
			if (!response.IsSuccess)
            {
				throw response.GetException();
            }
			return response.Data;
		}
		
		/// <summary>
		/// Returns one status array for the user, taken straight from Data.
		/// </summary>
		public MailTemplateCustomisationStatus[] GetMailTemplatesCustomisationStatus(int userId)
		{
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<MailTemplateCustomisationStatus[], object>(EnviromentHelper.GetUri("esUsers/GetMailTemplatesCustomisationStatus"), userId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}
		
		/// <summary>
		/// Awaiting counterpart of GetMailTemplatesCustomisationStatus.
		/// </summary>
		public async System.Threading.Tasks.Task<MailTemplateCustomisationStatus[]> GetMailTemplatesCustomisationStatusAsync(int userId)
		{
			var response = await SendPostRequestAsync<MailTemplateCustomisationStatus[],object>(EnviromentHelper.GetUri("esUsers/GetMailTemplatesCustomisationStatus"), userId);
			if (!response.IsSuccess)
            {
				throw response.GetException();
            }
			return response.Data;
		}
		
		/// <summary>
		/// Sends the names array in the payload and returns the server's string array; an empty or
		/// null names argument is forwarded as is.
		/// </summary>
		public string[] GetProtectedMailTemplates(int userId, string[] names)
		{
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esUsers/GetProtectedMailTemplates"), new
{
	userId = userId,
	names = names
}));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}
		
		/// <summary>
		/// Awaiting counterpart of GetProtectedMailTemplates.
		/// </summary>
		public async System.Threading.Tasks.Task<string[]> GetProtectedMailTemplatesAsync(int userId, string[] names)
		{
			var response = await SendPostRequestAsync<string[],object>(EnviromentHelper.GetUri("esUsers/GetProtectedMailTemplates"), new
	{
		userId = userId,
		names = names
	});
			if (!response.IsSuccess)
            {
				throw response.GetException();
            }
			return response.Data;
		}
		
		/// <summary>
		/// The result type is nullable, so a successful call can still return null when the server
		/// sends no date; callers must handle that case apart from a thrown failure.
		/// </summary>
		public DateTime? GetPeerExpirationPasswordDate(int peerId)
		{
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DateTime?, object>(EnviromentHelper.GetUri("esUsers/GetPeerExpirationPasswordDate"), peerId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}
		
		/// <summary>
		/// Awaiting counterpart of GetPeerExpirationPasswordDate, with the same nullable result.
		/// </summary>
		public async System.Threading.Tasks.Task<DateTime?> GetPeerExpirationPasswordDateAsync(int peerId)
		{
			var response = await SendPostRequestAsync<DateTime?,object>(EnviromentHelper.GetUri("esUsers/GetPeerExpirationPasswordDate"), peerId);
			if (!response.IsSuccess)
            {
				throw response.GetException();
            }
			return response.Data;
		}
		
		/// <summary>
		/// Two kinds of failure can reach the caller: a failed transport response throws, while a
		/// successful response hands back the server's ResultObject unchanged, and that object can
		/// carry its own outcome that this method does not inspect.
		/// </summary>
		public ResultObject SendPeerResetNotification(int peerId, string reason, string contactTo, bool sendAsEmail, string baseUrl)
		{
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esUsers/SendPeerResetNotification"), new
{
	peerId = peerId,
	reason = reason,
	contactTo = contactTo,
	sendAsEmail = sendAsEmail,
	baseUrl = baseUrl
}));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
		}
		
		/// <summary>
		/// Awaiting counterpart of SendPeerResetNotification, posting the same five properties and
		/// returning the ResultObject unchanged.
		/// </summary>
		public async System.Threading.Tasks.Task<ResultObject> SendPeerResetNotificationAsync(int peerId, string reason, string contactTo, bool sendAsEmail, string baseUrl)
		{
			var response = await SendPostRequestAsync<ResultObject,object>(EnviromentHelper.GetUri("esUsers/SendPeerResetNotification"), new
	{
		peerId = peerId,
		reason = reason,
		contactTo = contactTo,
		sendAsEmail = sendAsEmail,
		baseUrl = baseUrl
	});
			if (!response.IsSuccess)
            {
				throw response.GetException();
            }
			return response.Data;
		} 

	}
}
