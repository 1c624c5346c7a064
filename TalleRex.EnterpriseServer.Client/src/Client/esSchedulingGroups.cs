/*
 * Wraps the esSchedulingGroups endpoints of the enterprise server as typed client calls. Each
 * operation comes as a blocking method and an async method that post to the same relative URI
 * built by EnviromentHelper.GetUri. Each call goes through the inherited SendPostRequestAsync and
 * checks IsSuccess. On failure it throws the exception from GetException. On success it returns
 * Data, or nothing for delete and update. The sync variants run the same async request through
 * AsyncHelpers.RunSync and block the calling thread until it completes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.SchedulingGroups;

namespace TalleRex.EnterpriseServer.Client;
/// <summary>
/// SendPostRequestAsync comes from the ServiceProxy base class, so the transport, serialization and
/// result wrapping all live there.
/// </summary>
public class esSchedulingGroups : TalleRex.Base.BaseProxy.Base.ServiceProxy
{
	public SchedulingGroupLite AddSchedulingGroup(int userId, SchedulingGroupExt schedulingGroup)
	{
		// The anonymous object takes its member names from the parameter names, so renaming userId
		// or schedulingGroup changes the names sent in the request body.
		var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<SchedulingGroupLite, object>(EnviromentHelper.GetUri("esSchedulingGroups/AddSchedulingGroup"), new { userId, schedulingGroup }));

		// A failed call never returns a partial result; the caller gets the exception built from
		// the response instead.
		if (!result.IsSuccess) throw result.GetException();
		
		return result.Data;
	}

	public async Task<SchedulingGroupLite> AddSchedulingGroupAsync(int userId, SchedulingGroupExt schedulingGroup)
	{
		// The async variant posts to the same endpoint string as the sync one, so a route change
		// has to be made in both places.
		var result = await SendPostRequestAsync<SchedulingGroupLite, object>(EnviromentHelper.GetUri("esSchedulingGroups/AddSchedulingGroup"), new { userId, schedulingGroup });

		if (!result.IsSuccess) throw result.GetException();
		
		return result.Data;
	}


	public void DeleteSchedulingGroup(int userId, int schedulingGroupId)
	{
		// The non-generic overload is used because the delete endpoint's response carries no data
		// to read; only the success flag is checked.
		var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esSchedulingGroups/DeleteSchedulingGroup"), new { userId, schedulingGroupId }));

		if (!result.IsSuccess) throw result.GetException();
	}

	public async Task DeleteSchedulingGroupAsync(int userId, int schedulingGroupId)
	{
		var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esSchedulingGroups/DeleteSchedulingGroup"), new { userId, schedulingGroupId });

		if (!result.IsSuccess) throw result.GetException();
	}


	public SchedulingGroupExt GetSchedulingGroup(int userId, int schedulingGroupId)
	{
		var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<SchedulingGroupExt, object>(EnviromentHelper.GetUri("esSchedulingGroups/GetSchedulingGroup"), new { userId, schedulingGroupId }));

		if (!result.IsSuccess) throw result.GetException();
		
		return result.Data;
	}

	public async Task<SchedulingGroupExt> GetSchedulingGroupAsync(int userId, int schedulingGroupId)
	{
		var result = await SendPostRequestAsync<SchedulingGroupExt, object>(EnviromentHelper.GetUri("esSchedulingGroups/GetSchedulingGroup"), new { userId, schedulingGroupId });

		if (!result.IsSuccess) throw result.GetException();
		
		return result.Data;
	}


	public SchedulingGroupLite[] GetSchedulingGroups(int userId)
	{
		// Here the body is the integer userId itself rather than an object with a userId member,
		// unlike the calls that send several values.
		var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<SchedulingGroupLite[], object>(EnviromentHelper.GetUri("esSchedulingGroups/GetSchedulingGroups"), userId));

		if (!result.IsSuccess) throw result.GetException();
		
		return result.Data;
	}

	public async Task<SchedulingGroupLite[]> GetSchedulingGroupsAsync(int userId)
	{
		var result = await SendPostRequestAsync<SchedulingGroupLite[], object>(EnviromentHelper.GetUri("esSchedulingGroups/GetSchedulingGroups"), userId);

		if (!result.IsSuccess) throw result.GetException();
		
		return result.Data;
	}


	public SchedulingGroupLite[] GetSubgroups(int userId)
	{
		// Like GetSchedulingGroups, this call posts the bare userId as the body, so the two async
		// and sync pairs differ only in endpoint.
		var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<SchedulingGroupLite[], object>(EnviromentHelper.GetUri("esSchedulingGroups/GetSubgroups"), userId));

		if (!result.IsSuccess) throw result.GetException();
		
		return result.Data;
	}

	public async Task<SchedulingGroupLite[]> GetSubgroupsAsync(int userId)
	{
		var result = await SendPostRequestAsync<SchedulingGroupLite[], object>(EnviromentHelper.GetUri("esSchedulingGroups/GetSubgroups"), userId);

		if (!result.IsSuccess) throw result.GetException();

		return result.Data;
	}
	/// <summary>
	/// The nullable schedulingGroupSettingsType goes into the payload exactly as passed, so null is
	/// forwarded rather than replaced by a default.
	/// </summary>
	public SchedulingGroupExt[] GetSchedulingGroupsExt(int userId, int boardId, SchedulingGroupSettingsType? schedulingGroupSettingsType)
	{
		var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<SchedulingGroupExt[], object>(EnviromentHelper.GetUri("esSchedulingGroups/GetSchedulingGroupsExt"), new { userId, boardId, schedulingGroupSettingsType }));

		if (!result.IsSuccess) throw result.GetException();

		return result.Data;
	}

	public async Task<SchedulingGroupExt[]> GetSchedulingGroupsExtAsync(int userId, int boardId, SchedulingGroupSettingsType? schedulingGroupSettingsType)
	{
		var result = await SendPostRequestAsync<SchedulingGroupExt[], object>(EnviromentHelper.GetUri("esSchedulingGroups/GetSchedulingGroupsExt"), new { userId, boardId, schedulingGroupSettingsType });

		if (!result.IsSuccess) throw result.GetException();

		return result.Data;
	}


	/// <summary>
	/// The whole SchedulingGroupExt is posted, and nothing comes back, so callers that need the
	/// stored state must fetch it again with GetSchedulingGroup.
	/// </summary>
	public void UpdateSchedulingGroup(int userId, SchedulingGroupExt schedulingGroup)
	{
		var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esSchedulingGroups/UpdateSchedulingGroup"), new { userId, schedulingGroup }));

		if (!result.IsSuccess) throw result.GetException();
	}

	public async Task UpdateSchedulingGroupAsync(int userId, SchedulingGroupExt schedulingGroup)
	{
		var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esSchedulingGroups/UpdateSchedulingGroup"), new { userId, schedulingGroup });

		if (!result.IsSuccess) throw result.GetException();
	}


	/// <summary>
	/// When days is omitted it is 30, so GetAverageSkillScores(ids) sends memberIdentifiers = ids
	/// with days = 30.
	/// </summary>
	public Dictionary<string, double> GetAverageSkillScores(string[] memberIdentifiers, int days = 30)
	{
		var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<Dictionary<string, double>, object>(EnviromentHelper.GetUri("esSchedulingGroups/GetAverageSkillScores"), new { memberIdentifiers, days }));

		if (!result.IsSuccess) throw result.GetException();

		return result.Data;
	}

	/// <summary>
	/// This default is separate from the sync one, so both must be changed together to keep the two
	/// variants sending the same period.
	/// </summary>
	public async Task<Dictionary<string, double>> GetAverageSkillScoresAsync(string[] memberIdentifiers, int days = 30)
	{
		var result = await SendPostRequestAsync<Dictionary<string, double>, object>(EnviromentHelper.GetUri("esSchedulingGroups/GetAverageSkillScores"), new { memberIdentifiers, days });

		if (!result.IsSuccess) throw result.GetException();

		return result.Data;
	}

}
