/*
 * Gives the rest of the program a synchronous, typed client for a remote web-server agent. Each
 * public method picks a route from EnviromentHelper and sends one GET, POST, PATCH or DELETE
 * request through the send helpers inherited from ServiceProxy. It wraps that call in
 * AsyncHelpers.RunSync, so the method gets the response object back directly rather than a task.
 * Every method then checks IsSuccess and throws a plain Exception carrying response.Error when it
 * is false. On success a method returns nothing, returns response.Data unchanged, or converts
 * string data with ToBool or ToInt and casts the integer to an enum. The class declares no fields,
 * and no method here calls another.
 */
using TalleRex.Core.Common;
using TalleRex.Core.Common.Providers.Base;
using TalleRex.Core.Common.Providers.Base.OS;
using TalleRex.Providers.Web;
using TalleRex.Providers.ResultObjects;
using TalleRex.CoreBase;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using System.Collections.Generic;
using System;
using TalleRex.Core.Common.Extensions;
using TalleRex.Providers.WebAppGallery;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
	/// <summary>
	/// Every method in this class follows one pattern: send, check IsSuccess, then throw or return.
	/// A new endpoint should copy it so callers keep getting the same exception type on failure.
	/// All failures raise System.Exception rather than a derived type, so a caller can only tell
	/// them apart by the message text taken from response.Error.
	/// </summary>
	public class WebServer : ServiceProxy
	{
		/// <summary>
		/// Sends a GET to the echo route and returns nothing on success. It is the cheapest way to
		/// learn whether the remote side answers, because any failed response turns into an
		/// exception here.
		/// </summary>
		public void Echo()
		{
			// The non-generic SendGetRequestAsync overload is used because only IsSuccess and
			// Error are read from the response.
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.WebEcho));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// Posts the whole WebSite object and returns the string the server sends back. The generic
		/// arguments are the result type first and the body type second, here string and WebSite.
		/// </summary>
		public string CloneSite(WebSite site)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, WebSite>(EnviromentHelper.CloneSite, site));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// The two paths travel in the POST body rather than in the route. The anonymous object
		/// takes its property names from the parameters, so renaming source or dest renames those
		/// properties of the body.
		/// </summary>
		public void CopySiteDirectory(string source, string dest)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.CopySiteDirectory, new { source, dest }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// Returns nothing; success is signalled only by the absence of an exception.
		/// </summary>
		public void CreateSiteDirectories(WebSite site)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.CreateSiteDirectories, site));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// Uses PATCH, and siteId and state are passed both to the route builder and again in the
		/// body. A change to either part must keep the two in step.
		/// </summary>
		public void ChangeSiteState(string siteId, ServerState state)
		{
			var response = AsyncHelpers.RunSync(() => SendPatchRequestAsync(EnviromentHelper.WSChangeSiteState(siteId, state), new { siteId, state }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// The state comes back as a string. ToInt turns it into a number, which is then cast to
		/// ServerState. For example, a reply of "1" becomes the ServerState member whose value is
		/// 1. The cast does not check that the number matches a defined member.
		/// </summary>
		public ServerState GetSiteState(string siteId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.WSGetSiteState(siteId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return (ServerState)response.Data.ToInt();
		}

		/// <summary>
		/// Looks up an identifier by site name through a GET route built from siteName. It returns
		/// the string exactly as received, with no conversion.
		/// </summary>
		public string GetSiteId(string siteName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.WSGetSiteId(siteName)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// Sends the id array as the whole POST body, with no wrapping object, and returns the
		/// string array from the reply as is.
		/// </summary>
		public string[] GetSitesAccounts(string[] siteIds)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string[], string[]>(EnviromentHelper.GetSitesAccounts, siteIds));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// The existence flag arrives as a string and is turned into a bool by ToBool. This is the
		/// same conversion used by every other yes/no query in the class.
		/// </summary>
		public bool SiteExists(string siteId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.WSSiteExists(siteId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data.ToBool();
		}

		/// <summary>
		/// Returns the server's string array with no filtering or copying on this side.
		/// </summary>
		public string[] GetSites()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string[]>(EnviromentHelper.WSGetSites));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		public WebSite GetSite(string siteId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<WebSite>(EnviromentHelper.WSGetSite(siteId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// Returns the bindings array deserialized straight into ServerBinding[]; no string
		/// conversion is needed because the generic type is the array type itself.
		/// </summary>
		public ServerBinding[] GetSiteBindings(string siteId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<ServerBinding[]>(EnviromentHelper.GetSiteBindings(siteId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// Unlike UpdateSite just below, this call asks for a string result and returns
		/// response.Data. The other methods that take a WebSite body return nothing.
		/// </summary>
		public string CreateSite(WebSite site)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, WebSite>(EnviromentHelper.WSCreateSite, site));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		public void UpdateSite(WebSite site)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.WSUpdateSite, site));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// The emptyBindingsAllowed flag is forwarded to the server unchanged in the body next to
		/// siteId and bindings. This side does not check whether the array is empty.
		/// </summary>
		public void UpdateSiteBindings(string siteId, ServerBinding[] bindings, bool emptyBindingsAllowed)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateSiteBindings, new { siteId, bindings, emptyBindingsAllowed }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// One of the methods that use DELETE. The site is named only in the route, and no body is
		/// sent.
		/// </summary>
		public void DeleteSite(string siteId)
		{
			var response = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(EnviromentHelper.WSDeleteSite(siteId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// Mirrors ChangeSiteState for application pools. It uses a PATCH with siteId and state in
		/// both the route and the body.
		/// </summary>
		public void ChangeAppPoolState(string siteId, AppPoolState state)
		{
			var response = AsyncHelpers.RunSync(() => SendPatchRequestAsync(EnviromentHelper.ChangeAppPoolState(siteId, state), new { siteId, state }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// Converts the string reply with ToInt and casts it to AppPoolState. For example, a reply
		/// of "2" becomes the member whose value is 2.
		/// </summary>
		public AppPoolState GetAppPoolState(string siteId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.GetAppPoolState(siteId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return (AppPoolState)response.Data.ToInt();
		}

		/// <summary>
		/// Posts the whole WebSite object as the body. Whatever limit the server applies is taken
		/// from that object, since no separate value is passed.
		/// </summary>
		public void SetAppPoolCpuLimit(WebSite site)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetAppPoolCpuLimit, site));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// A query sent as POST. Both siteId and directory travel in the body, and the string reply
		/// is turned into a bool with ToBool.
		/// </summary>
		public bool VirtualDirectoryExists(string siteId, string directory)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.VirtualDirectoryExist, new { siteId, directory }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data.ToBool();
		}

		/// <summary>
		/// Returns the whole directory list for a site, deserialized directly into
		/// WebVirtualDirectory[].
		/// </summary>
		public WebVirtualDirectory[] GetVirtualDirectories(string siteId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<WebVirtualDirectory[]>(EnviromentHelper.GetVirtualDirectories(siteId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// Fetches one directory by POST with siteId and directory in the body.
		/// GetVirtualDirectories, by contrast, fetches the whole list by GET with siteId in the
		/// route.
		/// </summary>
		public WebVirtualDirectory GetVirtualDirectory(string siteId, string directory)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<WebVirtualDirectory, object>(EnviromentHelper.GetVirtualDirectory, new { siteId, directory }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// CreateVirtualDirectory, CreateEnterpriseStorageVirtualDirectory and
		/// UpdateVirtualDirectory all send the same body shape, siteId plus a WebVirtualDirectory
		/// object. They differ only in the route.
		/// </summary>
		public void CreateVirtualDirectory(string siteId, WebVirtualDirectory directory)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.CreateVirtualDirectory, new { siteId, directory }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		public void CreateEnterpriseStorageVirtualDirectory(string siteId, WebVirtualDirectory directory)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.CreateEnterpriseStorageVirtualDirectory, new { siteId, directory }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		public void UpdateVirtualDirectory(string siteId, WebVirtualDirectory directory)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateVirtualDirectory, new { siteId, directory }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// Deletion here is a POST to a delete route with siteId and directory in the body, not an
		/// HTTP DELETE. Site and user deletions, by contrast, use SendDeleteRequestAsync.
		/// </summary>
		public void DeleteVirtualDirectory(string siteId, string directory)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.DeleteVirtualDirectory, new { siteId, directory }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// A server-wide check with no parameters. The route is a property of EnviromentHelper
		/// rather than a method, and the string reply goes through ToBool.
		/// </summary>
		public bool IsFrontPageSystemInstalled()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.IsFrontPageSystemInstalled));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data.ToBool();
		}

		/// <summary>
		/// Same yes/no conversion as the server-wide check above, but for one site, with siteId
		/// placed in the route.
		/// </summary>
		public bool IsFrontPageInstalled(string siteId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.IsFrontPageInstalled(siteId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data.ToBool();
		}

		/// <summary>
		/// Sends siteId, username and password in a POST body and returns the server's answer
		/// converted by ToBool. A false return means the server replied successfully with a false
		/// value; a failed request throws instead.
		/// </summary>
		public bool InstallFrontPage(string siteId, string username, string password)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.InstallFrontPage, new { siteId, username, password }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data.ToBool();
		}

		/// <summary>
		/// Uninstalling uses a GET whose route carries siteId and username. No password is sent for
		/// this step.
		/// </summary>
		public void UninstallFrontPage(string siteId, string username)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.UninstallFrontPage(siteId, username)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// Sends only the username and the new password in the body; no site id is involved.
		/// </summary>
		public void ChangeFrontPagePassword(string username, string password)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.ChangeFrontPagePassword, new { username, password }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		public bool IsColdFusionSystemInstalled()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.IsColdFusionSystemInstalled));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data.ToBool();
		}

		/// <summary>
		/// The NTFS and Unix variants below post the same three values: path, siteId and
		/// permission. Only the permission type and the route differ, so callers must pick the one
		/// that matches the host.
		/// </summary>
		public void GrantWebSiteAccessNTFS(string path, string siteId, NTFSPermission permission)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GrantWebSiteAccessNTFS, new { path, siteId, permission }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		public void GrantWebSiteAccessUnix(string path, string siteId, UnixPermission permission)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GrantWebSiteAccessUnix, new { path, siteId, permission }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// Install and uninstall for secured folders are both GET requests with siteId in the
		/// route, and both return nothing on success.
		/// </summary>
		public void InstallSecuredFolders(string siteId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.InstallSecuredFolders(siteId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		public void UninstallSecuredFolders(string siteId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.UninstallSecuredFolders(siteId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// Returns every folder entry for a site as WebFolder[]. GetFolder below fetches a single
		/// entry by path in a POST body.
		/// </summary>
		public WebFolder[] GetFolders(string siteId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<WebFolder[]>(EnviromentHelper.GetFolders(siteId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		public WebFolder GetFolder(string siteId, string folderPath)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<WebFolder, object>(EnviromentHelper.GetFolder, new { siteId, folderPath }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// Sends siteId together with the complete WebFolder object in one body.
		/// </summary>
		public void UpdateFolder(string siteId, WebFolder folder)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateFolder, new { siteId, folder }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// Posts siteId and folderPath to a delete route; it is not an HTTP DELETE request.
		/// </summary>
		public void DeleteFolder(string siteId, string folderPath)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.WSDeleteFolder, new { siteId, folderPath }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// A GET with siteId in the route that returns the reply string unchanged. The meaning of
		/// that string is left to the caller.
		/// </summary>
		public string RestoreSiteContentFolder(string siteId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.RestoreSiteContentFolder(siteId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// The user and group methods that follow are split by verb. Lists and single items are
		/// read by GET, updates are POST with siteId plus the object in the body, and deletes are
		/// HTTP DELETE with the names in the route.
		/// </summary>
		public WebUser[] GetUsers(string siteId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<WebUser[]>(EnviromentHelper.WSGetUsers(siteId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		public WebUser GetUser(string siteId, string userName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<WebUser>(EnviromentHelper.WSGetUser(siteId, userName)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// The body holds siteId and the whole WebUser. Only the reply's IsSuccess and Error are
		/// read.
		/// </summary>
		public void UpdateUser(string siteId, WebUser user)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.WSUpdateUser, new { siteId, user }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		public void DeleteUser(string siteId, string userName)
		{
			var response = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(EnviromentHelper.WSDeleteUser(siteId, userName)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// Returns the site's groups deserialized directly into WebGroup[].
		/// </summary>
		public WebGroup[] GetGroups(string siteId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<WebGroup[]>(EnviromentHelper.WSGetGroups(siteId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		public WebGroup GetGroup(string siteId, string groupName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<WebGroup>(EnviromentHelper.GetGroup(siteId, groupName)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		public void UpdateGroup(string siteId, WebGroup group)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.WSUpdateGroup, new { siteId, group }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		public void DeleteGroup(string siteId, string groupName)
		{
			var response = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(EnviromentHelper.DeleteGroup(siteId, groupName)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// Returns the status object as deserialized; no enum cast is applied to it here.
		/// </summary>
		public HeliconApeStatus GetHeliconApeStatus(string siteId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<HeliconApeStatus>(EnviromentHelper.GetHeliconApeStatus(siteId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// The site or service identifier comes in the parameter named ServiceId and is passed
		/// straight to the route builder.
		/// </summary>
		public void InstallHeliconApe(string ServiceId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.InstallHeliconApe(ServiceId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// Enable and disable are both GET requests keyed by siteId in the route, and neither sends
		/// a body.
		/// </summary>
		public void EnableHeliconApe(string siteId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.EnableHeliconApe(siteId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		public void DisableHeliconApe(string siteId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.DisableHeliconApe(siteId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// Lists the htaccess-style folder entries of a site as HtaccessFolder[].
		/// </summary>
		public HtaccessFolder[] GetHeliconApeFolders(string siteId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<HtaccessFolder[]>(EnviromentHelper.GetHeliconApeFolders(siteId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// Takes no site id, so the route is a fixed property. UpdateHeliconApeHttpdFolder below
		/// likewise sends the folder object as the whole body with no siteId.
		/// </summary>
		public HtaccessFolder GetHeliconApeHttpdFolder()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<HtaccessFolder>(EnviromentHelper.GetHeliconApeHttpdFolder));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// Single-folder reads go by POST because the folder path travels in the body next to
		/// siteId, not in the route.
		/// </summary>
		public HtaccessFolder GetHeliconApeFolder(string siteId, string folderPath)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<HtaccessFolder, object>(EnviromentHelper.GetHeliconApeFolder, new { siteId, folderPath }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		public void UpdateHeliconApeFolder(string siteId, HtaccessFolder folder)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateHeliconApeFolder, new { siteId, folder }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		public void UpdateHeliconApeHttpdFolder(HtaccessFolder folder)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateHeliconApeHttpdFolder, folder));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// Posts siteId and folderPath to a delete route rather than issuing an HTTP DELETE.
		/// </summary>
		public void DeleteHeliconApeFolder(string siteId, string folderPath)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.DeleteHeliconApeFolder, new { siteId, folderPath }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// Returns the site's users for this feature as HtaccessUser[].
		/// </summary>
		public HtaccessUser[] GetHeliconApeUsers(string siteId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<HtaccessUser[]>(EnviromentHelper.GetHeliconApeUsers(siteId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		public HtaccessUser GetHeliconApeUser(string siteId, string userName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<HtaccessUser>(EnviromentHelper.GetHeliconApeUser(siteId, userName)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// Sends siteId and the complete HtaccessUser object in the body.
		/// </summary>
		public void UpdateHeliconApeUser(string siteId, HtaccessUser user)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateHeliconApeUser, new { siteId, user }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// An HTTP DELETE with siteId and userName in the route and no body.
		/// </summary>
		public void DeleteHeliconApeUser(string siteId, string userName)
		{
			var response = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(EnviromentHelper.DeleteHeliconApeUser(siteId, userName)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// The group calls for this feature reuse the WebGroup type used by GetGroups, but go
		/// through their own routes.
		/// </summary>
		public WebGroup[] GetHeliconApeGroups(string siteId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<WebGroup[]>(EnviromentHelper.GetHeliconApeGroups(siteId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		public WebGroup GetHeliconApeGroup(string siteId, string groupName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<WebGroup>(EnviromentHelper.GetHeliconApeGroup(siteId, groupName)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		public void UpdateHeliconApeGroup(string siteId, WebGroup group)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateHeliconApeGroup, new { siteId, group }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// Sends the account name and password in the POST body together with siteId.
		/// RevokeWebDeployPublishingAccess below needs only siteId and the account name, placed in
		/// a GET route.
		/// </summary>
		public void GrantWebDeployPublishingAccess(string siteId, string accountName, string accountPassword)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GrantWebDeployPublishingAccess, new { siteId, accountName, accountPassword }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		public void RevokeWebDeployPublishingAccess(string siteId, string accountName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.RevokeWebDeployPublishingAccess(siteId, accountName)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// An HTTP DELETE with siteId and groupName in the route. It sits apart from the other
		/// group calls but follows the same pattern.
		/// </summary>
		public void DeleteHeliconApeGroup(string siteId, string groupName)
		{
			var response = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(EnviromentHelper.DeleteHeliconApeGroup(siteId, groupName)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// Returns the applications for a site typed as WebVirtualDirectory[], the same type that
		/// the virtual-directory calls return.
		/// </summary>
		public WebVirtualDirectory[] GetZooApplications(string siteId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<WebVirtualDirectory[]>(EnviromentHelper.GetZooApplications(siteId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// Returns a StringResultObject rather than throwing for every outcome. Callers should
		/// inspect that object as well, because only transport-level failures reach the throw.
		/// </summary>
		public StringResultObject SetZooEnvironmentVariable(string siteId, string appName, string envName, string envValue)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<StringResultObject, object>(EnviromentHelper.SetZooEnvironmentVariable, new { siteId, appName, envName, envValue }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// The enable and disable calls are PATCH requests that pass siteId and appName to the
		/// route builder and repeat them in the body.
		/// </summary>
		public StringResultObject SetZooConsoleEnabled(string siteId, string appName)
		{
			var response = AsyncHelpers.RunSync(() => SendPatchRequestAsync<StringResultObject, object>(EnviromentHelper.SetZooConsoleEnabled(siteId, appName), new { siteId, appName }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		public StringResultObject SetZooConsoleDisabled(string siteId, string appName)
		{
			var response = AsyncHelpers.RunSync(() => SendPatchRequestAsync<StringResultObject, object>(EnviromentHelper.SetZooConsoleDisabled(siteId, appName), new { siteId, appName }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// A parameterless GET whose string reply is converted with ToBool.
		/// </summary>
		public Boolean CheckLoadUserProfile()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.CheckLoadUserProfile));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data.ToBool();
		}

		/// <summary>
		/// Also a GET, although it asks the server to change a setting; it sends no body.
		/// </summary>
		public void EnableLoadUserProfile()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.EnableLoadUserProfile));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// Sends UserId and the feed array in the POST body. The property name UserId is kept as
		/// the parameter is spelled, since the anonymous type takes its names from the parameters.
		/// </summary>
		public void InitFeeds(Int32 UserId, String[] feeds)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.InitFeeds, new { UserId, feeds }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// Sends UserId and resourceLanguage in the body and returns nothing.
		/// </summary>
		public void SetResourceLanguage(Int32 UserId, String resourceLanguage)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetResourceLanguage, new { UserId, resourceLanguage }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// Reads keyed only by UserId, which is placed in the GET route. The typed result object is
		/// returned as deserialized.
		/// </summary>
		public GalleryLanguagesResult GetGalleryLanguages(Int32 UserId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<GalleryLanguagesResult>(EnviromentHelper.GetGalleryLanguages(UserId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		public GalleryCategoriesResult GetGalleryCategories(Int32 UserId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<GalleryCategoriesResult>(EnviromentHelper.GetGalleryCategories(UserId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// Takes categoryId as a route argument. GetGalleryApplicationsFiltered below sends its
		/// pattern in a POST body instead.
		/// </summary>
		public GalleryApplicationsResult GetGalleryApplications(Int32 UserId, String categoryId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<GalleryApplicationsResult>(EnviromentHelper.GetGalleryApplications(UserId, categoryId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		public GalleryApplicationsResult GetGalleryApplicationsFiltered(Int32 UserId, String pattern)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<GalleryApplicationsResult, object>(EnviromentHelper.GetGalleryApplicationsFiltered, new { UserId, pattern }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// Parameterless yes/no check; the string reply goes through ToBool.
		/// </summary>
		public Boolean IsMsDeployInstalled()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.IsMsDeployInstalled));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data.ToBool();
		}

		public GalleryApplicationResult GetGalleryApplication(Int32 UserId, String id)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<GalleryApplicationResult>(EnviromentHelper.GetGalleryApplication(UserId, id)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// Converts the string reply with ToInt and casts it to GalleryWebAppStatus, the same way
		/// DownloadGalleryApplication does below. For example, a reply of "3" becomes the member
		/// whose value is 3.
		/// </summary>
		public GalleryWebAppStatus GetGalleryApplicationStatus(Int32 UserId, String id)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.GetGalleryApplicationStatus(UserId, id)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return (GalleryWebAppStatus)response.Data.ToInt();
		}

		/// <summary>
		/// Although this call asks for a download, it is sent as GET. It returns the resulting
		/// status through the same ToInt-then-cast path.
		/// </summary>
		public GalleryWebAppStatus DownloadGalleryApplication(Int32 UserId, String id)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.DownloadGalleryApplication(UserId, id)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return (GalleryWebAppStatus)response.Data.ToInt();
		}

		/// <summary>
		/// Returns the parameter set that a caller can edit and then pass back as updatedValues to
		/// InstallGalleryApplication.
		/// </summary>
		public DeploymentParametersResult GetGalleryApplicationParameters(Int32 UserId, String id)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<DeploymentParametersResult>(EnviromentHelper.GetGalleryApplicationParameters(UserId, id)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// Posts UserId, id, the edited parameter array and languageId together. The result is a
		/// StringResultObject that the caller must still inspect.
		/// </summary>
		public StringResultObject InstallGalleryApplication(Int32 UserId, String id, DeploymentParameter[] updatedValues, String languageId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<StringResultObject, object>(EnviromentHelper.InstallGalleryApplication, new { UserId, id, updatedValues, languageId }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// Places accountName in a GET route and turns the reply into a bool with ToBool.
		/// </summary>
		public Boolean CheckWebManagementAccountExists(String accountName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.CheckWebManagementAccountExists(accountName)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data.ToBool();
		}

		/// <summary>
		/// The password string itself is the whole POST body, not wrapped in an object. The
		/// returned ResultObject carries the server's verdict, while the exception covers only a
		/// failed request.
		/// </summary>
		public ResultObject CheckWebManagementPasswordComplexity(String accountPassword)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.CheckWebManagementPasswordComplexity, accountPassword));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// Grant sends siteId, accountName and accountPassword in a POST body. Revoke, below, puts
		/// siteId and accountName in a GET route.
		/// </summary>
		public void GrantWebManagementAccess(string siteId, string accountName, string accountPassword)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GrantWebManagementAccess, new { siteId, accountName, accountPassword }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		public void RevokeWebManagementAccess(string siteId, string accountName)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.RevokeWebManagementAccess(siteId, accountName)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// Sends the account name and new password in the body, with no site id.
		/// </summary>
		public void ChangeWebManagementAccessPassword(string accountName, string accountPassword)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.ChangeWebManagementAccessPassword, new { accountName, accountPassword }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// Both CSR calls send a certificate object as the body and return the certificate object
		/// from the reply. That returned object is separate from the one passed in.
		/// </summary>
		public SSLCertificate GenerateCSR(SSLCertificate certificate)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<SSLCertificate, SSLCertificate>(EnviromentHelper.GenerateCSR, certificate));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		public SSLCertificate GenerateRenewalCSR(SSLCertificate certificate)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<SSLCertificate, SSLCertificate>(EnviromentHelper.GenerateRenewalCSR, certificate));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// Looks up the certificate by posting the whole WebSite object rather than an id.
		/// </summary>
		public SSLCertificate GetCertificate(WebSite site)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<SSLCertificate, WebSite>(EnviromentHelper.GetCertificate, site));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// The body pairs the certificate with the target website under the property names
		/// certificate and website.
		/// </summary>
		public SSLCertificate InstallCertificate(SSLCertificate certificate, WebSite website)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<SSLCertificate, object>(EnviromentHelper.WSInstallCertificate, new { certificate, website }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// The PFX bytes, its password and the website are sent together in one body. How the byte
		/// array is encoded is left to the inherited send helper.
		/// </summary>
		public SSLCertificate InstallPFX(Byte[] certificate, String password, WebSite website)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<SSLCertificate, object>(EnviromentHelper.InstallPFX, new { certificate, password, website }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// Returns the exported certificate as a byte array taken from the reply unchanged.
		/// </summary>
		public Byte[] ExportCertificate(string serialNumber, string password)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Byte[], object>(EnviromentHelper.ExportCertificate, new { serialNumber, password }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// The only method here whose reply is deserialized into a List rather than an array.
		/// </summary>
		public List<SSLCertificate> GetServerCertificates()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<List<SSLCertificate>>(EnviromentHelper.GetServerCertificates));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// Returns a ResultObject, so a successful request can still carry a failure reported
		/// inside that object.
		/// </summary>
		public ResultObject DeleteCertificate(SSLCertificate certificate, WebSite website)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.DeleteCertificate, new { certificate, website }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		public SSLCertificate ImportCertificate(WebSite website)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<SSLCertificate, WebSite>(EnviromentHelper.ImportCertificate, website));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// Posts the WebSite object and converts the string reply with ToBool.
		/// </summary>
		public Boolean CheckCertificate(WebSite webSite)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, WebSite>(EnviromentHelper.CheckCertificate, webSite));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data.ToBool();
		}

		/// <summary>
		/// Sends the site, host name, SAN array, vault profile and email in one body. The property
		/// name SANs follows the parameter's spelling.
		/// </summary>
		public LetsEncryptResult InstallLetsEncryptCertificate(WebSite webSite, String hostName, String[] SANs, String vaultProfile, String email)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<LetsEncryptResult, object>(EnviromentHelper.InstallLetsEncryptCertificate, new { webSite, hostName, SANs, vaultProfile, email }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// Reads the flag by GET and converts the string reply with ToBool.
		/// </summary>
		public Boolean GetDirectoryBrowseEnabled(string siteId)
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.GetDirectoryBrowseEnabled(siteId)));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data.ToBool();
		}

		/// <summary>
		/// PATCH with siteId and enabled in both the route and the body, the same shape as
		/// ChangeSiteState.
		/// </summary>
		public void SetDirectoryBrowseEnabled(string siteId, Boolean enabled)
		{
			var response = AsyncHelpers.RunSync(() => SendPatchRequestAsync(EnviromentHelper.SetDirectoryBrowseEnabled(siteId, enabled), new { siteId, enabled }));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// The directory path string is the whole POST body. The reply goes through ToBool.
		/// </summary>
		public Boolean IsClamDirectoryExists(string dir)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.IsClamDirectoryExists, dir));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data.ToBool();
		}

		/// <summary>
		/// Returns the reply string unchanged.
		/// </summary>
		public string GetSignatureVer()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.GetSignatureVer));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// An empty anonymous object is sent as the PATCH body, because the PATCH helper is always
		/// given a body argument in this class.
		/// </summary>
		public void UpdateSignature()
		{
			var response = AsyncHelpers.RunSync(() => SendPatchRequestAsync(EnviromentHelper.UpdateSignature, new {}));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		public ClamAVSettings GetClamAVSettings()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<ClamAVSettings>(EnviromentHelper.GetClamAVSettings));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// Posts the whole ClamAVSettings object as the body. GetClamAVSettings above reads the
		/// same type back.
		/// </summary>
		public void SetClamAVSettings(ClamAVSettings settings)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetClamAVSettings, settings));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}
		}

		/// <summary>
		/// The site path string is the whole POST body, and the typed scan result is returned as
		/// deserialized.
		/// </summary>
		public ClamScanResult ScanSite(string sitePath)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ClamScanResult, object>(EnviromentHelper.ScanSite, sitePath));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}

		/// <summary>
		/// IsUnixHost and IsWindowsHost are two separate requests. Nothing here checks whether
		/// their answers agree.
		/// </summary>
		public Boolean IsUnixHost()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.IsUnixHost));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data.ToBool();
		}

		public Boolean IsWindowsHost()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.IsWindowsHost));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data.ToBool();
		}

		/// <summary>
		/// Converts the string reply with ToInt and casts it to Platforms. For example, a reply of
		/// "0" becomes the member whose value is 0.
		/// </summary>
		public Platforms HostPlatform()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.HostPlatform));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return (Platforms)response.Data.ToInt();
		}

		/// <summary>
		/// Converts the string reply the same way and casts it to HttpServers.
		/// </summary>
		public HttpServers HostServer()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.HostServer));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return (HttpServers)response.Data.ToInt();
		}

		/// <summary>
		/// Unlike the other host queries, the reply is deserialized straight into System.Version
		/// instead of being read as a string and converted.
		/// </summary>
		public Version HostVersion()
		{
			var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<Version>(EnviromentHelper.HostVersion));

			if (!response.IsSuccess)
			{
				throw new Exception(response.Error);
			}

			return response.Data;
		}
	}
}
