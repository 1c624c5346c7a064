/*
 * Forwards admin-relationship, access-assignment, policy-match and AIP credential operations to
 * the enterprise server as POST calls, one route per operation named after the method. Each
 * operation comes as a synchronous method and an awaitable twin that post the same payload to the
 * same route; the synchronous one wraps the identical call in RunSync. Several arguments travel
 * packed into one value tuple, and operations without arguments post an empty object. Every method
 * checks IsSuccess first and throws the response's exception on failure. The methods keep no state
 * of their own.
 */
using System;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base;
using static TalleRex.Base.BaseProxy.Helpers.AsyncHelpers;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap;
namespace TalleRex.EnterpriseServer.Client
{
    using System.Threading.Tasks;
	
    /// <summary>
    /// esMicrosoftOnlineServices
    /// </summary>
    public partial class esMicrosoftOnlineServices : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {


        /// <summary>
        /// Posts the relationship id string itself as the whole payload; nothing comes back, so
        /// success is signalled only by the absence of an exception.
        /// </summary>
        public void CreateAdminRelationshipApprovalRequest(string relationshipId)
        {
            // RunSync takes the awaitable POST and hands back its ApiResponse directly; the
            // single-type-argument overload yields a response with no Data to read, which is why
            // this method returns void.
            TalleRex.Base.BaseProxy.Base.Models.ApiResponse result = RunSync(() => SendPostRequestAsync<string>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateAdminRelationshipApprovalRequest"), relationshipId, true));
            // A failed response is turned into an exception rather than ignored, so a caller that
            // returns normally can rely on the server having reported success.
            if (!result.IsSuccess) throw result.GetException();
        }

        /// <summary>
        /// Awaitable twin of the method above; it must keep the same route text, or the two
        /// variants would reach different endpoints.
        /// </summary>
        public async Task CreateAdminRelationshipApprovalRequestAsync(string relationshipId)
        {
            TalleRex.Base.BaseProxy.Base.Models.ApiResponse result = await SendPostRequestAsync<string>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateAdminRelationshipApprovalRequest"), relationshipId, true);
            if (!result.IsSuccess) throw result.GetException();
        }

        /// <summary>
        /// The item id and the relationship object are bundled into one value tuple because the
        /// post helper takes a single payload.
        /// </summary>
        public void DeleteDelegatedAdminRelationship(int itemId, TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap.DelegatedAdminRelationship delegatedAdminRelationship)
        {
            // The tuple type argument fixes the payload shape as (int,
            // DelegatedAdminRelationship), with elements in parameter order and itemId first.
            TalleRex.Base.BaseProxy.Base.Models.ApiResponse result = RunSync(() => SendPostRequestAsync<(int, TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap.DelegatedAdminRelationship)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteDelegatedAdminRelationship"), (itemId, delegatedAdminRelationship), true));
            if (!result.IsSuccess) throw result.GetException();
        }

        public async Task DeleteDelegatedAdminRelationshipAsync(int itemId, TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap.DelegatedAdminRelationship delegatedAdminRelationship)
        {
            TalleRex.Base.BaseProxy.Base.Models.ApiResponse result = await SendPostRequestAsync<(int, TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap.DelegatedAdminRelationship)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteDelegatedAdminRelationship"), (itemId, delegatedAdminRelationship), true);
            if (!result.IsSuccess) throw result.GetException();
        }

        /// <summary>
        /// For example, DeleteAccessAssignments(7, "rel-1") posts the tuple (7, "rel-1"); the int
        /// and the string cannot be swapped by mistake because their types differ.
        /// </summary>
        public void DeleteAccessAssignments(int itemId, string adminRelationshipId)
        {
            TalleRex.Base.BaseProxy.Base.Models.ApiResponse result = RunSync(() => SendPostRequestAsync<(int, string)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteAccessAssignments"), (itemId, adminRelationshipId), true));
            if (!result.IsSuccess) throw result.GetException();
        }

        public async Task DeleteAccessAssignmentsAsync(int itemId, string adminRelationshipId)
        {
            TalleRex.Base.BaseProxy.Base.Models.ApiResponse result = await SendPostRequestAsync<(int, string)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteAccessAssignments"), (itemId, adminRelationshipId), true);
            if (!result.IsSuccess) throw result.GetException();
        }

        /// <summary>
        /// Takes no arguments but still posts a fresh empty object, since the helper is always
        /// given a body.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.DirectoryRole[] GetDirectoryRoles()
        {
            // The two-type-argument overload reads the response Data as DirectoryRole[]; the
            // declared payload type is object, so any value can be passed as the body.
            var result = RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.DirectoryRole[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetDirectoryRoles"), new object(), true));
            if (!result.IsSuccess) throw result.GetException();
            // Data is only reached after the success check, so a failed call never hands back its
            // Data.
            return result.Data;
        }

        /// <summary>
        /// Same route and empty-object body as the synchronous version, with the result delivered
        /// through a task.
        /// </summary>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.DirectoryRole[]> GetDirectoryRolesAsync()
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.DirectoryRole[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetDirectoryRoles"), new object(), true);
            if (!result.IsSuccess) throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Unlike the void methods that pack ids into tuples, this one posts the relationship id
        /// string alone, passed through the object-typed payload parameter.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap.AccessAssignment[] GetAccessAssignments(string adminRelationshipId)
        {
            var result = RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap.AccessAssignment[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAccessAssignments"), adminRelationshipId, true));
            if (!result.IsSuccess) throw result.GetException();
            return result.Data;
        }

        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap.AccessAssignment[]> GetAccessAssignmentsAsync(string adminRelationshipId)
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap.AccessAssignment[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAccessAssignments"), adminRelationshipId, true);
            if (!result.IsSuccess) throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Posts (itemId, adminRelationshipId) and returns nothing beyond success or the thrown
        /// exception.
        /// </summary>
        public void SendAdminRelationshipInvitation(int itemId, string adminRelationshipId)
        {
            TalleRex.Base.BaseProxy.Base.Models.ApiResponse result = RunSync(() => SendPostRequestAsync<(int, string)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SendAdminRelationshipInvitation"), (itemId, adminRelationshipId), true));
            if (!result.IsSuccess) throw result.GetException();
        }

        public async Task SendAdminRelationshipInvitationAsync(int itemId, string adminRelationshipId)
        {
            TalleRex.Base.BaseProxy.Base.Models.ApiResponse result = await SendPostRequestAsync<(int, string)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SendAdminRelationshipInvitation"), (itemId, adminRelationshipId), true);
            if (!result.IsSuccess) throw result.GetException();
        }

        /// <summary>
        /// Extends the invitation call with a portal base URI and a password id, all four values
        /// sent together in one tuple in parameter order.
        /// </summary>
        public void SendAdminRelationshipInvitationExtra(int itemId, string adminRelationshipId, System.Uri basePortalUrl, int passwordId)
        {
            // The tuple (int, string, Uri, int) is built by position, so passing passwordId and
            // itemId in each other's slots would still compile, because both are int.
            TalleRex.Base.BaseProxy.Base.Models.ApiResponse result = RunSync(() => SendPostRequestAsync<(int, string, System.Uri, int)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SendAdminRelationshipInvitationExtra"), (itemId, adminRelationshipId, basePortalUrl, passwordId), true));
            if (!result.IsSuccess) throw result.GetException();
        }

        public async Task SendAdminRelationshipInvitationExtraAsync(int itemId, string adminRelationshipId, System.Uri basePortalUrl, int passwordId)
        {
            TalleRex.Base.BaseProxy.Base.Models.ApiResponse result = await SendPostRequestAsync<(int, string, System.Uri, int)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SendAdminRelationshipInvitationExtra"), (itemId, adminRelationshipId, basePortalUrl, passwordId), true);
            if (!result.IsSuccess) throw result.GetException();
        }

        /// <summary>
        /// Posts the bare item id, boxed into the object payload, and returns the server's boolean
        /// answer.
        /// </summary>
        public bool PolicyMatchRelationshipExists(int itemId)
        {
            // A false result means the server answered false; a failed call throws instead of
            // producing false, so the two outcomes are never confused.
            var result = RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/PolicyMatchRelationshipExists"), itemId, true));
            if (!result.IsSuccess) throw result.GetException();
            return result.Data;
        }

        public async Task<bool> PolicyMatchRelationshipExistsAsync(int itemId)
        {
            var result = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/PolicyMatchRelationshipExists"), itemId, true);
            if (!result.IsSuccess) throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Sends the whole relationship object rather than an id, so the check works on whatever
        /// values the caller puts in it.
        /// </summary>
        public bool CheckPolicyMatchForAdminRelationship(TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap.DelegatedAdminRelationship relationship)
        {
            var result = RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckPolicyMatchForAdminRelationship"), relationship, true));
            if (!result.IsSuccess) throw result.GetException();
            return result.Data;
        }

        public async Task<bool> CheckPolicyMatchForAdminRelationshipAsync(TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap.DelegatedAdminRelationship relationship)
        {
            var result = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckPolicyMatchForAdminRelationship"), relationship, true);
            if (!result.IsSuccess) throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Same shape as PolicyMatchRelationshipExists, with an item id in and a boolean out, but
        /// posted to its own route.
        /// </summary>
        public bool RelationshipWithPolicyMatchRolesExists(int itemId)
        {
            var result = RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RelationshipWithPolicyMatchRolesExists"), itemId, true));
            if (!result.IsSuccess) throw result.GetException();
            return result.Data;
        }

        public async Task<bool> RelationshipWithPolicyMatchRolesExistsAsync(int itemId)
        {
            var result = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RelationshipWithPolicyMatchRolesExists"), itemId, true);
            if (!result.IsSuccess) throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Posts the relationship object to a route separate from
        /// CheckPolicyMatchForAdminRelationship; the two return independent booleans.
        /// </summary>
        public bool CheckPolicyMatchForAdminRelationshipAccessAssignments(TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap.DelegatedAdminRelationship relationship)
        {
            var result = RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckPolicyMatchForAdminRelationshipAccessAssignments"), relationship, true));
            if (!result.IsSuccess) throw result.GetException();
            return result.Data;
        }

        public async Task<bool> CheckPolicyMatchForAdminRelationshipAccessAssignmentsAsync(TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap.DelegatedAdminRelationship relationship)
        {
            var result = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckPolicyMatchForAdminRelationshipAccessAssignments"), relationship, true);
            if (!result.IsSuccess) throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Returns the name array from Data; no argument is needed, so an empty object is posted as
        /// the body.
        /// </summary>
        public string[] GetGdapPolicyNames()
        {
            var result = RunSync(() => SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetGdapPolicyNames"), new object(), true));
            if (!result.IsSuccess) throw result.GetException();
            return result.Data;
        }

        public async Task<string[]> GetGdapPolicyNamesAsync()
        {
            var result = await SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetGdapPolicyNames"), new object(), true);
            if (!result.IsSuccess) throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Asks for a boolean with an empty-object body; nothing sent here identifies an account.
        /// </summary>
        public bool HasAipRefreshToken()
        {
            var result = RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/HasAipRefreshToken"), new object(), true));
            if (!result.IsSuccess) throw result.GetException();
            return result.Data;
        }

        public async Task<bool> HasAipRefreshTokenAsync()
        {
            var result = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/HasAipRefreshToken"), new object(), true);
            if (!result.IsSuccess) throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Posts (accountName, refreshToken) as one tuple; both are strings, so the compiler cannot
        /// catch the two being passed in swapped order.
        /// </summary>
        public void SaveAipRefreshToken(string accountName, string refreshToken)
        {
            TalleRex.Base.BaseProxy.Base.Models.ApiResponse result = RunSync(() => SendPostRequestAsync<(string, string)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SaveAipRefreshToken"), (accountName, refreshToken), true));
            if (!result.IsSuccess) throw result.GetException();
        }

        public async Task SaveAipRefreshTokenAsync(string accountName, string refreshToken)
        {
            TalleRex.Base.BaseProxy.Base.Models.ApiResponse result = await SendPostRequestAsync<(string, string)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SaveAipRefreshToken"), (accountName, refreshToken), true);
            if (!result.IsSuccess) throw result.GetException();
        }

        /// <summary>
        /// Uses a route distinct from HasAipRefreshToken, with the same empty-object body and
        /// boolean result.
        /// </summary>
        public bool CheckAipRefreshToken()
        {
            var result = RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckAipRefreshToken"), new object(), true));
            if (!result.IsSuccess) throw result.GetException();
            return result.Data;
        }

        public async Task<bool> CheckAipRefreshTokenAsync()
        {
            var result = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckAipRefreshToken"), new object(), true);
            if (!result.IsSuccess) throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// The tuple puts the secret first and the client id second, matching the parameter order;
        /// both are strings, so swapped arguments would compile and be posted as given.
        /// </summary>
        public void SaveAipClientSecret(string secret, string clientId)
        {
            TalleRex.Base.BaseProxy.Base.Models.ApiResponse result = RunSync(() => SendPostRequestAsync<(string, string)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SaveAipClientSecret"), (secret, clientId), true));
            if (!result.IsSuccess) throw result.GetException();
        }

        public async Task SaveAipClientSecretAsync(string secret, string clientId)
        {
            TalleRex.Base.BaseProxy.Base.Models.ApiResponse result = await SendPostRequestAsync<(string, string)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SaveAipClientSecret"), (secret, clientId), true);
            if (!result.IsSuccess) throw result.GetException();
        }

        /// <summary>
        /// Boolean query with an empty-object body, parallel to HasAipRefreshToken.
        /// </summary>
        public bool HasAipClientSecret()
        {
            var result = RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/HasAipClientSecret"), new object(), true));
            if (!result.IsSuccess) throw result.GetException();
            return result.Data;
        }

        public async Task<bool> HasAipClientSecretAsync()
        {
            var result = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/HasAipClientSecret"), new object(), true);
            if (!result.IsSuccess) throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Packs the authorization code and redirect URI into a (string, string) tuple, sends it as
        /// the object-typed payload, and returns the server's boolean.
        /// </summary>
        public bool CompleteAipAuthorization(string authorizationCode, string redirectUri)
        {
            // Unlike the void tuple posts, the tuple type is not named in the type arguments here;
            // the payload type is object, so the tuple is boxed.
            var result = RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CompleteAipAuthorization"), (authorizationCode, redirectUri), true));
            if (!result.IsSuccess) throw result.GetException();
            return result.Data;
        }

        public async Task<bool> CompleteAipAuthorizationAsync(string authorizationCode, string redirectUri)
        {
            var result = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CompleteAipAuthorization"), (authorizationCode, redirectUri), true);
            if (!result.IsSuccess) throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Posts the user id alone and reads AipLabel[] from Data once the success check passes.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.AzureInformationProtection.AipLabel[] GetSensitivityLabels(int userId)
        {
            var result = RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.AzureInformationProtection.AipLabel[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetSensitivityLabels"), userId, true));
            if (!result.IsSuccess) throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// In this async form, the exception from GetException is stored in the returned task and
        /// surfaces when that task is awaited.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.AzureInformationProtection.AipLabel[]> GetSensitivityLabelsAsync(int userId)
        {
            var result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.AzureInformationProtection.AipLabel[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetSensitivityLabels"), userId, true);
            if (!result.IsSuccess) throw result.GetException();
            return result.Data;
        }

    }
}
