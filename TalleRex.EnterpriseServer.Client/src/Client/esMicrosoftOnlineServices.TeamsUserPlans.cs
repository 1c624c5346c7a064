/*
 * Wraps Teams user and Teams plan operations as HTTP POST calls to routes under
 * esMicrosoftOnlineServices, as part of the partial esMicrosoftOnlineServices proxy. Each
 * operation comes as a pair. The blocking method runs SendPostRequestAsync through
 * Helpers.AsyncHelpers.RunSync, and the awaitable Async method calls it directly with an extra
 * third argument of true. Both members of a pair post the same body to the same route, so a change
 * to a route string or body shape has to be made in both. No state is kept between calls: each
 * method checks IsSuccess, then either throws the exception the response supplies or returns its
 * Data unchanged.
 */
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Teams;
using TalleRex.Providers.Base.ResultObjects;
using Helpers = TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client;

public partial class esMicrosoftOnlineServices : ServiceProxy
{
    /// <summary>
    /// Blocking counterpart of GetTeamsUserGeneralSettingsAsync. It posts itemId and accountId and
    /// returns the TeamsUser held in the response's Data, or throws when the response reports
    /// failure.
    /// </summary>
    public TeamsUser GetTeamsUserGeneralSettings(int itemId, int accountId)
    {
        // RunSync blocks the calling thread until the post completes, so this member is for
        // callers that cannot await. The anonymous object takes its property names itemId and
        // accountId from the argument names, so renaming a parameter changes that property's name
        // in the body.
        var response = Helpers.AsyncHelpers.RunSync(
            () => SendPostRequestAsync<TeamsUser>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTeamsUserGeneralSettings"),
                new { itemId, accountId }));

        // IsSuccess is checked before Data is read, so a failed call never hands Data to the
        // caller. What gets thrown is whatever GetException builds from the response.
        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Retrieves Teams user general settings
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="accountId"></param>
    /// <returns>TeamsUser</returns>
    public async Task<TeamsUser> GetTeamsUserGeneralSettingsAsync(int itemId, int accountId)
    {
        // Unlike the blocking version, this passes true as the third argument to
        // SendPostRequestAsync. The route and body are otherwise identical.
        var response = await SendPostRequestAsync<TeamsUser>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTeamsUserGeneralSettings"), new { itemId, accountId }, true);

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// The whole TeamsUserPlan object is nested as one property next to itemId and accountId,
    /// rather than being the entire body.
    /// </summary>
    public BoolResult SetTeamsUserGeneralSettings(int itemId, int accountId, TeamsUserPlan plan)
    {
        var response = Helpers.AsyncHelpers.RunSync(
            () => SendPostRequestAsync<BoolResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetTeamsUserGeneralSettings"),
                new { itemId, accountId, plan }));

        // The transport-level check is the only one made. The BoolResult is returned as received,
        // and whatever it reports is left for the caller to inspect.
        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Applies Teams user general settings
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="accountId"></param>
    /// <param name="plan"></param>
    /// <returns>BoolResult</returns>
    public async Task<BoolResult> SetTeamsUserGeneralSettingsAsync(int itemId, int accountId, TeamsUserPlan plan)
    {
        // Keeps the same three-property body as the blocking version, adding only the true third
        // argument.
        var response = await SendPostRequestAsync<BoolResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetTeamsUserGeneralSettings"), new { itemId, accountId, plan }, true);

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// planId is posted as a bare value rather than inside an anonymous object, unlike the methods
    /// here that take two or more arguments.
    /// </summary>
    public TeamsUserPlan GetTeamsUserPlan(int planId)
    {
        var response = Helpers.AsyncHelpers.RunSync(
            () => SendPostRequestAsync<TeamsUserPlan>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTeamsUserPlan"),
                planId));

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Retrieves plan for Teams user
    /// </summary>
    /// <param name="planId"></param>
    /// <returns>TeamsUserPlan</returns>
    public async Task<TeamsUserPlan> GetTeamsUserPlanAsync(int planId)
    {
        // Keeps the bare-value body of the blocking version. Wrapping planId in an object here
        // alone would make the two versions send different bodies to one route.
        var response = await SendPostRequestAsync<TeamsUserPlan>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTeamsUserPlan"), planId, true);

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Takes itemId, not a plan id, and, like GetTeamsUserPlan, posts it as a bare int. On the
    /// wire, only the route name tells the two calls apart.
    /// </summary>
    public TeamsUserPlan GetTeamsUserPlanWithGlobalSettings(int itemId)
    {
        var response = Helpers.AsyncHelpers.RunSync(
            () => SendPostRequestAsync<TeamsUserPlan>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTeamsUserPlanWithGlobalSettings"),
                itemId));

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Retrieves organization Teams user plan with global settings
    /// </summary>
    /// <param name="itemId"></param>
    /// <returns>TeamsUserPlan</returns>
    public async Task<TeamsUserPlan> GetTeamsUserPlanWithGlobalSettingsAsync(int itemId)
    {
        // Same bare itemId body as the blocking version, so both reach the route with an identical
        // payload.
        var response = await SendPostRequestAsync<TeamsUserPlan>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTeamsUserPlanWithGlobalSettings"), itemId, true);

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// No null or empty check is made on Data, so for an item with no plans the caller gets exactly
    /// what the service put in the response.
    /// </summary>
    public TeamsUserPlan[] GetTeamsUserPlans(int itemId, int customerId)
    {
        var response = Helpers.AsyncHelpers.RunSync(
            () => SendPostRequestAsync<TeamsUserPlan[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTeamsUserPlans"),
                new { itemId, customerId }));

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Retrieves plans for Teams user
    /// </summary>
    ///<param name="itemId"></param>
    ///<param name="customerId"></param>
    /// <returns>TeamsUserPlan[]</returns>
    public async Task<TeamsUserPlan[]> GetTeamsUserPlansAsync(int itemId, int customerId)
    {
        // Posts itemId and customerId together in one object, matching the blocking version field
        // for field.
        var response = await SendPostRequestAsync<TeamsUserPlan[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTeamsUserPlans"), new { itemId, customerId }, true);

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// The plan object itself is the whole body, with no wrapper. The int the service sends back is
    /// returned without interpretation.
    /// </summary>
    public int AddTeamsUserPlan(TeamsUserPlan plan)
    {
        var response = Helpers.AsyncHelpers.RunSync(
            () => SendPostRequestAsync<int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/AddTeamsUserPlan"), plan));

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Adds Teams user plan
    /// </summary>
    /// <param name="plan"></param>
    /// <returns>int</returns>
    public async Task<int> AddTeamsUserPlanAsync(TeamsUserPlan plan)
    {
        // Same unwrapped plan body as the blocking AddTeamsUserPlan.
        var response = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/AddTeamsUserPlan"), plan, true);

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Same body shape as AddTeamsUserPlan, the bare plan object, with only the route differing.
    /// Passing the wrong route here would still compile and send a well-formed request.
    /// </summary>
    public int UpdateTeamsUserPlan(TeamsUserPlan plan)
    {
        var response = Helpers.AsyncHelpers.RunSync(
            () => SendPostRequestAsync<int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateTeamsUserPlan"), plan));

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Updates Teams user plan
    /// </summary>
    /// <param name="plan"></param>
    /// <returns>int</returns>
    public async Task<int> UpdateTeamsUserPlanAsync(TeamsUserPlan plan)
    {
        // Identical body to the blocking UpdateTeamsUserPlan; only the third argument differs.
        var response = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateTeamsUserPlan"), plan, true);

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Deletion goes by id alone, sent as a bare value, and the returned int is passed back as is.
    /// </summary>
    public int DeleteTeamsUserPlan(int planId)
    {
        var response = Helpers.AsyncHelpers.RunSync(
            () => SendPostRequestAsync<int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteTeamsUserPlan"),
                planId));

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Deletes Teams user plan
    /// </summary>
    /// <param name="planId"></param>
    /// <returns>int</returns>
    public async Task<int> DeleteTeamsUserPlanAsync(int planId)
    {
        // The id stays a bare value here as well, matching the blocking delete.
        var response = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteTeamsUserPlan"),
            planId, true);

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Here planId travels inside an object with itemId, whereas DeleteTeamsUserPlan and
    /// GetTeamsUserPlan send it as the entire body.
    /// </summary>
    public int SetOrganizationDefaultTeamsUserPlan(int itemId, int planId)
    {
        var response = Helpers.AsyncHelpers.RunSync(
            () => SendPostRequestAsync<int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetOrganizationDefaultTeamsUserPlan"),
                new { itemId, planId }));

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Sets organization default Teams user plan
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="planId"></param>
    /// <returns>int</returns>
    public async Task<int> SetOrganizationDefaultTeamsUserPlanAsync(int itemId, int planId)
    {
        // Same two-property body as the blocking version. Swapping the order of itemId and planId
        // in the call would not be caught, since both are int.
        var response = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetOrganizationDefaultTeamsUserPlan"),
            new { itemId, planId }, true);

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Returns TeamsUser objects rather than plans, posting itemId and planId together and handing
    /// back the array from Data.
    /// </summary>
    public TeamsUser[] GetTeamsUsersByPlanId(int itemId, int planId)
    {
        var response = Helpers.AsyncHelpers.RunSync(
            () => SendPostRequestAsync<TeamsUser[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTeamsUsersByPlanId"),
                new { itemId, planId }));

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Retrieves Teams users by plan id
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="planId"></param>
    /// <returns>TeamsUser[]</returns>
    public async Task<TeamsUser[]> GetTeamsUsersByPlanIdAsync(int itemId, int planId)
    {
        // Same itemId and planId object as the blocking version, plus the true third argument.
        var response = await SendPostRequestAsync<TeamsUser[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTeamsUsersByPlanId"),
            new { itemId, planId }, true);

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// The only operation here with a string parameter. offerId is not checked before it goes into
    /// the anonymous body, so a null or empty value is left for the service to deal with.
    /// </summary>
    public bool AssignTeamsUserPlanIfNeed(string offerId, int itemId, int accountId)
    {
        var response = Helpers.AsyncHelpers.RunSync(
            () => SendPostRequestAsync<bool>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/AssignTeamsUserPlanIfNeed"),
                new { offerId, itemId, accountId }));

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Assign Teams user plan if needed
    /// </summary>
    /// <param name="offerId"></param>
    /// <param name="itemId"></param>
    /// <param name="accountId"></param>
    /// <returns>bool</returns>
    public async Task<bool> AssignTeamsUserPlanIfNeedAsync(string offerId, int itemId, int accountId)
    {
        // Sends offerId, itemId and accountId in the same object as the blocking version. The bool
        // in Data is returned only after IsSuccess passes.
        var response = await SendPostRequestAsync<bool>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/AssignTeamsUserPlanIfNeed"),
            new { offerId, itemId, accountId }, true);

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Assigns by planId, whereas SetTeamsUserGeneralSettings sends a full TeamsUserPlan object for
    /// the same itemId and accountId pair.
    /// </summary>
    public BoolResult SetTeamsUserPlan(int itemId, int accountId, int planId)
    {
        var response = Helpers.AsyncHelpers.RunSync(
            () => SendPostRequestAsync<BoolResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetTeamsUserPlan"),
                new { itemId, accountId, planId }));

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Applies Teams user plan
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="accountId"></param>
    /// <param name="planId"></param>
    /// <returns>BoolResult</returns>
    public async Task<BoolResult> SetTeamsUserPlanAsync(int itemId, int accountId, int planId)
    {
        // Same three int properties as the blocking SetTeamsUserPlan.
        var response = await SendPostRequestAsync<BoolResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetTeamsUserPlan"), new { itemId, accountId, planId }, true);

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Posts the whole accountIds array in one request rather than one call per account, so a
    /// single BoolResult covers all of them. The array is not checked for null, empty or duplicate
    /// entries before sending.
    /// </summary>
    public BoolResult SetTeamsUserPlanMultiply(int itemId, int[] accountIds, int planId)
    {
        var response = Helpers.AsyncHelpers.RunSync(
            () => SendPostRequestAsync<BoolResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetTeamsUserPlanMultiply"),
                new { itemId, accountIds, planId }));

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Applies Teams user plan to multiple users
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="accountIds"></param>
    /// <param name="planId"></param>
    /// <returns>BoolResult</returns>
    public async Task<BoolResult> SetTeamsUserPlanMultiplyAsync(int itemId, int[] accountIds, int planId)
    {
        // The array goes out as-is in one object, exactly as in the blocking version.
        var response = await SendPostRequestAsync<BoolResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetTeamsUserPlanMultiply"),
            new { itemId, accountIds, planId }, true);

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Takes no arguments, yet still posts an empty anonymous object as the body rather than
    /// sending nothing.
    /// </summary>
    public string[] GetTeamsPstnUsagesAll()
    {
        var response = Helpers.AsyncHelpers.RunSync(
            () => SendPostRequestAsync<string[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTeamsPstnUsagesAll"), new { }));

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Retrieves all Teams PSTN usages
    /// </summary>
    /// <returns>string[]</returns>
    public async Task<string[]> GetTeamsPstnUsagesAllAsync()
    {
        // Same empty-object body as the blocking version. The string array in Data is returned
        // without a null check.
        var response = await SendPostRequestAsync<string[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTeamsPstnUsagesAll"), new { }, true);

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// The body pairs itemId with the full plan: the same shape as SetTeamsUserGeneralSettings
    /// without accountId.
    /// </summary>
    public BoolResult CreateOrUpdateTeamsPolicies(int itemId, TeamsUserPlan plan)
    {
        var response = Helpers.AsyncHelpers.RunSync(
            () => SendPostRequestAsync<BoolResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateOrUpdateTeamsPolicies"),
                new { itemId, plan }));

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Create or update Teams Policies
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="plan"></param>
    /// <returns>BoolResult</returns>
    public async Task<BoolResult> CreateOrUpdateTeamsPoliciesAsync(int itemId, TeamsUserPlan plan)
    {
        // Identical itemId and plan object to the blocking version.
        var response = await SendPostRequestAsync<BoolResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateOrUpdateTeamsPolicies"),
            new { itemId, plan }, true);

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Six values go into one object, and each property name, including notChangeOrgWidePolicies,
    /// comes from its parameter name, so renaming a parameter changes the body. Both plan ids are
    /// plain ints, so passing sourcePlanId and destinationPlanId in swapped order compiles without
    /// complaint. The int from Data is returned as received.
    /// </summary>
    public int RunAssignTeamsUserPlanTask(int userId, int itemId, int accountId, int sourcePlanId, int destinationPlanId, bool notChangeOrgWidePolicies)
    {
        var response = Helpers.AsyncHelpers.RunSync(
            () => SendPostRequestAsync<int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RunAssignTeamsUserPlanTask"),
                new { userId, itemId, accountId, sourcePlanId, destinationPlanId, notChangeOrgWidePolicies }));

        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }

    /// <summary>
    /// Run user plan assign task
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="itemId"></param>
    /// <param name="accountId"></param>
    /// <param name="sourcePlanId"></param>
    /// <param name="destinationPlanId"></param>
    /// <param name="notChangeOrgWidePolicies"></param>
    /// <returns>int</returns>
    public async Task<int> RunAssignTeamsUserPlanTaskAsync(int userId, int itemId, int accountId, int sourcePlanId, int destinationPlanId, bool notChangeOrgWidePolicies)
    {
        // Sends the same six-property body as the blocking version, plus the true third argument.
        var response = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RunAssignTeamsUserPlanTask"),
            new { userId, itemId, accountId, sourcePlanId, destinationPlanId, notChangeOrgWidePolicies }, true);

        // As in every method here, a failed response throws before Data is read, so the int below
        // is only ever returned from a successful call.
        if (!response.IsSuccess)
            throw response.GetException();

        return response.Data;
    }
}
