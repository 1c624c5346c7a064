/*
 * Applies Azure Information Protection labels to documents and reads AIP labels, and reads and
 * updates Skype for Business Online users, policies and federation settings, all by running
 * PowerShell commands. To protect a document, the bytes are written under a lock to a uniquely
 * named file in the shared protection directory. New-AIPCustomPermissions and Set-AIPFileLabel
 * then run in one local runspace, and the same path is read back and deleted. Each public Skype
 * method opens its own SkypeRunspaceHelper for the tenant default domain, using the tenant admin
 * credentials and falling back to the partner credentials only when those are null. Plan changes
 * run once with -WhatIf and then for real. Per-organization policies are named organizationId
 * followed by the plan's policy name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security.Cryptography;
using System.Security.Principal;
using TalleRex.Core;
using TalleRex.Extensions;
using TalleRex.Providers.Common;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;

namespace TalleRex.Providers.MicrosoftOnline
{
    public partial class MicrosoftOnlineServices : ExchangeOnline, IMicrosoftOnlineServices, ISharePointOnlineService, IExchangeOnlineServer, IAzureService, ISkypeOnlineService, IAzureInformationProtectionService
    {
        /// <summary>
        /// Set-AIPFileLabel works on a file path, so the bytes go through a file on disk and come
        /// back as the protected file's bytes. fileExtension is appended verbatim with no dot
        /// added, so pass ".docx" and not "docx".
        /// </summary>
        public byte[] AddAipLabelAndProtectDocument(byte[] document, Guid labelId,
            CustomPermissions customPermissions, string fileExtension)
        {
            // An empty array is returned as the same instance, with no runspace opened and no file
            // written. A null document throws here.
            if (document.Length == 0) return document;

            // The runspace is opened before the try, so if opening fails there is nothing to
            // close. Every later exit, including the thrown ApplicationException, goes through the
            // finally.
            var runspaceHelper = new AipRunspaceHelper();
            var runSpace = runspaceHelper.OpenRunspace();

            try
            {
                var users = customPermissions.Users.Aggregate("",
                    (s, s1) => s + "'" + EscapePowerShellString(s1) + "',").TrimEnd(',');

                // Permission values are joined with commas through ToString and are neither quoted
                // nor escaped, so two values A and B reach the script as the bare argument list
                // A,B.
                var permissions = customPermissions.Permissions.Aggregate(
                    "",
                    (s, s1) => s + s1.ToString() + ",").TrimEnd(',');

                var msolDocsDirectory = new DirectoryInfo(MsolDirectoryForDocsProtection);

                // Send a file to MSOL
                // If there was a file with the same name added at the same second downloaded from O365 Online search exact file name
                var filePath = string.Format("Doc_{0:yyyyMMddHHmmssfff}", DateTime.Now);
                // index is pre-incremented inside the probe, so the first candidate suffix is 1.
                // The digits are glued straight onto the millisecond stamp, giving names like
                // Doc_<stamp>1.docx, then Doc_<stamp>2.docx.
                var index = 0;

                object[] err;

                // The lock spans both the existence probe and the write. Because the file exists
                // before the lock is released, a concurrent call in this process that took the
                // same timestamp sees it and moves to the next index.
                lock (LockObject)
                {
                    while (File.Exists(Path.Combine(msolDocsDirectory.FullName,
                        filePath + (++index) + fileExtension)))
                    {
                    }

                    filePath = Path.Combine(msolDocsDirectory.FullName, filePath + index + fileExtension);
                    File.WriteAllBytes(filePath, document); // the file is stored unencrypted   
                }

                // Both lines run in the same runspace in order, so the $permissions variable set
                // by the first is still defined for the second. The Guid labelId is formatted in
                // its default hyphenated form and left unquoted.
                var commandList = new List<string>()
                {
                    "$permissions = New-AIPCustomPermissions -Users " + users + " -Permissions " + permissions,
                    string.Format("Set-AIPFileLabel -FileName '{0}' -LabelId {1} -CustomPermissions $permissions", EscapePowerShellString(filePath), labelId)
                };

                // err is filled through the out parameter with whatever errors the script
                // produced. An empty array means the label was applied.
                runspaceHelper.ExecuteLocalScript(runSpace, commandList, out err);

                // The unprotected copy is deleted before throwing. The errors are joined with a
                // leading separator: two errors x and y give the message ";x;y", because TrimEnd
                // removes only trailing semicolons.
                if (err.Any()) // test exists the user, label exists
                {
                    File.Delete(filePath);
                    throw new ApplicationException(err.Select(o => o.ToString()).Aggregate("",
                        (s, s1) => s + ";" + s1).TrimEnd(';'));
                }

                // Since an AIP user get a protected file not a label we must get it back from MSOL
                var protectedDoc = File.ReadAllBytes(filePath); // Retrieve the protected file to return to a client  

                File.Delete(filePath); // If we don't delete it we'll face the conflict of a file name, even though we've blocked a requested file name with a time stamp

                return protectedDoc;
            }
            finally
            {
                runSpace.Close();
            }
        }

        /// <summary>
        /// Connects to the Security &amp; Compliance Center with the tenant admin credentials only,
        /// without the partner fallback the Skype methods use. It then runs Get-Label and converts
        /// each result to a Label.
        /// </summary>
        public Label[] GetAipLabels()
        {
            var aipLabelRunspaceHelper = new AipRunspaceHelper();
            var runSpace = aipLabelRunspaceHelper.OpenRunspace();

            try
            {
                object[] err;

                // If the connection reports errors, the method throws before Get-Label runs. err
                // is then reused and overwritten by the next call's out parameter.
                aipLabelRunspaceHelper.ConnectToO365SecurityAndComplianceCenter(runSpace, MsolTenantAdminUserName,
                    MsolTenantAdminPassword, out err);

                if (err.Any())
                {
                    throw new ApplicationException(err.Select(o => o.ToString()).Aggregate("",
                        (s, s1) => s + ";" + s1).TrimEnd(';'));
                }

                var getLabels = new Command("Get-Label");
                var aipLabels =
                    aipLabelRunspaceHelper.ExecuteShellCommand(runSpace, getLabels, out err).ToList();

                if (err.Any())
                {
                    throw new ApplicationException(err.Select(o => o.ToString()).Aggregate("",
                        (s,
                            s1) => s + ";" + s1).TrimEnd(';'));
                }

                // ToList has already materialized the results, so the conversion works on a fixed
                // list even though the runspace is closed in the finally.
                return aipLabels.ConvertToList<Label>().ToArray();
            }
            finally
            {
                runSpace.Close();
            }

        }

        /// <summary>
        /// Doubles each single quote so that a value can sit inside a single-quoted PowerShell
        /// literal, where no variable expansion happens. For example, O'Brien becomes O''Brien. A
        /// null value is returned as null and concatenates into the script as empty text.
        /// </summary>
        private static string EscapePowerShellString(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region Skype online

        /// <summary>
        /// Get-CsOnlineUser runs without an Identity, so every tenant user is read and then
        /// filtered. The ?? fallback to partner credentials applies only to null values, not to
        /// empty strings.
        /// </summary>
        public SkypeOnlineUser[] GetSkypeOnlineUsers(OrganizationO365Settings o365Settings)
        {
            var domain = o365Settings.TenantDefaultDomain;

            using (var runspaceHelper = new SkypeRunspaceHelper(MsolTenantAdminUserName ?? PartnerUserName,
                MsolTenantAdminPassword ?? PartnerPassword, domain))
            {
                var identities = new Command("Get-CsOnlineUser");
                var err = new List<object>();

                // Drops users without a SIP address and users whose SIP address contains their own
                // ObjectId as 32 hex characters with hyphens removed, compared in lower case. The
                // same filter appears in GetSkypeOnlineUser and
                // GetSkypeOnlineUserGeneralSettingsInternal and must change with them.
                return runspaceHelper.ExecuteShellCommand(identities, err).Select(o => o.ConvertTo<SkypeOnlineUser>())
                    .Where(
                        user =>
                        !String.IsNullOrEmpty(user.SipAddress) &&
                        !user.SipAddress.ToLower().Contains(user.ObjectId.ToString().Replace("-", "").ToLower())).ToArray();

            }
        }

        /// <summary>
        /// objectId is used as the Identity when it is non-empty, otherwise userPrincipalName. The
        /// result is an array that may be empty once the SIP-address filter has run.
        /// </summary>
        public SkypeOnlineUser[] GetSkypeOnlineUser(OrganizationO365Settings o365Settings, string userPrincipalName,
            string objectId)
        {
            var domain = o365Settings.TenantDefaultDomain;

            using (var runspaceHelper = new SkypeRunspaceHelper(MsolTenantAdminUserName ?? PartnerUserName,
                MsolTenantAdminPassword ?? PartnerPassword, domain))
            {
                var cmd = new Command("Get-CsOnlineUser");
                cmd.Parameters.Add("Identity", (String.IsNullOrEmpty(objectId)) ? userPrincipalName : objectId);

                var err = new List<object>();

                return runspaceHelper.ExecuteShellCommand(cmd, err).Select(o => o.ConvertTo<SkypeOnlineUser>())
                    .Where(
                        user =>
                        !String.IsNullOrEmpty(user.SipAddress) &&
                        !user.SipAddress.ToLower().Contains(user.ObjectId.ToString().Replace("-", "").ToLower())).ToArray();
            }
        }

        /// <summary>
        /// Exceptions, including a missing user, are caught and turned into errors on the returned
        /// result rather than thrown. The plan is first applied with -WhatIf. On failure the user's
        /// earlier voice policy is re-granted and the failed result is returned; otherwise the same
        /// steps run for real.
        /// </summary>
        public BoolResult SetSkypeOnlineUserPlan(OrganizationO365Settings o365Settings, string organizationId,
            string userPrincipalName, string azureObjectId, SkypeOnlineUserPlan plan)
        {
            var result = new BoolResult { IsSuccess = true };
            var domain = o365Settings.TenantDefaultDomain;

            Log.WriteStart("SetSkypeOnlineUserPlan");

            Log.WriteInfo("organizationId: {0}", organizationId);
            Log.WriteInfo("userPrincipalName: {0}", userPrincipalName);

            try
            {
                using (var runspaceHelper = new SkypeRunspaceHelper(MsolTenantAdminUserName ?? PartnerUserName,
                    MsolTenantAdminPassword ?? PartnerPassword, domain))
                {
                    var user = GetSkypeOnlineUserGeneralSettingsInternal(userPrincipalName, azureObjectId, runspaceHelper);

                    if (user == null)
                    {
                        throw new ApplicationException("User not exists '" + userPrincipalName + "'");
                    }

                    // The -WhatIf suffix reaches only the Set-CsUser and Grant-Cs* scripts.
                    // CreatePoliciesIfNotExists runs its New-Cs* commands without it, so missing
                    // organization policies are already created during this pass.
                    result = SetSkypeOnlineUserPlanInternal(organizationId, userPrincipalName, plan, runspaceHelper, user, result,
                    "-WhatIf");

                    if (!result.IsSuccess)
                    {
                        // Revert all ran changes
                        var voicePolicy = string.IsNullOrEmpty(user.UserPlan.TelephonyVoicePolicy)
                            ? "$null"
                            : "'" + EscapePowerShellString(user.UserPlan.TelephonyVoicePolicy) + "'";

                        var script = "Grant-CsVoicePolicy -Identity '" + EscapePowerShellString(userPrincipalName) +
                                     "' -PolicyName " + voicePolicy;

                        var err = new List<object>();

                        // This revert runs without -WhatIf. Its errors stay in the local list and
                        // are not added to result.
                        runspaceHelper.ExecuteScript(script, err);

                        return result;
                    }

                    // Same result object as the dry run. Errors from this pass are appended to it.
                    result = SetSkypeOnlineUserPlanInternal(organizationId, userPrincipalName, plan, runspaceHelper, user, result,
                    "");
                }
            }
            catch (Exception e)
            {
                result.AddError(e.Message, e);
                // Logs the exception through WriteInfo, and WriteEnd still runs because the
                // exception does not escape.
                Log.WriteInfo("SetSkypeOnlineUserPlan", e);
            }

            Log.WriteEnd("SetSkypeOnlineUserPlan");

            return result;
        }

        /// <summary>
        /// Ensures the organization's policies exist, then issues a command only for the settings
        /// where the user's current state differs from the plan, appending whatIf to each. Errors
        /// gather in the list returned by CreatePoliciesIfNotExists and are copied into result at
        /// the end.
        /// </summary>
        private BoolResult SetSkypeOnlineUserPlanInternal(string organizationId, string userPrincipalName,
            SkypeOnlineUserPlan plan, SkypeRunspaceHelper runspaceHelper, SkypeOnlineUser user, BoolResult result,
            string whatIf)
        {
            var err = CreatePoliciesIfNotExists(runspaceHelper, organizationId, plan);
            var identity = EscapePowerShellString(userPrincipalName);

            if (user.EnterpriseVoiceEnabled != plan.EnterpriseVoiceEnabled)
            {
                // A bool formats as True or False, so {1} after the literal $ yields $True or
                // $False, the PowerShell boolean variables.
                var script = string.Format("Set-CsUser -Identity '{0}' -EnterpriseVoiceEnabled ${1} {2}",
                    identity, plan.EnterpriseVoiceEnabled, whatIf);
                runspaceHelper.ExecuteScript(script, err);
            }

            // Null and empty count as the same here. With a null user policy and an empty plan
            // policy the outer check is false and nothing is sent, whereas a bare != would see
            // them as different.
            if (!String.IsNullOrEmpty(user.VoicePolicy) || !String.IsNullOrEmpty(plan.TelephonyVoicePolicy))
            {
                if (user.VoicePolicy != plan.TelephonyVoicePolicy)
                {
                    var voicePolicy = string.IsNullOrEmpty(plan.TelephonyVoicePolicy)
                        ? "$null"
                        : "'" + EscapePowerShellString(plan.TelephonyVoicePolicy) + "'";
                    var script = "Grant-CsVoicePolicy -Identity '" + identity + "' -PolicyName " + voicePolicy + " " +
                                 whatIf;
                    runspaceHelper.ExecuteScript(script, err);
                }
            }

            // A change in either flag re-grants the organization's external access policy, named
            // organizationId plus ExternalAccessPolicyName (for example "org1" + "Ext" gives
            // "org1Ext"). The grant does not alter the policy's own flags, which are set only when
            // the policy is first created.
            if (user.UserPlan.EnableFederationAccess != plan.EnableFederationAccess ||
                user.UserPlan.EnableOutsideAccess != plan.EnableOutsideAccess)
            {
                var script = "Grant-CsExternalAccessPolicy -Identity '" + identity + "' -PolicyName '" +
                             EscapePowerShellString(organizationId + plan.ExternalAccessPolicyName) + "' " + whatIf;
                runspaceHelper.ExecuteScript(script, err);
            }

            // Video is controlled through the conferencing policy, so a differing AllowIPVideo
            // re-grants the organization's conferencing policy.
            if (user.UserPlan.AllowIPVideo != plan.AllowIPVideo)
            {
                var script = "Grant-CsConferencingPolicy -Identity '" + identity + "' -PolicyName '" +
                             EscapePowerShellString(organizationId + plan.ConferencingPolicyName) + "' " + whatIf;
                runspaceHelper.ExecuteScript(script, err);
            }

            // Outside voice and mobility both live in the mobility policy, so a change to either
            // re-grants it.
            if (user.UserPlan.EnableOutsideVoice != plan.EnableOutsideVoice ||
                user.UserPlan.EnableMobility != plan.EnableMobility)
            {
                var script = "Grant-CsMobilityPolicy -Identity '" + identity + "' -PolicyName '" +
                             EscapePowerShellString(organizationId + plan.MobilityPolicyName) + "' " + whatIf;
                runspaceHelper.ExecuteScript(script, err);
            }

            AddErrors(err, result);

            return result;
        }

        /// <summary>
        /// Each error object is recorded through its ToString text only, with no exception
        /// attached.
        /// </summary>
        private static void AddErrors(IEnumerable<object> errorsList, ResultObject boolResult)
        {
            foreach (var err in errorsList)
            {
                boolResult.AddError(err.ToString());
            }
        }

        /// <summary>
        /// For the conferencing, external access and mobility policies, looks up organizationId
        /// plus the plan's policy name. When the lookup returns nothing, it creates the policy with
        /// the plan's values. A policy that already exists is left as it is. The lookups use the
        /// overload without an error list, and only errors from the New-Cs* calls go into the
        /// returned list.
        /// </summary>
        private static List<object> CreatePoliciesIfNotExists(SkypeRunspaceHelper runspaceHelper,
            string organizationId, SkypeOnlineUserPlan plan)
        {
            var err = new List<object>();

            var command = new Command("Get-CsConferencingPolicy");
            command.Parameters.Add("Identity", organizationId + plan.ConferencingPolicyName);
            if (!runspaceHelper.ExecuteShellCommand(command).Any())
            {
                command = new Command("New-CsConferencingPolicy");
                command.Parameters.Add("Identity", organizationId + plan.ConferencingPolicyName);
                command.Parameters.Add("AllowIPVideo", plan.AllowIPVideo);
                runspaceHelper.ExecuteShellCommand(command, err);
            }

            command = new Command("Get-CsExternalAccessPolicy");
            command.Parameters.Add("Identity", organizationId + plan.ExternalAccessPolicyName);
            if (!runspaceHelper.ExecuteShellCommand(command).Any())
            {
                command = new Command("New-CsExternalAccessPolicy");
                command.Parameters.Add("Identity", organizationId + plan.ExternalAccessPolicyName);
                command.Parameters.Add("EnableFederationAccess", plan.EnableFederationAccess);
                command.Parameters.Add("EnableOutsideAccess", plan.EnableOutsideAccess);
                runspaceHelper.ExecuteShellCommand(command, err);
            }

            command = new Command("Get-CsMobilityPolicy");
            command.Parameters.Add("Identity", organizationId + plan.MobilityPolicyName);
            if (!runspaceHelper.ExecuteShellCommand(command).Any())
            {
                command = new Command("New-CsMobilityPolicy");
                command.Parameters.Add("Identity", organizationId + plan.MobilityPolicyName);
                command.Parameters.Add("EnableMobility", plan.EnableMobility);
                command.Parameters.Add("EnableOutsideVoice", plan.EnableOutsideVoice);
                runspaceHelper.ExecuteShellCommand(command, err);
            }


            return err;
        }

        /// <summary>
        /// Telephony lists dial plans and Voice lists voice policies. Each entry's Identity is
        /// returned when its Description contains name, ignoring case. A null Description counts as
        /// empty. An empty name matches every entry because IndexOf("") is 0, a null name throws,
        /// and any other LyncPolicyType returns an empty array.
        /// </summary>
        public string[] GetSkypeOnlinePolicyList(OrganizationO365Settings o365Settings, LyncPolicyType type, string name)
        {
            var list = new List<string>();

            var domain = o365Settings.TenantDefaultDomain;

            using (var runspaceHelper = new SkypeRunspaceHelper(MsolTenantAdminUserName ?? PartnerUserName,
                MsolTenantAdminPassword ?? PartnerPassword, domain))
            {
                switch (type)
                {
                    case LyncPolicyType.Telephony:
                        var cmd = new Command("Get-CsDialPlan");
                        var dpList = runspaceHelper.ExecuteShellCommand(cmd);

                        if (dpList != null && dpList.Count > 0)
                        {
                            foreach (var obj in dpList)
                            {
                                var policyName = GetPSObjectProperty(obj, "Identity").ToString();
                                // Both sides are lowered first, so the ordinal search acts as a
                                // case-insensitive contains. For example, "Main Office Plan"
                                // matches the name "office".
                                if ((((string) GetPSObjectProperty(obj, "Description")) ?? "").ToLower().IndexOf(name.ToLower(), StringComparison.Ordinal) != -1)
                                {
                                    list.Add(policyName);
                                }
                            }
                        }
                        break;

                    case LyncPolicyType.Voice:
                        var cmd2 = new Command("Get-CsVoicePolicy");
                        var vList = runspaceHelper.ExecuteShellCommand(cmd2);

                        if (vList != null && vList.Count > 0)
                        {
                            foreach (var obj in vList)
                            {
                                var policyName = GetPSObjectProperty(obj, "Identity").ToString();
                                if ((((string) GetPSObjectProperty(obj, "Description")) ?? "").ToLower().IndexOf(name.ToLower(), StringComparison.Ordinal) != -1)
                                {
                                    list.Add(policyName);
                                }
                            }
                        }

                        break;
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Opens a session for the tenant default domain and delegates to the internal lookup.
        /// Returns null when no user passes the SIP-address filter.
        /// </summary>
        public SkypeOnlineUser GetSkypeOnlineUserGeneralSettings(OrganizationO365Settings o365Settings,
            string organizationId, string userPrincipalName, string azureObjectId)
        {
            var domain = o365Settings.TenantDefaultDomain;
            SkypeOnlineUser user;
            using (var runspaceHelper = new SkypeRunspaceHelper(
                MsolTenantAdminUserName ?? PartnerUserName,
                MsolTenantAdminPassword ?? PartnerPassword, domain))
            {
                user = GetSkypeOnlineUserGeneralSettingsInternal(userPrincipalName, azureObjectId, runspaceHelper);
            }

            return user;
        }

        /// <summary>
        /// Takes the first user that passes the SIP-address filter, then reads that user's
        /// conferencing, mobility and external access policies to fill the UserPlan flags.
        /// SetSkypeOnlineUserPlan compares against these flags to decide which grants to issue.
        /// </summary>
        private static SkypeOnlineUser GetSkypeOnlineUserGeneralSettingsInternal(string userPrincipalName, string azureObjectId, SkypeRunspaceHelper runspaceHelper)
        {
            SkypeOnlineUser user;
            var cmd = new Command("Get-CsOnlineUser");
            cmd.Parameters.Add("Identity", (String.IsNullOrEmpty(azureObjectId))
                   ? userPrincipalName
                   : azureObjectId);
            var err = new List<object>();

            var users = runspaceHelper.ExecuteShellCommand(cmd, err)
                .Select(o => o.ConvertTo<SkypeOnlineUser>()).Where(
                    u =>
                        !String.IsNullOrEmpty(u.SipAddress) &&
                        !u.SipAddress.ToLower().Contains(u.ObjectId.ToString().Replace("-", "").ToLower()))
                .ToArray();

            user = users.FirstOrDefault();

            if (user != null)
            {
                // An unassigned policy is looked up as "Global", the tenant-wide default. The name
                // is written back onto the user, so callers see "Global" instead of an empty
                // value.
                if (string.IsNullOrEmpty(user.ConferencingPolicy)) user.ConferencingPolicy = "Global";

                var cmd2 = new Command("Get-CsConferencingPolicy");
                cmd2.Parameters.Add("Identity", user.ConferencingPolicy);

                var ConferencingPolicyList = runspaceHelper.ExecuteShellCommand(cmd2);

                // When the policy lookup returns nothing, the UserPlan flags keep whatever values
                // the conversion gave them. When it returns several, only the first is used.
                if (ConferencingPolicyList.Any())
                {
                    var ConferencingPolicy = ConferencingPolicyList.ConvertToList<ConferencingPolicy>().First();
                    user.UserPlan.AllowIPVideo = ConferencingPolicy.AllowIPVideo;
                }

                if (string.IsNullOrEmpty(user.MobilityPolicy)) user.MobilityPolicy = "Global";

                cmd2 = new Command("Get-CsMobilityPolicy");
                cmd2.Parameters.Add("Identity", user.MobilityPolicy);

                var MobilityPolicyList = runspaceHelper.ExecuteShellCommand(cmd2);

                if (MobilityPolicyList.Any())
                {
                    var MobilityPolicy = MobilityPolicyList.ConvertToList<MobilityPolicy>().First();
                    user.UserPlan.EnableOutsideVoice = MobilityPolicy.EnableOutsideVoice;
                    user.UserPlan.EnableMobility = MobilityPolicy.EnableMobility;
                }

                if (string.IsNullOrEmpty(user.ExternalAccessPolicy)) user.ExternalAccessPolicy = "Global";

                cmd2 = new Command("Get-CsExternalAccessPolicy");
                cmd2.Parameters.Add("Identity", user.ExternalAccessPolicy);

                var ExternalAccessPolicyList = runspaceHelper.ExecuteShellCommand(cmd2);

                if (ExternalAccessPolicyList.Any())
                {
                    var ExternalAccessPolicy = ExternalAccessPolicyList.ConvertToList<ExternalAccessPolicy>()
                        .First();
                    user.UserPlan.EnableFederationAccess = ExternalAccessPolicy.EnableFederationAccess;
                    user.UserPlan.EnableOutsideAccess = ExternalAccessPolicy.EnableOutsideAccess;
                }

                // The voice settings come straight from the user record rather than from a policy.
                // The copied voice policy is what the revert in SetSkypeOnlineUserPlan restores.
                user.UserPlan.TelephonyVoicePolicy = user.VoicePolicy;
                user.UserPlan.TelephonyDialPlanPolicy = user.DialPlan;
                user.UserPlan.EnterpriseVoiceEnabled = user.EnterpriseVoiceEnabled;
            }
            return user;
        }

        /// <summary>
        /// Reads the tenant federation settings and then replaces Domains. Blocked domains are
        /// listed first with status Blocked, followed by allowed domains with status Allowed.
        /// </summary>
        public TenantFederationSettings GetFederationSettings(OrganizationO365Settings o365Settings)
        {
            var domain = o365Settings.TenantDefaultDomain;
            using (var runspaceHelper = new SkypeRunspaceHelper(MsolTenantAdminUserName ?? PartnerUserName,
                MsolTenantAdminPassword ?? PartnerPassword, domain))
            {
                var federations = GetFederationSettingsInternal(runspaceHelper);

                federations.Domains = GetBlockedDomains(runspaceHelper).Select(s => new FederationDomain() { Domain = s, Status = DomainStatus.Blocked })
                    .Union(GetAllowedDomains(runspaceHelper).Select(s => new FederationDomain() { Domain = s, Status = DomainStatus.Allowed })).ToArray();

                return federations;
            }
        }


        #endregion
    }
}
