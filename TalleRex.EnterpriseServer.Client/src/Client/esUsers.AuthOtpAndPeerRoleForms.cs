using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;

namespace TalleRex.EnterpriseServer.Client;

public partial class esUsers : ServiceProxy
{
	/// <summary>
	/// Every operation comes as a blocking method and an async twin that post to the same route
	/// with the same body, so a change to one must be made to the other or the two will drift
	/// apart.
	/// </summary>
	public int UpdateUserSettingsIPRestrictions(int userId, UserSettings settings)
	{
		// The blocking form runs the async request through AsyncHelpers.RunSync and holds the
		// calling thread until the reply arrives; callers already on an async path should use the
		// Async method.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/UpdateUserSettingsIPRestrictions"), new
		{
			userId = userId,
			settings = settings
		}));
		// A failed reply is never returned as a value: the exception built from the response is
		// thrown, so callers get Data only on success.
		if (!response.IsSuccess)
		{
			// Every method here raises failures this way, through the response's own exception
			// rather than a new one.
			throw response.GetException();
		}
		return response.Data;
	}

	public async Task<int> UpdateUserSettingsIPRestrictionsAsync(int userId, UserSettings settings)
	{
		var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/UpdateUserSettingsIPRestrictions"), new
		{
			userId = userId,
			settings = settings
		});
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	/// <summary>
	/// The body pairs the code with the caller's IP address, and the server's answer comes back
	/// unchanged as the result.
	/// </summary>
	public bool ConfirmAuthOtp(string code, string ipAddress)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esUsers/ConfirmAuthOtp"), new
		{
			code = code,
			ipAddress = ipAddress
		}));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	public async Task<bool> ConfirmAuthOtpAsync(string code, string ipAddress)
	{
		var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esUsers/ConfirmAuthOtp"), new
		{
			code = code,
			ipAddress = ipAddress
		});
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	public AuthOtpSetup GetAuthOtpSetup(int userId)
	{
		// The bare user id is posted as the whole body, not wrapped in a named field as in the
		// multi-argument calls, so the server route must read a plain value; wrapping it would
		// change the wire shape.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AuthOtpSetup, object>(EnviromentHelper.GetUri("esUsers/GetAuthOtpSetup"), userId));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	public async Task<AuthOtpSetup> GetAuthOtpSetupAsync(int userId)
	{
		var response = await SendPostRequestAsync<AuthOtpSetup, object>(EnviromentHelper.GetUri("esUsers/GetAuthOtpSetup"), userId);
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	/// <summary>
	/// The secret and the code go together in one post, so the server gets both pieces it needs to
	/// set up the one-time password in a single call.
	/// </summary>
	public bool SetAuthOtpSetup(int userId, string secret, string code)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esUsers/SetAuthOtpSetup"), new
		{
			userId = userId,
			secret = secret,
			code = code
		}));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	public async Task<bool> SetAuthOtpSetupAsync(int userId, string secret, string code)
	{
		var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esUsers/SetAuthOtpSetup"), new
		{
			userId = userId,
			secret = secret,
			code = code
		});
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	public void ResetAuthOtpSetup(int userId)
	{
		// This overload has no result type, so only success or failure is read from the reply.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/ResetAuthOtpSetup"), userId));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	public async Task ResetAuthOtpSetupAsync(int userId)
	{
		var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/ResetAuthOtpSetup"), userId);
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	public PeerRoleViewTiny[] GetPeerRolesForViewList(int userId)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PeerRoleViewTiny[], object>(EnviromentHelper.GetUri("esUsers/GetPeerRolesForViewList"), userId));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	public async Task<PeerRoleViewTiny[]> GetPeerRolesForViewListAsync(int userId)
	{
		var response = await SendPostRequestAsync<PeerRoleViewTiny[], object>(EnviromentHelper.GetUri("esUsers/GetPeerRolesForViewList"), userId);
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	public PeerRole[] GetPeerRoles(int userId)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PeerRole[], object>(EnviromentHelper.GetUri("esUsers/GetPeerRoles"), userId));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	public async Task<PeerRole[]> GetPeerRolesAsync(int userId)
	{
		var response = await SendPostRequestAsync<PeerRole[], object>(EnviromentHelper.GetUri("esUsers/GetPeerRoles"), userId);
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	public PeerRoleTiny[] GetPeerRolesForPeerForm(int userId)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PeerRoleTiny[], object>(EnviromentHelper.GetUri("esUsers/GetPeerRolesForPeerForm"), userId));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	public async Task<PeerRoleTiny[]> GetPeerRolesForPeerFormAsync(int userId)
	{
		var response = await SendPostRequestAsync<PeerRoleTiny[], object>(EnviromentHelper.GetUri("esUsers/GetPeerRolesForPeerForm"), userId);
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	public PeerRoleTiny[] GetSystemPeerRoles()
	{
		// An empty object is still posted as the body even though this call takes no arguments.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PeerRoleTiny[], object>(EnviromentHelper.GetUri("esUsers/GetSystemPeerRoles"), new { }));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	public async Task<PeerRoleTiny[]> GetSystemPeerRolesAsync()
	{
		var response = await SendPostRequestAsync<PeerRoleTiny[], object>(EnviromentHelper.GetUri("esUsers/GetSystemPeerRoles"), new { });
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	/// <summary>
	/// An orgItemId of zero is the default and is sent as zero; the client does not treat it
	/// differently from any other value.
	/// </summary>
	public PeerRoleTiny[] GetPeerRolesForActiveUserPeerForm(int userId, int orgItemId = 0)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PeerRoleTiny[], object>(EnviromentHelper.GetUri("esUsers/GetPeerRolesForActiveUserPeerForm"), new
		{
			userId = userId,
			orgItemId = orgItemId
		}));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	public async Task<PeerRoleTiny[]> GetPeerRolesForActiveUserPeerFormAsync(int userId, int orgItemId = 0)
	{
		var response = await SendPostRequestAsync<PeerRoleTiny[], object>(EnviromentHelper.GetUri("esUsers/GetPeerRolesForActiveUserPeerForm"), new
		{
			userId = userId,
			orgItemId = orgItemId
		});
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	public PeerRoleModule[] GetPeerRoleModules(int peerRoleId)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PeerRoleModule[], object>(EnviromentHelper.GetUri("esUsers/GetPeerRoleModules"), peerRoleId));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	public async Task<PeerRoleModule[]> GetPeerRoleModulesAsync(int peerRoleId)
	{
		var response = await SendPostRequestAsync<PeerRoleModule[], object>(EnviromentHelper.GetUri("esUsers/GetPeerRoleModules"), peerRoleId);
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	/// <summary>
	/// The role id and the user id travel as named fields, so renaming a parameter here renames the
	/// field the server receives.
	/// </summary>
	public PeerRoleViewTiny GetPeerRole(int id, int userId)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PeerRoleViewTiny, object>(EnviromentHelper.GetUri("esUsers/GetPeerRole"), new
		{
			id = id,
			userId = userId
		}));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	public async Task<PeerRoleViewTiny> GetPeerRoleAsync(int id, int userId)
	{
		var response = await SendPostRequestAsync<PeerRoleViewTiny, object>(EnviromentHelper.GetUri("esUsers/GetPeerRole"), new
		{
			id = id,
			userId = userId
		});
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	/// <summary>
	/// Despite the name, the reply is read as a single integer, not a list.
	/// </summary>
	public int GetPeerRoleUsers(int id)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/GetPeerRoleUsers"), id));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	public async Task<int> GetPeerRoleUsersAsync(int id)
	{
		var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/GetPeerRoleUsers"), id);
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	public int AddPeerRole(PeerRole peerRole)
	{
		// The whole PeerRole object is posted as the body, and the integer the server returns is
		// passed back to the caller as it stands.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/AddPeerRole"), peerRole));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	public async Task<int> AddPeerRoleAsync(PeerRole peerRole)
	{
		var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/AddPeerRole"), peerRole);
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	public int UpdatePeerRole(PeerRole peerRole)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/UpdatePeerRole"), peerRole));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return 0; // TalleRex.EnterpriseServer answers nothing: a failure is thrown, so the portal's result code is 0
	}

	public async Task UpdatePeerRoleAsync(PeerRole peerRole)
	{
		var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/UpdatePeerRole"), peerRole);
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	public void SetPeerRoleInheritance(int peerRoleId, int userId, bool inheritable)
	{
		// The inheritable flag is sent as given, with nothing returned, so both setting and
		// clearing go through this one call.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/SetPeerRoleInheritance"), new
		{
			peerRoleId = peerRoleId,
			userId = userId,
			inheritable = inheritable
		}));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	public async Task SetPeerRoleInheritanceAsync(int peerRoleId, int userId, bool inheritable)
	{
		var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/SetPeerRoleInheritance"), new
		{
			peerRoleId = peerRoleId,
			userId = userId,
			inheritable = inheritable
		});
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	/// <summary>
	/// The integer in the reply is returned as it stands, and the client puts no meaning on its
	/// value.
	/// </summary>
	public int DeletePeerRole(int id)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/DeletePeerRole"), id));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	public async Task<int> DeletePeerRoleAsync(int id)
	{
		var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/DeletePeerRole"), id);
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	public int AddPeerInvitation(int userId, string inviteCode, DateTime createdCode, DateTime expiredCode)
	{
		// Both DateTime values are serialized exactly as passed, with no conversion of time zone
		// or kind here, and this client does not check that expiredCode comes after createdCode.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/AddPeerInvitation"), new
		{
			userId = userId,
			inviteCode = inviteCode,
			createdCode = createdCode,
			expiredCode = expiredCode
		}));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}

	public async Task<int> AddPeerInvitationAsync(int userId, string inviteCode, DateTime createdCode, DateTime expiredCode)
	{
		var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/AddPeerInvitation"), new
		{
			userId = userId,
			inviteCode = inviteCode,
			createdCode = createdCode,
			expiredCode = expiredCode
		});
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
		return response.Data;
	}
}
