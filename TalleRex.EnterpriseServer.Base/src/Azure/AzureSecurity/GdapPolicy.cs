/*
 * Resolves GDAP relationship values (role definitions, access assignments, admin agents group,
 * duration and partner name) from a user's settings. The settings constructor turns a JSON array
 * of policies into AllPolicies. Each property getter then falls back in turn from an explicitly
 * set value to the default policy, then the first policy, then a standalone setting, then a fixed
 * default. Each getter caches its first non-null result through ??=, so once a property has been
 * read, later changes to AllPolicies or the settings are not seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Users;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Base.Azure.AzureSecurity
{
    public class GdapPolicy
    {
        /// <summary>
        /// Null for policies built with the parameterless constructor, including every entry of
        /// AllPolicies, so their getters skip the settings step.
        /// </summary>
        private readonly UserSettings _userSetting;
        private string[] _roleDefinitionsIds;
        private List<GdapAccessAssignment> _accessAssignments;
        private string _adminAgentsGroupId;
        private int? _duration;
        private string _partnerName;

        public GdapPolicy[] AllPolicies { get; set; } = [];

        public GdapPolicy()
        {
        }

        /// <summary>
        /// Constructor specifically for User Settings policies
        /// </summary>
        public GdapPolicy(UserSettings userSetting)
        {
            _userSetting = userSetting;

            var policiesJson = userSetting[UserSettings.AZURE_GDAP_POLICY_VALUE];
            // With no policy JSON, AllPolicies stays empty and every getter resolves from the
            // standalone settings or the fixed defaults.
            if (string.IsNullOrEmpty(policiesJson))
                return;

            var simplePolicies = JsonConvert.DeserializeObject<GdapPolicySimple[]>(policiesJson);
            // One admin agents group id from settings is copied into every parsed policy.
            var adminAgentsGroupId = userSetting[UserSettings.AZURE_GDAP_ADMIN_AGENTS_GROUP_ID];

            AllPolicies = simplePolicies.Select(p => new GdapPolicy
            {
                AdminAgentsGroupId = adminAgentsGroupId,
                RoleDefinitionsIds = p.RoleDefinitionsIds,
                AccessAssignments = p.AccessAssignments,
                Duration = p.Duration,
                PartnerName = p.PartnerName,
                PolicyName = p.PolicyName,
                IsDefault = p.IsDefault
            }).ToArray();
        }

        public string[] RoleDefinitionsIds
        {
            // A parsed policy whose JSON omitted role ids still returns an empty array from its
            // own getter, not null. The chain therefore stops at that policy instead of reaching
            // the settings value.
            get => _roleDefinitionsIds ??=
                AllPolicies.FirstOrDefault(p => p.IsDefault)?.RoleDefinitionsIds ??
                AllPolicies.FirstOrDefault()?.RoleDefinitionsIds ??
                JsonConvert.DeserializeObject<string[]>(_userSetting?[UserSettings.AZURE_GDAP_ROLE_DEFINITIONS_IDS] ?? "[]");
            set => _roleDefinitionsIds = value;
        }

        public List<GdapAccessAssignment> AccessAssignments
        {
            get => _accessAssignments ??=
                AllPolicies.FirstOrDefault(p => p.IsDefault)?.AccessAssignments ??
                AllPolicies.FirstOrDefault()?.AccessAssignments ??
                JsonConvert.DeserializeObject<List<GdapAccessAssignment>>(_userSetting?[UserSettings.AZURE_GDAP_ACCESS_ASSIGNMEENTS] ?? "[]");
            set => _accessAssignments = value;
        }

        public string AdminAgentsGroupId
        {
            // The settings value wins over the access assignment named AdminAgents, and that name
            // match is exact and case-sensitive.
            get => _adminAgentsGroupId ??=
                (_userSetting?[UserSettings.AZURE_GDAP_ADMIN_AGENTS_GROUP_ID] ??
                 AccessAssignments.Find(a=>a.SecurityGroupName == "AdminAgents")?.SecurityGroupId);
            set => _adminAgentsGroupId = value;
        }

        public int Duration
        {
            // Example: with no policies and no duration setting, Convert.ToInt32("730") gives 730.
            // A non-numeric setting makes Convert.ToInt32 throw FormatException.
            get =>
                _duration ??= AllPolicies.FirstOrDefault(p => p.IsDefault)?.Duration ??
                              AllPolicies.FirstOrDefault()?.Duration ??
                              Convert.ToInt32(_userSetting?[UserSettings.AZURE_GDAP_RELATIONSHIP_DURATION] ?? "730");
            set => _duration = value;
        }

        public string PartnerName
        {
            get => _partnerName ??=
                AllPolicies.FirstOrDefault(p => p.IsDefault)?.PartnerName ??
                AllPolicies.FirstOrDefault()?.PartnerName ??
                _userSetting?[UserSettings.AZURE_GDAP_PARTNER_NAME] ??
                "Sytera";
            set => _partnerName = value;
        }

        public bool IsDefault { get; set; }
        public string PolicyName { get; set; }
    }

    public class GdapAccessAssignment
    {
        public string SecurityGroupId { get; set; }
        public string SecurityGroupName { get; set; }
        public string[] RoleDefinitionsIds { get; set; } = [];
    }

    public class GdapPolicySimple
    {
        public string[] RoleDefinitionsIds { get; set; }
        public List<GdapAccessAssignment> AccessAssignments { get; set; }
        public int Duration { get; set; }
        public string PartnerName { get; set; }
        public string PolicyName { get; set; }
        public bool IsDefault { get; set; }
    }
}
