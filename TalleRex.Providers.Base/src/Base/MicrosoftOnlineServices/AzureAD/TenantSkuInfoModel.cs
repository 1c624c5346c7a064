namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    /// <summary>
    /// Licence flags for a tenant. The constants are the service plan ids matched by
    /// FromAssignedPlans.
    /// </summary>
    public class TenantSkuInfoModel : GeneralApiErrorModel
    {
        /// <summary>
        /// Azure AD Basic service plan id
        /// </summary>
        public const string AadBasicServicePlanId = "c4da7f8a-5ee2-4c99-a7e1-87d2df57f6fe";

        /// <summary>
        /// Azure AD Basic education service plan id
        /// </summary>
        public const string AadBasicEduServicePlanId = "1d0f309f-fdf9-4b2a-9ae7-9c48b91f1426";

        /// <summary>
        /// Azure AD Plan 1 service plan id
        /// </summary>
        public const string AadPremiumServicePlanId = "41781fb2-bc02-4b7c-bd55-b576c07bb09d";

        /// <summary>
        /// Azure AD Plan 2 service plan id
        /// </summary>
        public const string AadPremiumP2ServicePlanId = "eec0eb4f-6444-4f95-aba0-50c24d67f998";

        public TenantSkuInfoModel()
        {
            this.HasErrors = false;
        }

        /// <summary>
        /// Builds the license flags from a tenant's assigned service plans. Only plans that are usable
        /// (Enabled or Warning) are taken into account, and service plan ids are matched
        /// instead of relying on SKU part number names.
        /// </summary>
        public static TenantSkuInfoModel FromAssignedPlans(IEnumerable<AssignedServicePlan> plans)
        {
            // Null plans, null entries, empty ids and unusable statuses are all dropped. Ids are
            // trimmed and compared case-insensitively, so duplicates collapse.
            HashSet<string> servicePlanIds = new HashSet<string>(
                (plans ?? Enumerable.Empty<AssignedServicePlan>())
                    .Where(p => p != null && !string.IsNullOrEmpty(p.ServicePlanId) && IsUsable(p.CapabilityStatus))
                    .Select(p => p.ServicePlanId.Trim()),
                StringComparer.OrdinalIgnoreCase);

            // Only the five Aad flags are set here. Unauthorized, AadSmb and the Enterprise flags
            // stay false.
            return new TenantSkuInfoModel
            {
                AadBasic = servicePlanIds.Contains(AadBasicServicePlanId),
                AadBasicEdu = servicePlanIds.Contains(AadBasicEduServicePlanId),
                AadPremium = servicePlanIds.Contains(AadPremiumServicePlanId),
                AadPremiumP2 = servicePlanIds.Contains(AadPremiumP2ServicePlanId),
                AadPremiumBasic = servicePlanIds.Contains(AadBasicServicePlanId),
            };
        }

        /// <summary>
        /// Status comparison ignores case. A null status is never usable.
        /// </summary>
        private static bool IsUsable(string capabilityStatus)
        {
            return string.Equals(capabilityStatus, "Enabled", StringComparison.OrdinalIgnoreCase)
                || string.Equals(capabilityStatus, "Warning", StringComparison.OrdinalIgnoreCase);
        }

        public bool Unauthorized { get; set; }

        public bool AadPremiumBasic { get; set; }

        public bool AadPremium { get; set; }

        public bool AadPremiumP2 { get; set; }

        public bool AadBasic { get; set; }

        public bool AadBasicEdu { get; set; }

        public bool AadSmb { get; set; }

        public bool EnterprisePackE3 { get; set; }

        public bool EnterprisePremiumE5 { get; set; }
    }
}
