/*
 * Wraps OneDrive ownership and link requests, OneDrive-licensed user lookups, Entra role
 * assignment and eligibility operations, and directory role template lookups as typed C# methods,
 * each carried out as a POST through the inherited ServiceProxy. Each async method builds its
 * request URI from "esMicrosoftOnlineServices/" plus a route name and posts its arguments. An
 * unsuccessful response becomes the exception from response.GetException(), and a successful one
 * returns response.Data unchanged. The synchronous methods do no work themselves but pass the
 * matching async method to AsyncHelpers.RunSync, so behaviour changes belong in the async version.
 * The methods share only the inherited EnviromentHelper and request plumbing, and this class
 * enforces no call order.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.EntraRolesPim;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esMicrosoftOnlineServices : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        #region OneDrive
        /// <summary>
        /// Posts the item id, the OneDrive user's principal name and the owner to remove; it
        /// returns no value, so success shows only as returning without an exception.
        /// </summary>
        public async Task RemoveOneDriveOwnerAsync(int itemId, string userPrincipalName, string ownerIdentity)
        {
            // GetUri turns the route string into the request URI; the string is not checked at
            // compile time, so a misspelt route shows up only when the request is made.
            var encodedUri = this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/RemoveOneDriveOwner");
            // The anonymous object takes its member names from the parameter names (itemId,
            // userPrincipalName, ownerIdentity), so renaming a parameter also renames a member of
            // the posted object.
            var response = await base.SendPostRequestAsync(encodedUri, new { itemId, userPrincipalName, ownerIdentity });
            // This overload has no result to inspect, so without this throw a rejected request
            // would look like success to the caller.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }


        /// <summary>
        /// Blocking form of SetOneDriveNewOwnerAsync; it adds no arguments or checks, so both forms
        /// send the same request.
        /// </summary>
        public void SetOneDriveNewOwner(int itemId, string userPrincipalName, string newOwnerIdentity)
        {
            AsyncHelpers.RunSync(() => SetOneDriveNewOwnerAsync(itemId, userPrincipalName, newOwnerIdentity));
        }

        public async Task SetOneDriveNewOwnerAsync(int itemId, string userPrincipalName, string newOwnerIdentity)
        {
            var encodedUri = this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetOneDriveNewOwner");
            // The new owner is sent under the member name newOwnerIdentity, not the ownerIdentity
            // used by RemoveOneDriveOwnerAsync, so the two payloads differ in shape.
            var response = await base.SendPostRequestAsync(encodedUri, new { itemId, userPrincipalName, newOwnerIdentity });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }


        public SiteUser[] GetOneDriveOwners(int itemId, string userPrincipalName)
        {
            return AsyncHelpers.RunSync(() => GetOneDriveOwnersAsync(itemId, userPrincipalName));
        }

        public async Task<SiteUser[]> GetOneDriveOwnersAsync(int itemId, string userPrincipalName)
        {
            var encodedUri = this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetOneDriveOwners");
            // The two-type-argument overload names SiteUser[] as the expected result, so
            // response.Data needs no cast; the second type argument, object, is the declared type
            // of the posted body.
            var response = await base.SendPostRequestAsync<SiteUser[], object>(encodedUri, new { itemId, userPrincipalName });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            // Data is read only after IsSuccess was confirmed, so callers never get the Data of a
            // failed response; an empty array or null here is whatever the successful response
            // carried.
            return response.Data;
        }


        public string GetLinkToOneDrive(int itemId, string userPrincipalName)
        {
            return AsyncHelpers.RunSync(() => GetLinkToOneDriveAsync(itemId, userPrincipalName));
        }

        public async Task<string> GetLinkToOneDriveAsync(int itemId, string userPrincipalName)
        {
            var encodedUri = this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetLinkToOneDrive");
            // Same body as GetOneDriveOwnersAsync; only the route and the string result type
            // differ, and the string is returned as received.
            var response = await base.SendPostRequestAsync<string, object>(encodedUri, new { itemId, userPrincipalName });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }


        /// <summary>
        /// Blocking form of GetO365UserPrincipalNamesWithOneDriveLicensesAsync, taking only the
        /// item id.
        /// </summary>
        public OrganizationUser[] GetO365UserPrincipalNamesWithOneDriveLicenses(int itemId)
        {
            return AsyncHelpers.RunSync(() => GetO365UserPrincipalNamesWithOneDriveLicensesAsync(itemId));
        }

        public async Task<OrganizationUser[]> GetO365UserPrincipalNamesWithOneDriveLicensesAsync(int itemId)
        {
            var encodedUri = this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365UserPrincipalNamesWithOneDriveLicenses");
            // Unlike the calls above, this posts the bare itemId integer rather than an object
            // with named members, so the body has no member name; wrapping it in an object would
            // change the request shape.
            var response = await base.SendPostRequestAsync<OrganizationUser[], object>(encodedUri, itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        #endregion







        #region  EntraRoleAssignment
        /// <summary>
        /// Blocking form of GetRoleAssignmentInstancesAsync; the role methods take userPrincipalId,
        /// not the userPrincipalName used by the OneDrive methods, and that name becomes the posted
        /// member name.
        /// </summary>
        public EntraRoleAssignment[] GetRoleAssignmentInstances(int itemId, string userPrincipalId)
        {
            return AsyncHelpers.RunSync(() => GetRoleAssignmentInstancesAsync(itemId, userPrincipalId));
        }

        public async Task<EntraRoleAssignment[]> GetRoleAssignmentInstancesAsync(int itemId, string userPrincipalId)
        {
            var encodedUri = this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetRoleAssignmentInstances");
            var response = await base.SendPostRequestAsync<EntraRoleAssignment[], object>(encodedUri, new { itemId, userPrincipalId });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Sends the same itemId and userPrincipalId body as GetRoleAssignmentInstances, so the
        /// route alone decides whether assignments or eligibilities come back.
        /// </summary>
        public EntraRoleAssignment[] GetRoleEligibilityInstances(int itemId, string userPrincipalId)
        {
            return AsyncHelpers.RunSync(() => GetRoleEligibilityInstancesAsync(itemId, userPrincipalId));
        }

        public async Task<EntraRoleAssignment[]> GetRoleEligibilityInstancesAsync(int itemId, string userPrincipalId)
        {
            var encodedUri = this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetRoleEligibilityInstances");
            var response = await base.SendPostRequestAsync<EntraRoleAssignment[], object>(encodedUri, new { itemId, userPrincipalId });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Removes by item, principal and roleDefinitionId; nothing here checks that such an
        /// eligibility exists, so that case is settled by the response.
        /// </summary>
        public void RemoveRoleEligibility(int itemId, string userPrincipalId, string roleDefinitionId)
        {
            AsyncHelpers.RunSync(() => RemoveRoleEligibilityAsync(itemId, userPrincipalId, roleDefinitionId));
        }

        public async Task RemoveRoleEligibilityAsync(int itemId, string userPrincipalId, string roleDefinitionId)
        {
            var encodedUri = this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/RemoveRoleEligibility");
            var response = await base.SendPostRequestAsync(encodedUri, new { itemId, userPrincipalId, roleDefinitionId });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// The time window is startDateTime plus an optional endDateTime; a null end is posted as
        /// null rather than replaced with a default here.
        /// </summary>
        public void CreateRoleEligibility(int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime)
        {
            AsyncHelpers.RunSync(() => CreateRoleEligibilityAsync(itemId, userPrincipalId, roleDefinitionId, justification, startDateTime, endDateTime));
        }

        public async Task CreateRoleEligibilityAsync(int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime)
        {
            var encodedUri = this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateRoleEligibility");
            // Both DateTimeOffset values keep their offsets in the object handed to
            // SendPostRequestAsync, which decides how they are encoded in the request.
            var response = await base.SendPostRequestAsync(encodedUri, new { itemId, userPrincipalId, roleDefinitionId, justification, startDateTime, endDateTime });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Same three-member payload as RemoveRoleEligibility; only the route differs.
        /// </summary>
        public void RemoveRoleAssignment(int itemId, string userPrincipalId, string roleDefinitionId)
        {
            AsyncHelpers.RunSync(() => RemoveRoleAssignmentAsync(itemId, userPrincipalId, roleDefinitionId));
        }

        public async Task RemoveRoleAssignmentAsync(int itemId, string userPrincipalId, string roleDefinitionId)
        {
            var encodedUri = this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/RemoveRoleAssignment");
            var response = await base.SendPostRequestAsync(encodedUri, new { itemId, userPrincipalId, roleDefinitionId });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Takes the same six values as CreateRoleEligibility and forwards them unchanged; it does
        /// not check that an eligibility exists or that startDateTime comes before endDateTime.
        /// </summary>
        public void ActivateEligibleRoleAssignment(int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime)
        {
            AsyncHelpers.RunSync(() => ActivateEligibleRoleAssignmentAsync(itemId, userPrincipalId, roleDefinitionId, justification, startDateTime, endDateTime));
        }

        public async Task ActivateEligibleRoleAssignmentAsync(int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime)
        {
            var encodedUri = this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/ActivateEligibleRoleAssignment");
            var response = await base.SendPostRequestAsync(encodedUri, new { itemId, userPrincipalId, roleDefinitionId, justification, startDateTime, endDateTime });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        #endregion

        #region  AzureAD.DirectoryRole

        /// <summary>
        /// Blocking form of GetDirectoryRoleTemplatesAsync.
        /// </summary>
        public DirectoryRole[] GetDirectoryRoleTemplates(int itemId)
        {
            return AsyncHelpers.RunSync(() => GetDirectoryRoleTemplatesAsync(itemId));
        }

        public async Task<DirectoryRole[]> GetDirectoryRoleTemplatesAsync(int itemId)
        {
            var encodedUri = this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetDirectoryRoleTemplates");
            // Like the OneDrive licence lookup, this posts itemId alone as the body, not inside a
            // named object.
            var response = await base.SendPostRequestAsync<DirectoryRole[], object>(encodedUri, itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Shares the itemId and userPrincipalId body with the other role lookups; only the route
        /// differs.
        /// </summary>
        public EntraRoleAssignment[] GetExpiredRoleAssignments(int itemId, string userPrincipalId)
        {
            return AsyncHelpers.RunSync(() => GetExpiredRoleAssignmentsAsync(itemId, userPrincipalId));
        }

        public async Task<EntraRoleAssignment[]> GetExpiredRoleAssignmentsAsync(int itemId, string userPrincipalId)
        {
            var encodedUri = this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetExpiredRoleAssignments");
            var response = await base.SendPostRequestAsync<EntraRoleAssignment[], object>(encodedUri, new { itemId, userPrincipalId });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Sends the same six members as CreateRoleEligibility, so the route is what separates a
        /// direct assignment from an eligibility.
        /// </summary>
        public void CreateRoleAssignment(int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime)
        {
            AsyncHelpers.RunSync(() => CreateRoleAssignmentAsync(itemId, userPrincipalId, roleDefinitionId, justification, startDateTime, endDateTime));
        }

        public async Task CreateRoleAssignmentAsync(int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime)
        {
            var encodedUri = this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateRoleAssignment");
            var response = await base.SendPostRequestAsync(encodedUri, new { itemId, userPrincipalId, roleDefinitionId, justification, startDateTime, endDateTime });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Posts exactly the same members as CreateRoleAssignment; on this side only the route name
        /// separates create from update.
        /// </summary>
        public void UpdateRoleAssignment(int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime)
        {
            AsyncHelpers.RunSync(() => UpdateRoleAssignmentAsync(itemId, userPrincipalId, roleDefinitionId, justification, startDateTime, endDateTime));
        }

        public async Task UpdateRoleAssignmentAsync(int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime)
        {
            var encodedUri = this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateRoleAssignment");
            var response = await base.SendPostRequestAsync(encodedUri, new { itemId, userPrincipalId, roleDefinitionId, justification, startDateTime, endDateTime });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Eligibility counterpart of UpdateRoleAssignment, with the same six payload members.
        /// </summary>
        public void UpdateRoleEligibility(int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime)
        {
            AsyncHelpers.RunSync(() => UpdateRoleEligibilityAsync(itemId, userPrincipalId, roleDefinitionId, justification, startDateTime, endDateTime));
        }

        public async Task UpdateRoleEligibilityAsync(int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime)
        {
            var encodedUri = this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateRoleEligibility");
            var response = await base.SendPostRequestAsync(encodedUri, new { itemId, userPrincipalId, roleDefinitionId, justification, startDateTime, endDateTime });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Unlike the other role writes this takes no startDateTime, so only the justification and
        /// a possibly null endDateTime travel with the identifying fields.
        /// </summary>
        public void ExtendRoleAssignment(int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset? endDateTime)
        {
            AsyncHelpers.RunSync(() => ExtendRoleAssignmentAsync(itemId, userPrincipalId, roleDefinitionId, justification, endDateTime));
        }

        public async Task ExtendRoleAssignmentAsync(int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset? endDateTime)
        {
            var encodedUri = this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/ExtendRoleAssignment");
            // The posted object has five members; adding startDateTime here would change the
            // request shape.
            var response = await base.SendPostRequestAsync(encodedUri, new { itemId, userPrincipalId, roleDefinitionId, justification, endDateTime });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        #endregion
    }
}
