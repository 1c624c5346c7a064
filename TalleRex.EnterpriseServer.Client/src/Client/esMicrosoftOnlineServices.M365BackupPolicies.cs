/*
 * Client proxy calls for managing Microsoft 365 backup policies and their inclusion rules for the
 * item identified by itemId, plus read-only queries for preflight status, takeover progress,
 * billing policies, sites and directory groups. Every method resolves a path under
 * esMicrosoftOnlineServices with EnviromentHelper.GetUri and posts a body through the inherited
 * SendPostRequestAsync. It then either returns the result's Data or throws the exception that the
 * result supplies. Most operations come as a pair: an async method that awaits the request, and a
 * blocking method that runs the same request through AsyncHelpers.RunSync. These methods keep no
 * state of their own, so they can be called in any order.
 */
using System;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.BaseProxy.Base;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esMicrosoftOnlineServices : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        /// <summary>
        /// Async only, with no blocking counterpart in this class. Besides the policy context, it
        /// also sends jobId. It returns M365BackupPolicyChangeResult, the same type the
        /// policy-level change methods below return.
        /// </summary>
        public async Task<M365BackupPolicyChangeResult> GetM365BackupBulkJobStatusAsync(int itemId, string workloadName, string policyId, string jobId)
        {
            // The anonymous object's property names match the parameter names. The blocking and
            // async versions of each operation build the same object for the same path, so a
            // change to a property name or path must be repeated in both.
            var __result = await this.SendPostRequestAsync<M365BackupPolicyChangeResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupBulkJobStatus"), new
            {
                itemId = itemId,
                workloadName = workloadName,
                policyId = policyId,
                jobId = jobId
            }, true);

            // On failure no Data is handed back. The result builds the exception and it is thrown
            // to the caller, so server-side errors reach callers only as exceptions.
            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            // Reached only when IsSuccess is true. Data is returned as received, with no null
            // check here.
            return __result.Data;
        }

        /// <summary>
        /// Blocking version: RunSync waits on the same request that the async version awaits, so
        /// the calling thread is held until the server answers or the request fails.
        /// </summary>
        public M365BackupRuleResult CreateM365BackupInclusionRule(int itemId, string workloadName, string policyId, string expression)
        {
            // Wrapping the call in a lambda lets RunSync start the request itself and wait for its
            // completion before __result is read.
            var __result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<M365BackupRuleResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateM365BackupInclusionRule"), new
            {
                itemId = itemId,
                workloadName = workloadName,
                policyId = policyId,
                expression = expression
            }, true));

            // The success check comes after RunSync has finished, so a failed result is thrown on
            // the calling thread just as in the async version.
            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            return __result.Data;
        }

        /// <summary>
        /// Sends the same four fields as the blocking version to the same path. The expression is
        /// forwarded verbatim, with no client-side parsing or validation.
        /// </summary>
        public async Task<M365BackupRuleResult> CreateM365BackupInclusionRuleAsync(int itemId, string workloadName, string policyId, string expression)
        {
            var __result = await this.SendPostRequestAsync<M365BackupRuleResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateM365BackupInclusionRule"), new
            {
                itemId = itemId,
                workloadName = workloadName,
                policyId = policyId,
                expression = expression
            }, true);

            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            return __result.Data;
        }

        /// <summary>
        /// Sends only the policy context: item, workload and policy id. ActivateM365BackupPolicy
        /// posts a body of the same shape, so only the path string tells the two operations apart.
        /// </summary>
        public M365BackupPolicyChangeResult DeactivateM365BackupPolicy(int itemId, string workloadName, string policyId)
        {
            var __result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<M365BackupPolicyChangeResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeactivateM365BackupPolicy"), new
            {
                itemId = itemId,
                workloadName = workloadName,
                policyId = policyId
            }, true));

            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            return __result.Data;
        }

        /// <summary>
        /// Same body and path as the blocking version. A failed deactivation is thrown rather than
        /// returned.
        /// </summary>
        public async Task<M365BackupPolicyChangeResult> DeactivateM365BackupPolicyAsync(int itemId, string workloadName, string policyId)
        {
            var __result = await this.SendPostRequestAsync<M365BackupPolicyChangeResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeactivateM365BackupPolicy"), new
            {
                itemId = itemId,
                workloadName = workloadName,
                policyId = policyId
            }, true);

            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            return __result.Data;
        }

        /// <summary>
        /// Like inclusion-rule creation, but ruleId names the existing rule to change. Both ruleId
        /// and expression are sent as given, including null or empty values.
        /// </summary>
        public M365BackupRuleResult UpdateM365BackupInclusionRule(int itemId, string workloadName, string policyId, string ruleId, string expression)
        {
            var __result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<M365BackupRuleResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateM365BackupInclusionRule"), new
            {
                itemId = itemId,
                workloadName = workloadName,
                policyId = policyId,
                ruleId = ruleId,
                expression = expression
            }, true));

            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            return __result.Data;
        }

        /// <summary>
        /// Awaitable form of the rule update. The field names must stay identical to the blocking
        /// version because both post to UpdateM365BackupInclusionRule.
        /// </summary>
        public async Task<M365BackupRuleResult> UpdateM365BackupInclusionRuleAsync(int itemId, string workloadName, string policyId, string ruleId, string expression)
        {
            var __result = await this.SendPostRequestAsync<M365BackupRuleResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateM365BackupInclusionRule"), new
            {
                itemId = itemId,
                workloadName = workloadName,
                policyId = policyId,
                ruleId = ruleId,
                expression = expression
            }, true);

            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            return __result.Data;
        }

        /// <summary>
        /// Two flags travel with the rule identity: unprotectEnrolledItems and confirmDeletion.
        /// Both are forwarded unchanged, and how they affect the deletion is decided by the server,
        /// not here.
        /// </summary>
        public M365BackupRuleResult DeleteM365BackupInclusionRule(int itemId, string workloadName, string policyId, string ruleId, bool unprotectEnrolledItems, bool confirmDeletion)
        {
            // Six fields are posted: the four identifiers and the two booleans. For example,
            // false/false is sent exactly as false/false, with no defaulting on the client.
            var __result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<M365BackupRuleResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteM365BackupInclusionRule"), new
            {
                itemId = itemId,
                workloadName = workloadName,
                policyId = policyId,
                ruleId = ruleId,
                unprotectEnrolledItems = unprotectEnrolledItems,
                confirmDeletion = confirmDeletion
            }, true));

            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            return __result.Data;
        }

        /// <summary>
        /// Async rule deletion, with the same six-field body and path as the blocking version
        /// above.
        /// </summary>
        public async Task<M365BackupRuleResult> DeleteM365BackupInclusionRuleAsync(int itemId, string workloadName, string policyId, string ruleId, bool unprotectEnrolledItems, bool confirmDeletion)
        {
            var __result = await this.SendPostRequestAsync<M365BackupRuleResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteM365BackupInclusionRule"), new
            {
                itemId = itemId,
                workloadName = workloadName,
                policyId = policyId,
                ruleId = ruleId,
                unprotectEnrolledItems = unprotectEnrolledItems,
                confirmDeletion = confirmDeletion
            }, true);

            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            return __result.Data;
        }

        /// <summary>
        /// Sends the new displayName along with the policy context. Its text is not trimmed or
        /// checked on the client.
        /// </summary>
        public M365BackupPolicyChangeResult RenameM365BackupPolicy(int itemId, string workloadName, string policyId, string displayName)
        {
            var __result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<M365BackupPolicyChangeResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RenameM365BackupPolicy"), new
            {
                itemId = itemId,
                workloadName = workloadName,
                policyId = policyId,
                displayName = displayName
            }, true));

            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            return __result.Data;
        }

        /// <summary>
        /// Async rename. It returns the same M365BackupPolicyChangeResult type as the other
        /// policy-level changes.
        /// </summary>
        public async Task<M365BackupPolicyChangeResult> RenameM365BackupPolicyAsync(int itemId, string workloadName, string policyId, string displayName)
        {
            var __result = await this.SendPostRequestAsync<M365BackupPolicyChangeResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RenameM365BackupPolicy"), new
            {
                itemId = itemId,
                workloadName = workloadName,
                policyId = policyId,
                displayName = displayName
            }, true);

            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            return __result.Data;
        }

        /// <summary>
        /// Policy deletion forwards confirmDeletion as given. Unlike rule deletion, this body has
        /// no unprotectEnrolledItems field.
        /// </summary>
        public M365BackupPolicyChangeResult DeleteM365BackupPolicy(int itemId, string workloadName, string policyId, bool confirmDeletion)
        {
            var __result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<M365BackupPolicyChangeResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteM365BackupPolicy"), new
            {
                itemId = itemId,
                workloadName = workloadName,
                policyId = policyId,
                confirmDeletion = confirmDeletion
            }, true));

            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            return __result.Data;
        }

        /// <summary>
        /// Async policy deletion, posting the same four fields to DeleteM365BackupPolicy.
        /// </summary>
        public async Task<M365BackupPolicyChangeResult> DeleteM365BackupPolicyAsync(int itemId, string workloadName, string policyId, bool confirmDeletion)
        {
            var __result = await this.SendPostRequestAsync<M365BackupPolicyChangeResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteM365BackupPolicy"), new
            {
                itemId = itemId,
                workloadName = workloadName,
                policyId = policyId,
                confirmDeletion = confirmDeletion
            }, true);

            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            return __result.Data;
        }

        /// <summary>
        /// Body shape matches deactivation: item, workload and policy id only. Only the
        /// ActivateM365BackupPolicy path differs.
        /// </summary>
        public M365BackupPolicyChangeResult ActivateM365BackupPolicy(int itemId, string workloadName, string policyId)
        {
            var __result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<M365BackupPolicyChangeResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ActivateM365BackupPolicy"), new
            {
                itemId = itemId,
                workloadName = workloadName,
                policyId = policyId
            }, true));

            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            return __result.Data;
        }

        /// <summary>
        /// Awaitable activation. A failed result surfaces as the exception from GetException rather
        /// than as a returned value.
        /// </summary>
        public async Task<M365BackupPolicyChangeResult> ActivateM365BackupPolicyAsync(int itemId, string workloadName, string policyId)
        {
            var __result = await this.SendPostRequestAsync<M365BackupPolicyChangeResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ActivateM365BackupPolicy"), new
            {
                itemId = itemId,
                workloadName = workloadName,
                policyId = policyId
            }, true);

            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            return __result.Data;
        }

        /// <summary>
        /// The single-argument methods from here on, apart from the final enrolment call, post the
        /// bare itemId as the request body instead of wrapping it in an object. Changing that shape
        /// would change what the endpoint receives.
        /// </summary>
        public M365BackupPreflightResult CheckM365BackupPreflight(int itemId)
        {
            // itemId is passed directly as the body argument. For example, itemId 42 is sent as
            // the value 42, not as an object with an itemId field.
            var __result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<M365BackupPreflightResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckM365BackupPreflight"), itemId, true));

            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            return __result.Data;
        }

        /// <summary>
        /// Async preflight query, with the same bare-itemId body as the blocking version.
        /// </summary>
        public async Task<M365BackupPreflightResult> CheckM365BackupPreflightAsync(int itemId)
        {
            var __result = await this.SendPostRequestAsync<M365BackupPreflightResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckM365BackupPreflight"), itemId, true);

            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            return __result.Data;
        }

        /// <summary>
        /// Takes only itemId. Each call is a separate request with no client-side caching, so
        /// repeated calls each reach the server.
        /// </summary>
        public M365BackupTakeoverProgress GetM365BackupTakeoverProgress(int itemId)
        {
            var __result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<M365BackupTakeoverProgress>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupTakeoverProgress"), itemId, true));

            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            return __result.Data;
        }

        /// <summary>
        /// Async form of the takeover progress query. It returns the M365BackupTakeoverProgress
        /// received, or throws on failure.
        /// </summary>
        public async Task<M365BackupTakeoverProgress> GetM365BackupTakeoverProgressAsync(int itemId)
        {
            var __result = await this.SendPostRequestAsync<M365BackupTakeoverProgress>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupTakeoverProgress"), itemId, true);

            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            return __result.Data;
        }

        /// <summary>
        /// Read-only lookup keyed solely by itemId, returning the billing policy result as the
        /// server produced it.
        /// </summary>
        public M365BackupBillingPolicyResult GetM365BackupBillingPolicies(int itemId)
        {
            var __result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<M365BackupBillingPolicyResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupBillingPolicies"), itemId, true));

            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            return __result.Data;
        }

        /// <summary>
        /// Async billing policy lookup, posting the bare itemId to the same path as the blocking
        /// version.
        /// </summary>
        public async Task<M365BackupBillingPolicyResult> GetM365BackupBillingPoliciesAsync(int itemId)
        {
            var __result = await this.SendPostRequestAsync<M365BackupBillingPolicyResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupBillingPolicies"), itemId, true);

            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            return __result.Data;
        }

        /// <summary>
        /// Lists backup sites for the item. No filtering or paging parameters are sent, so only
        /// itemId shapes the request.
        /// </summary>
        public M365BackupSiteListResult GetM365BackupSites(int itemId)
        {
            var __result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<M365BackupSiteListResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupSites"), itemId, true));

            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            return __result.Data;
        }

        /// <summary>
        /// Async site listing, with the same path and bare-itemId body.
        /// </summary>
        public async Task<M365BackupSiteListResult> GetM365BackupSitesAsync(int itemId)
        {
            var __result = await this.SendPostRequestAsync<M365BackupSiteListResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupSites"), itemId, true);

            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            return __result.Data;
        }

        /// <summary>
        /// Unlike the other queries, this returns a plain OrganizationSecurityGroup array rather
        /// than a result type, and the array is passed back without a null or empty check.
        /// </summary>
        public OrganizationSecurityGroup[] GetM365BackupDirectoryGroups(int itemId)
        {
            var __result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<OrganizationSecurityGroup[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupDirectoryGroups"), itemId, true));

            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            return __result.Data;
        }

        /// <summary>
        /// Async directory-group query. On success the caller receives the array exactly as it was
        /// deserialized.
        /// </summary>
        public async Task<OrganizationSecurityGroup[]> GetM365BackupDirectoryGroupsAsync(int itemId)
        {
            var __result = await this.SendPostRequestAsync<OrganizationSecurityGroup[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupDirectoryGroups"), itemId, true);

            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            return __result.Data;
        }

        /// <summary>
        /// Blocking only, with no async counterpart in this class. authCode, redirectUri and email
        /// are sent together in one object, and none of them is checked before posting.
        /// </summary>
        public M365BackupNotificationEnrolmentResult EnrolM365BackupNotificationRecipient(int itemId, string authCode, string redirectUri, string email)
        {
            // The body wraps all four values, unlike the other single-item calls that post a bare
            // itemId.
            var __result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<M365BackupNotificationEnrolmentResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/EnrolM365BackupNotificationRecipient"), new
            {
                itemId = itemId,
                authCode = authCode,
                redirectUri = redirectUri,
                email = email
            }, true));

            if (!__result.IsSuccess)
            {
                throw __result.GetException();
            }

            // Returns the enrolment result only after IsSuccess has been confirmed above.
            // Otherwise the exception has already been thrown.
            return __result.Data;
        }
    }
}
