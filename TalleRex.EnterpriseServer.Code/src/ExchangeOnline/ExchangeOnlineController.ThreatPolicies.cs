/*
 * Exposes Exchange Online threat-protection operations for one organization item. Safe Links
 * rules, malware filter policies, anti-phish policies and hosted content filter policies are each
 * created, read, updated or removed the same way: the method resolves the organization, its
 * Exchange Online credentials and a service proxy for its package, then forwards one call inside a
 * logged task. Safe Links settings are checked, applied or removed on top of these by finding a
 * policy and a rule with fixed names and comparing them with the wanted domains and URLs. Spam
 * filtering settings are checked against either the caller's configs or the global security
 * policy. A license check reads the package's quotas.
 */
using System;
using System.Data;
using System.Linq;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.RDS;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.StorageSpaces;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.StorageSpaces;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Servers;
using Newtonsoft.Json;
using TalleRex.EnterpriseServer.Base.Azure;
using MicrosoftOnlineServicesController = TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MicrosoftOnlineServicesController;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline
{
    public partial class ExchangeOnlineController : IExchangeOnlineController
    {
        #region Safe Links rules

        /// <summary>
        /// Returns whatever string the proxy gives back for the new rule. The result starts as null
        /// and is only set once the task action reaches the proxy call.
        /// </summary>
        public string CreateSafeLinksRule(int itemId, ExchangeOnlineSafeLinksRule rule)
        {
            string result = null;

            // The lambda writes into the captured result local, so the value is read only after
            // RunActionInsideTask has returned.
            _taskManager.RunActionInsideTask(
                ExchangeOnlineTaskSourceName,
                "CREATE_SAFE_LINKS_RULE",
                () =>
                {
                    // The order of these lookups matters: the organization supplies both the
                    // credentials and the PackageId, and the PackageId selects the service id and
                    // therefore the proxy.
                    var organization = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(organization);
                    var proxy = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                    result = proxy.CreateSafeLinksRule(credentials, rule);
                });

            return result;
        }

        /// <summary>
        /// Uses the same lookup chain as the create call and passes the rule through exactly as
        /// given. The Safe Links configure method sets its Id so that it targets an existing rule.
        /// </summary>
        public void UpdateSafeLinksRule(int itemId, ExchangeOnlineSafeLinksRule rule)
        {
            _taskManager.RunActionInsideTask(
                ExchangeOnlineTaskSourceName,
                "UPDATE_SAFE_LINKS_RULE",
                () =>
                {
                    var organization = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(organization);
                    var proxy = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                    proxy.UpdateSafeLinksRule(credentials, rule);
                });
        }

        /// <summary>
        /// Removes one rule by identity. The Safe Links remove method passes the rule's Id
        /// converted to a string.
        /// </summary>
        public void RemoveSafeLinksRule(int itemId, string identity)
        {
            _taskManager.RunActionInsideTask(
                ExchangeOnlineTaskSourceName,
                "REMOVE_SAFE_LINKS_RULE",
                () =>
                {
                    // The identity is recorded as a task parameter before the organization is
                    // looked up, so it is written even when that lookup throws.
                    _taskManager.WriteParameter("Identity", identity);

                    var organization = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(organization);
                    var proxy = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                    proxy.RemoveSafeLinksRule(credentials, identity);
                });
        }

        #endregion

        #region Microsoft 365 Security Safe Links Settings

        /// <summary>
        /// Checks whether Safe Links settings have been configured.
        /// </summary>
        /// <param name="itemId">Organization item ID.</param>
        /// <param name="domains">Domains to apply.</param>
        /// <param name="doNotRewriteUrls">URLs that should not be rewritten.</param>
        /// <param name="suppressErrorLog">Not writing error into log.</param>
        /// <returns>True if it's configured, otherwise - false.</returns>
        public bool Microsoft365SecuritySafeLinksSettingsIsConfigured(int itemId, string[] domains, string[] doNotRewriteUrls, bool suppressErrorLog = false)
        {
            // The task wraps the whole check, and the using block closes it on every return and
            // throw path.
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "MICROSOFT365_SECURITY_SAFE_LINKS_SETTINGS_IS_CONFIGURED"))
            {
                try
                {
                    // This runs even though the method only checks, so policies and rules are read
                    // after customization has been enabled for the organization.
                    EnableOrganizationCustomizationIfNotYet(itemId);

                    // The policy is checked first. A missing or mismatching policy returns false
                    // without fetching the rule, and suppressErrorLog is passed on to the lookup.
                    var policy = GetMicrosoft365SecuritySafeLinksPolicy(itemId, suppressErrorLog);
                    if (policy == null || !Microsoft365SecuritySafeLinksHelper.ValidateSafeLinksPolicy(policy, doNotRewriteUrls))
                    {
                        return false;
                    }

                    var rule = GetMicrosoft365SecuritySafeLinksRule(itemId, suppressErrorLog);
                    // Both checks must pass. For example, a valid policy paired with a rule whose
                    // domains differ from the given domains still yields false.
                    if (rule == null || !Microsoft365SecuritySafeLinksHelper.ValidateSafeLinksRule(rule, domains))
                    {
                        return false;
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    // With suppressErrorLog false, the error is logged and the exception returned
                    // by WriteError is thrown. With true, the bare throw rethrows the original
                    // exception with its stack trace and without logging.
                    if (!suppressErrorLog)
                    {
                        throw _taskManager.WriteError(ex);
                    }

                    throw;
                }
            }
        }

        /// <summary>
        /// Configures Safe Links settings.
        /// </summary>
        /// <param name="itemId">Organization item ID.</param>
        /// <param name="domains">Domains to apply.</param>
        /// <param name="doNotRewriteUrls">URLs that should not be rewritten.</param>
        public void Microsoft365SecuritySafeLinksSettingsConfigure(int itemId,
            string[] domains, string[] doNotRewriteUrls)
        {
            // Each of the policy and the rule is created when absent, rebuilt and updated when it
            // fails validation, and left untouched when it already matches. Running this twice in
            // a row therefore makes no further changes on the second run.
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "MICROSOFT365_SECURITY_SAFE_LINKS_SETTINGS_CONFIGURE"))
            {
                try
                {
                    EnableOrganizationCustomizationIfNotYet(itemId);

                    // The policy is handled before the rule, because the rule carries a
                    // SafeLinksPolicy value that names a policy.
                    var policy = GetMicrosoft365SecuritySafeLinksPolicy(itemId);
                    if (policy == null)
                    {
                        var builtPolicy = Microsoft365SecuritySafeLinksHelper.BuildSafeLinksPolicy(doNotRewriteUrls);
                        CreateSafeLinksPolicy(itemId, builtPolicy);
                    }
                    else if (!Microsoft365SecuritySafeLinksHelper.ValidateSafeLinksPolicy(policy, doNotRewriteUrls))
                    {
                        var builtPolicy = Microsoft365SecuritySafeLinksHelper.BuildSafeLinksPolicy(doNotRewriteUrls);
                        // Copying the existing Id makes the update target the current policy
                        // instead of adding another one. Every other value comes from the freshly
                        // built policy.
                        builtPolicy.Id = policy.Id;
                        UpdateSafeLinksPolicy(itemId, builtPolicy);
                    }

                    var rule = GetMicrosoft365SecuritySafeLinksRule(itemId);
                    if (rule == null)
                    {
                        var builtRule = Microsoft365SecuritySafeLinksHelper.BuildSafeLinksRule(domains);
                        CreateSafeLinksRule(itemId, builtRule);
                    }
                    else if (!Microsoft365SecuritySafeLinksHelper.ValidateSafeLinksRule(rule, domains))
                    {
                        var builtRule = Microsoft365SecuritySafeLinksHelper.BuildSafeLinksRule(domains);
                        // The existing rule's Id points the update at that rule, while the domains
                        // come from the rebuilt one.
                        builtRule.Id = rule.Id;
                        // This is an ordinal, case-sensitive comparison. If the existing rule
                        // already names the same policy, for example both "P", the field is sent
                        // as null. If they differ, for example existing "P" and built "Q", the
                        // built value "Q" is kept.
                        builtRule.SafeLinksPolicy = !string.Equals(builtRule.SafeLinksPolicy, rule.SafeLinksPolicy, StringComparison.InvariantCulture) ? builtRule.SafeLinksPolicy : null;
                        UpdateSafeLinksRule(itemId, builtRule);
                    }
                }
                catch (Exception ex)
                {
                    // Unlike the check method, this method logs every error before throwing it.
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Removes Safe Links settings.
        /// </summary>
        /// <param name="itemId">Organization item ID.</param>
        public void Microsoft365SecuritySafeLinksSettingsRemove(int itemId)
        {
            // Looks up the policy and the rule by their fixed names and removes each one that
            // exists. Calling it when nothing is configured does nothing beyond enabling
            // customization.
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "MICROSOFT365_SECURITY_SAFE_LINKS_SETTINGS_REMOVE"))
            {
                try
                {
                    EnableOrganizationCustomizationIfNotYet(itemId);

                    // The policy is removed before the rule is looked up, and each removal runs in
                    // its own logged task.
                    var policy = GetMicrosoft365SecuritySafeLinksPolicy(itemId);
                    if(policy != null)
                    {
                        RemoveSafeLinksPolicy(itemId, policy.Id.ToString());
                    }

                    var rule = GetMicrosoft365SecuritySafeLinksRule(itemId);
                    if(rule != null)
                    {
                        RemoveSafeLinksRule(itemId, rule.Id.ToString());
                    }
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Fetches the Safe Links policies with a null identity and picks the first whose Name
        /// equals the fixed policy name, ignoring case. It returns null when the list is null or
        /// nothing matches; when several match, list order decides.
        /// </summary>
        private ExchangeOnlineSafeLinksPolicy GetMicrosoft365SecuritySafeLinksPolicy(int itemId, bool suppressErrorLog = false)
        {
            var policies = GetSafeLinksPolicies(itemId, null, suppressErrorLog);

            return policies?.FirstOrDefault(x =>
                string.Equals(x.Name, "CYNEDEX Safe Links Policy", StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Works like the policy lookup, but over Safe Links rules and with the fixed rule name. It
        /// also returns null when the list is null or has no match.
        /// </summary>
        private ExchangeOnlineSafeLinksRule GetMicrosoft365SecuritySafeLinksRule(int itemId, bool suppressErrorLog = false)
        {
            var rules = GetSafeLinksRules(itemId, null, suppressErrorLog);

            return rules?.FirstOrDefault(x =>
                string.Equals(x.Name, "CYNEDEX Safe Links Rule", StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Checks whether the specified package has the Microsoft 365 Security Safe Links license.
        /// </summary>
        /// <param name="packageId">Package ID.</param>
        /// <returns>True if license exists, otherwise - false.</returns>
        public bool Microsoft365SecuritySafeLinksLicenseExists(int packageId)
        {
            // The result starts as false, so any exception caught below leaves it false.
            var result = false;

            try
            {
                // Loads the package context whose Quotas dictionary feeds the filter below.
                var thisPackage = _packageController.Value.GetPackageContext(packageId, false);

                // A missing package is written to the task log and reported as unlicensed rather
                // than thrown.
                if (thisPackage == null)
                {
                    this._taskManager.Write($"Package with id:'{packageId}' doesn't exists.");

                    return false;
                }

                // Keeps quotas with a nonzero allocation whose name starts with "Mos.O." in any
                // case, and strips that text from the name. For example, "Mos.O.X1" with
                // allocation 5 becomes "X1", the same quota with allocation 0 is dropped, and
                // negative allocations are kept. Replace removes every occurrence of the text, not
                // only the leading one.
                var quotasIds = thisPackage.Quotas
                    .Where(x => x.Value.QuotaAllocatedValue != 0 && x.Value.QuotaName.StartsWith("Mos.O.", StringComparison.InvariantCultureIgnoreCase))
                    .Select(x => x.Value.QuotaName.Replace("Mos.O.", string.Empty, StringComparison.InvariantCultureIgnoreCase))
                    .ToArray();

                // Passes the three security resource group names together with the stripped quota
                // names. The boolean answer comes straight from the online services controller.
                result = this._microsoftOnlineServicesController.Value.CheckMosOfferResourceGroup(new[]{
                    O365ResourceGroups.Microsoft365SecuritySafeLinks.ToString(),
                    O365ResourceGroups.Microsoft365SecuritySpamFiltering.ToString(),
                    O365ResourceGroups.Microsoft365SecuritySafeAttachments.ToString()
                }, quotasIds);
            }
            catch (Exception ex)
            {
                // The exception is logged together with the package id, and the exception
                // WriteError returns is not thrown. The caller therefore sees false instead of an
                // error.
                this._taskManager.WriteError(ex, $"Error on check if microsoft 365 security safe links license exists for package id: '{packageId}'.");
            }

            return result;
        }
        #endregion

        #region Malware Filter Policies

        /// <summary>
        /// Returns the proxy's malware filter policies for the identity. suppressErrorLog is
        /// forwarded to RunActionInsideTask, and the result stays null unless the proxy call
        /// completes.
        /// </summary>
        public ExchangeOnlineMalwareFilterPolicy[] GetMalwareFilterPolicies(int itemId, string identity, bool suppressErrorLog = false)
        {
            ExchangeOnlineMalwareFilterPolicy[] result = null;

            _taskManager.RunActionInsideTask(
                ExchangeOnlineTaskSourceName,
                "GET_MALWARE_FILTER_POLICIES",
                () =>
                {
                    // Recording the identity first keeps it in the task log even when the
                    // organization lookup below fails.
                    _taskManager.WriteParameter("Identity", identity);
                    var organization = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(organization);
                    var proxy = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                    result = proxy.GetMalwareFilterPolicies(credentials, identity);
                }, suppressErrorLog);

            return result;
        }

        /// <summary>
        /// Forwards the policy unchanged and returns the proxy's string result, which stays null if
        /// the action never reaches the proxy.
        /// </summary>
        public string CreateMalwareFilterPolicy(int itemId, ExchangeOnlineMalwareFilterPolicy policy)
        {
            string result = null;

            _taskManager.RunActionInsideTask(
                ExchangeOnlineTaskSourceName,
                "CREATE_MALWARE_FILTER_POLICY",
                () =>
                {
                    var organization = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(organization);
                    var proxy = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                    result = proxy.CreateMalwareFilterPolicy(credentials, policy);
                });

            return result;
        }

        /// <summary>
        /// Sends the policy as given. Which tenant policy changes is up to the values the caller
        /// set on it.
        /// </summary>
        public void UpdateMalwareFilterPolicy(int itemId, ExchangeOnlineMalwareFilterPolicy policy)
        {
            _taskManager.RunActionInsideTask(
                ExchangeOnlineTaskSourceName,
                "UPDATE_MALWARE_FILTER_POLICY",
                () =>
                {
                    var organization = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(organization);
                    var proxy = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                    proxy.UpdateMalwareFilterPolicy(credentials, policy);
                });
        }

        /// <summary>
        /// Removes the malware filter policy named by identity, writing the identity as a task
        /// parameter first.
        /// </summary>
        public void RemoveMalwareFilterPolicy(int itemId, string identity)
        {
            _taskManager.RunActionInsideTask(
                ExchangeOnlineTaskSourceName,
                "REMOVE_MALWARE_FILTER_POLICY",
                () =>
                {
                    _taskManager.WriteParameter("Identity", identity);

                    var organization = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(organization);
                    var proxy = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                    proxy.RemoveMalwareFilterPolicy(credentials, identity);
                });
        }

        #endregion

        #region AntiPhish Policies

        /// <summary>
        /// Uses the same pattern as the malware filter read. An error log can be suppressed through
        /// the flag passed to RunActionInsideTask, while the create, update and remove calls pass
        /// no such flag.
        /// </summary>
        public ExchangeOnlineAntiPhishPolicy[] GetAntiPhishPolicies(int itemId, string identity, bool suppressErrorLog = false)
        {
            ExchangeOnlineAntiPhishPolicy[] result = null;

            _taskManager.RunActionInsideTask(
                ExchangeOnlineTaskSourceName,
                "GET_ANTI_PHISH_POLICIES",
                () =>
                {
                    _taskManager.WriteParameter("Identity", identity);

                    var organization = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(organization);
                    var proxy = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                    result = proxy.GetAntiPhishPolicies(credentials, identity);
                }, suppressErrorLog);

            return result;
        }

        /// <summary>
        /// Creates an anti-phish policy and returns the proxy's string result, which is null if the
        /// proxy call is not reached.
        /// </summary>
        public string CreateAntiPhishPolicy(int itemId, ExchangeOnlineAntiPhishPolicy policy)
        {
            string result = null;

            _taskManager.RunActionInsideTask(
                ExchangeOnlineTaskSourceName,
                "CREATE_ANTI_PHISH_POLICY",
                () =>
                {
                    var organization = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(organization);
                    var proxy = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                    result = proxy.CreateAntiPhishPolicy(credentials, policy);
                });

            return result;
        }

        /// <summary>
        /// Updates an anti-phish policy by forwarding it to the proxy under the organization's
        /// credentials.
        /// </summary>
        public void UpdateAntiPhishPolicy(int itemId, ExchangeOnlineAntiPhishPolicy policy)
        {
            _taskManager.RunActionInsideTask(
                ExchangeOnlineTaskSourceName,
                "UPDATE_ANTI_PHISH_POLICY",
                () =>
                {
                    var organization = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(organization);
                    var proxy = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                    proxy.UpdateAntiPhishPolicy(credentials, policy);
                });
        }

        /// <summary>
        /// Removes the anti-phish policy named by identity.
        /// </summary>
        public void RemoveAntiPhishPolicy(int itemId, string identity)
        {
            _taskManager.RunActionInsideTask(
                ExchangeOnlineTaskSourceName,
                "REMOVE_ANTI_PHISH_POLICY",
                () =>
                {
                    _taskManager.WriteParameter("Identity", identity);

                    var organization = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(organization);
                    var proxy = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                    proxy.RemoveAntiPhishPolicy(credentials, identity);
                });
        }

        #endregion

        #region Hosted Content Filter Policies

        /// <summary>
        /// Reads hosted content filter policies for the identity and passes suppressErrorLog
        /// through to the task runner.
        /// </summary>
        public ExchangeOnlineHostedContentFilterPolicy[] GetHostedContentFilterPolicies(int itemId, string identity, bool suppressErrorLog = false)
        {
            ExchangeOnlineHostedContentFilterPolicy[] result = null;

            _taskManager.RunActionInsideTask(
                ExchangeOnlineTaskSourceName,
                "GET_HOSTED_CONTENT_FILTER_POLICIES",
                () =>
                {
                    _taskManager.WriteParameter("Identity", identity);

                    var organization = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(organization);
                    var proxy = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                    result = proxy.GetHostedContentFilterPolicies(credentials, identity);
                }, suppressErrorLog);

            return result;
        }

        /// <summary>
        /// Creates a hosted content filter policy and returns the proxy's string result.
        /// </summary>
        public string CreateHostedContentFilterPolicy(int itemId, ExchangeOnlineHostedContentFilterPolicy policy)
        {
            string result = null;

            _taskManager.RunActionInsideTask(
                ExchangeOnlineTaskSourceName,
                "CREATE_HOSTED_CONTENT_FILTER_POLICY",
                () =>
                {
                    var organization = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(organization);
                    var proxy = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                    result = proxy.CreateHostedContentFilterPolicy(credentials, policy);
                });

            return result;
        }

        /// <summary>
        /// Updates a hosted content filter policy exactly as passed in.
        /// </summary>
        public void UpdateHostedContentFilterPolicy(int itemId, ExchangeOnlineHostedContentFilterPolicy policy)
        {
            _taskManager.RunActionInsideTask(
                ExchangeOnlineTaskSourceName,
                "UPDATE_HOSTED_CONTENT_FILTER_POLICY",
                () =>
                {
                    var organization = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(organization);
                    var proxy = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                    proxy.UpdateHostedContentFilterPolicy(credentials, policy);
                });
        }

        /// <summary>
        /// Removes the hosted content filter policy named by identity after recording that
        /// identity.
        /// </summary>
        public void RemoveHostedContentFilterPolicy(int itemId, string identity)
        {
            _taskManager.RunActionInsideTask(
                ExchangeOnlineTaskSourceName,
                "REMOVE_HOSTED_CONTENT_FILTER_POLICY",
                () =>
                {
                    _taskManager.WriteParameter("Identity", identity);

                    var organization = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(organization);
                    var proxy = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                    proxy.RemoveHostedContentFilterPolicy(credentials, identity);
                });
        }

        #endregion

        #region Microsoft 365 Security Spam Filtering Settings

        /// <summary>
        /// Checks whether Spam filtering settings have been configured.
        /// </summary>
        /// <param name="itemId">Organization item ID.</param>
        /// <param name="esEoSpamFilteringConfigs">Spam filtering settings.</param>
        /// <param name="suppressErrorLog">Not writing error into log.</param>
        /// <returns>True if it's configured, otherwise - false.</returns>
        public bool Microsoft365SecuritySpamFilteringSettingsIsConfigured(int itemId, 
            EsEoSpamFilteringConfigs esEoSpamFilteringConfigs, bool suppressErrorLog = false)
        {
            // Compares three tenant policies in a fixed order: malware filter, then anti-phish,
            // then hosted content filter. Each is compared with the wanted policy of the same
            // kind, and the first missing or mismatching one returns false without fetching the
            // rest.
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "MICROSOFT365_SECURITY_SPAM_FILTERING_SETTINGS_IS_CONFIGURED"))
            {
                try
                {
                    // The global policy is read once, before any tenant call. When it is null,
                    // every fallback below yields a null wanted policy.
                    var globalPolicy = _userController.Value.GetGlobalExchangeOnlineSecurityPolicyInternal();

                    var antiMalwarePolicy = esEoSpamFilteringConfigs.AntiMalwarePolicy;
                    // The caller's policy applies only when it is non-null and
                    // OverrideGlobalPolicy is true. For example, with OverrideGlobalPolicy false
                    // and an AntiMalwarePolicy set, the global one is still used.
                    if (antiMalwarePolicy == null || !esEoSpamFilteringConfigs.OverrideGlobalPolicy)
                    {
                        antiMalwarePolicy = globalPolicy?.AntiMalwarePolicy;
                    }
                    var malwareFilterPolicy = GetMicrosoft365SecurityMalwareFilterPolicy(itemId, suppressErrorLog);
                    // A missing tenant policy counts as not configured, and validation only runs
                    // when one exists.
                    if (malwareFilterPolicy == null || !Microsoft365SecuritySpamFilteringHelper.ValidateMalwareFilterPolicy(malwareFilterPolicy, antiMalwarePolicy))
                    {
                        return false;
                    }

                    var antiPhishPolicy = esEoSpamFilteringConfigs.AntiPhishPolicy;
                    // Uses the same choice between the caller's value and the global value for the
                    // anti-phish policy.
                    if (antiPhishPolicy == null || !esEoSpamFilteringConfigs.OverrideGlobalPolicy)
                    {
                        antiPhishPolicy = globalPolicy?.AntiPhishPolicy;
                    }
                    var antiPhishMalwarePolicy = GetMicrosoft365SecurityAntiPhishPolicy(itemId, suppressErrorLog);
                    // A failure here returns false before the hosted content filter policy is
                    // fetched.
                    if (antiPhishMalwarePolicy == null || !Microsoft365SecuritySpamFilteringHelper.ValidateAntiPhishPolicy(antiPhishMalwarePolicy, antiPhishPolicy))
                    {
                        return false;
                    }

                    var antiSpamPolicy = esEoSpamFilteringConfigs.AntiSpamPolicy;
                    // Uses the same choice again, this time for the anti-spam policy, which is
                    // compared with the hosted content filter policy.
                    if (antiSpamPolicy == null || !esEoSpamFilteringConfigs.OverrideGlobalPolicy)
                    {
                        antiSpamPolicy = globalPolicy?.AntiSpamPolicy;
                    }
                    var hostedContentFilterPolicy = GetMicrosoft365SecurityHostedContentFilterPolicy(itemId, suppressErrorLog);
                    if (hostedContentFilterPolicy == null || !Microsoft365SecuritySpamFilteringHelper.ValidateHostedContentFilterPolicy(hostedContentFilterPolicy, antiSpamPolicy))
                    {
                        return false;
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    // Follows the same logging rule as the Safe Links check: the error is logged
                    // only when suppressErrorLog is false, and it is rethrown either way.
                    if (!suppressErrorLog)
                    {
                        throw _taskManager.WriteError(ex);
                    }

                    throw;
                }
            }
        }
        #endregion
    }
}
