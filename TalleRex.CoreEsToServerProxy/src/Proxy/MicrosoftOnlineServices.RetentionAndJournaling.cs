/*
 * Forwards Exchange Online contact, mail flow, retention tag, retention policy and journaling
 * operations to a remote endpoint, turning each call into a blocking one. Every method hands a
 * credentials-bearing payload and an endpoint value from EnviromentHelper to SendPostRequestAsync,
 * runs it through AsyncHelpers.RunSync, and then checks IsSuccess on the returned result. A failed
 * result becomes a plain Exception whose message is the result's Error text. A successful result
 * yields Data, or nothing for the void setters and removers. No state is shared between calls, so
 * the methods can be called in any order.
 */
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.Contacts;
using TalleRex.Providers.Base.ExchangeOnlineServices.Journaling;
using TalleRex.Providers.Base.ExchangeOnlineServices.Retentions;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using System;
using System.Collections.Generic;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        #region << Contacts >>

        /// <summary>
        /// Fetches one contact by identity. The credentials and identity travel together in an
        /// anonymous object, so the remote side receives both in one request body.
        /// </summary>
        public ExchangeOnlineContact GetContact(ExchangeOnlineCredentials credentials, string identity)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineContact>(EnviromentHelper.GetContact, new
            {
                credentials = credentials,
                identity = identity
            }));
            // This check is the only error handling here: a failed request surfaces as an
            // exception rather than as a null return, so callers never see a half-filled result.
            if (!result.IsSuccess)
            {
                // The base Exception type carries only the Error text, so callers can't tell
                // transport failures from server-side rejections by exception type.
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        /// <summary>
        /// Sends the whole contact object along with the identity; any response data is ignored,
        /// and only the success flag decides whether the call throws.
        /// </summary>
        public void SetContact(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineContact contact)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetContact, new
            {
                credentials = credentials,
                identity = identity,
                contact = contact
            }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        #endregion << Contacts >>

        #region << Contact Mail Flow >>

        /// <summary>
        /// Same request shape as GetContact, but it targets the contact mail flow endpoint and
        /// returns the mail flow settings type.
        /// </summary>
        public ExchangeOnlineContactMailFlow GetContactMailFlow(ExchangeOnlineCredentials credentials, string identity)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineContactMailFlow>(EnviromentHelper.GetContactMailFlow, new
            {
                credentials = credentials,
                identity = identity
            }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        /// <summary>
        /// The payload member is named contactFlow, unlike the parameter names used by the other
        /// setters; keep it in step with whatever the endpoint reads.
        /// </summary>
        public void SetContactMailFlow(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineContactMailFlow contactFlow)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetContactMailFlow, new
            {
                credentials = credentials,
                identity = identity,
                contactFlow = contactFlow
            }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        #endregion << Contact Mail Flow >>

        #region << Mailbox Mail Flow >>

        /// <summary>
        /// Reads mailbox mail flow settings for one identity, using the same
        /// credentials-plus-identity body as the contact reads.
        /// </summary>
        public ExchangeOnlineMailboxMailFlow GetMailboxMailFlow(ExchangeOnlineCredentials credentials, string identity)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxMailFlow>(EnviromentHelper.GetMailboxMailFlow, new
            {
                credentials = credentials,
                identity = identity
            }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        /// <summary>
        /// Writes mailbox mail flow settings under the payload name mailFlow; on success the method
        /// returns without a value.
        /// </summary>
        public void SetMailboxMailFlow(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineMailboxMailFlow mailFlow)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetMailboxMailFlow, new
            {
                credentials = credentials,
                identity = identity,
                mailFlow = mailFlow
            }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        #endregion << Mailbox Mail Flow >>

        #region << Retention Policy Tags >>

        /// <summary>
        /// Unlike the single-item reads, this list read sends the credentials object itself as the
        /// request body rather than wrapping it with an identity.
        /// </summary>
        public List<ExchangeOnlineRetentionPolicyTag> GetRetentionPolicyTags(ExchangeOnlineCredentials credentials)
        {
            // The type argument asks for a list, so a successful response yields all tags in one
            // call with no paging here.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<ExchangeOnlineRetentionPolicyTag>>(EnviromentHelper.GetRetentionPolicyTags, credentials));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        /// <summary>
        /// Looks up one retention policy tag by identity. It uses the same wrapped body as the
        /// other single-item reads.
        /// </summary>
        public ExchangeOnlineRetentionPolicyTag GetRetentionPolicyTag(ExchangeOnlineCredentials credentials, string identity)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineRetentionPolicyTag>(EnviromentHelper.GetRetentionPolicyTag, new
            {
                credentials = credentials,
                identity = identity
            }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        /// <summary>
        /// Returns a ResultObject taken from the response Data. The outer IsSuccess check covers
        /// only the request itself, so the caller must still inspect the returned ResultObject for
        /// the operation's own outcome.
        /// </summary>
        public TalleRex.Providers.Base.ResultObjects.ResultObject CreateRetentionPolicyTag(ExchangeOnlineCredentials credentials, ExchangeOnlineRetentionPolicyTag tag)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject>(EnviromentHelper.CreateRetentionPolicyTag, new
            {
                credentials = credentials,
                tag = tag
            }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            // The inner ResultObject is passed back unchecked; a successful request can still
            // carry a failed inner result.
            return result.Data;
        }

        /// <summary>
        /// Mirrors CreateRetentionPolicyTag with the update endpoint: same payload shape, and the
        /// same nested ResultObject the caller has to check.
        /// </summary>
        public TalleRex.Providers.Base.ResultObjects.ResultObject UpdateRetentionPolicyTag(ExchangeOnlineCredentials credentials, ExchangeOnlineRetentionPolicyTag tag)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject>(EnviromentHelper.UpdateRetentionPolicyTag, new
            {
                credentials = credentials,
                tag = tag
            }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        /// <summary>
        /// Removes a tag by identity only; the tag object itself is not sent.
        /// </summary>
        public void RemoveRetentionPolicyTag(ExchangeOnlineCredentials credentials, string identity)
        {
            // The endpoint value comes from the Mos-prefixed member of EnviromentHelper, unlike
            // the create and update calls in this group.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.MosRemoveRetentionPolicyTag,
                new
                {
                    credentials = credentials,
                    identity = identity
                }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        #endregion << Retention Policy Tags >>

        #region << Retention Policies >>

        /// <summary>
        /// Returns all retention policies, sending bare credentials as the body in the same way as
        /// GetRetentionPolicyTags.
        /// </summary>
        public List<ExchangeOnlineRetentionPolicy> GetRetentionPolicies(ExchangeOnlineCredentials credentials)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<ExchangeOnlineRetentionPolicy>>(EnviromentHelper.GetRetentionPolicies, credentials));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        /// <summary>
        /// Single-policy lookup by identity, returning the policy object from Data once the request
        /// succeeds.
        /// </summary>
        public ExchangeOnlineRetentionPolicy GetRetentionPolicy(ExchangeOnlineCredentials credentials, string identity)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineRetentionPolicy>(EnviromentHelper.GetRetentionPolicy, new
            {
                credentials = credentials,
                identity = identity
            }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        /// <summary>
        /// Unlike tag creation, policy creation returns nothing; success is signalled only by the
        /// absence of an exception.
        /// </summary>
        public void CreateRetentionPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineRetentionPolicy policy)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.CreateRetentionPolicy, new
            {
                credentials = credentials,
                policy = policy
            }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// Sends the full policy object, so the remote side gets every field the caller set on it,
        /// not just changed ones.
        /// </summary>
        public void UpdateRetentionPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineRetentionPolicy policy)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateRetentionPolicy, new
            {
                credentials = credentials,
                policy = policy
            }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// Removal by identity through the Mos-prefixed endpoint, matching
        /// RemoveRetentionPolicyTag.
        /// </summary>
        public void RemoveRetentionPolicy(ExchangeOnlineCredentials credentials, string identity)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.MosRemoveRetentionPolicy,
                new
                {
                    credentials = credentials,
                    identity = identity
                }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        #endregion << Retention Policies >>

        #region << Journaling >>

        /// <summary>
        /// Reads the transport configuration with bare credentials as the body; the journaling
        /// setter below changes part of this configuration's data.
        /// </summary>
        public ExchangeOnlineTransportConfig GetTransportConfig(ExchangeOnlineCredentials credentials)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineTransportConfig>(EnviromentHelper.GetTransportConfig, credentials));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        /// <summary>
        /// Sends an account object under the name account; the method returns nothing, so callers
        /// who need the new value must read the transport config again.
        /// </summary>
        public void SetAlternateJournalingAddress(ExchangeOnlineCredentials credentials, ExchangeOnlineAccount account)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetAlternateJournalingAddress, new
            {
                credentials = credentials,
                account = account
            }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// Lists all journaling rules, with bare credentials as the body like the other list reads.
        /// </summary>
        public List<ExchangeOnlineJournalingRule> GetJournalingRules(ExchangeOnlineCredentials credentials)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<ExchangeOnlineJournalingRule>>(EnviromentHelper.GetJournalingRules, credentials));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        /// <summary>
        /// Single journaling rule lookup; among the reads in this group, only this one uses a
        /// Mos-prefixed endpoint.
        /// </summary>
        public ExchangeOnlineJournalingRule GetJournalingRule(ExchangeOnlineCredentials credentials, string identity)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineJournalingRule>(EnviromentHelper.MosGetJournalingRule, new
            {
                credentials = credentials,
                identity = identity
            }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        /// <summary>
        /// Creates a journaling rule from the full rule object; this group has no update or remove
        /// method.
        /// </summary>
        public void CreateJournalingRule(ExchangeOnlineCredentials credentials, ExchangeOnlineJournalingRule rule)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.CreateJournalingRule, new
            {
                credentials = credentials,
                rule = rule
            }));
            if (!result.IsSuccess)
            {
                // As everywhere in this class, the Error text becomes the exception message, and
                // no other detail from the response is kept.
                throw new Exception(result.Error);
            }
        }

        #endregion << Journaling >>
    }
}
