namespace TalleRex.EnterpriseServer.Client
{
    // The shorter call forms the portal's modules and Web API controllers use: they post the same request as the full
    // form, with the list or flag they leave out sent as null (the server reads null as "no filter").

    public partial class esMicrosoftOnlineServices
    {
        public TalleRex.EnterpriseServer.Base.ResourcesChart.AzureResourcesDataChart GetAzureCostByResourcesData(int organizationItemId, int billingYear, int billingMonth, int currentDay, string resourceCategory, string resourceGroup, bool isSystemLevelMode, string[] resourceGroups)
            => GetAzureCostByResourcesData(organizationItemId, billingYear, billingMonth, currentDay, resourceCategory, resourceGroup, isSystemLevelMode, resourceGroups, null);

        public TalleRex.EnterpriseServer.Base.Azure.BurnRateData GetAzureBurnRateData(int organizationItemId, int billingYear, int billingMonth, int currentDay, bool isSystemLevelMode, string[] resourceGroups)
            => GetAzureBurnRateData(organizationItemId, billingYear, billingMonth, currentDay, isSystemLevelMode, resourceGroups, null);

        public TalleRex.EnterpriseServer.Base.Azure.PerDayStackData GetAzurePerDayPerResourceData(int organizationItemId, int billingYear, int billingMonth, int currentDay, bool isAdminReport, string[] resourceGroups)
            => GetAzurePerDayPerResourceData(organizationItemId, billingYear, billingMonth, currentDay, isAdminReport, resourceGroups, null);
    }

    public partial class esEcommerce
    {
        public TalleRex.EnterpriseServer.Base.Ecommerce.Product[] GetCustomerProducts(int userId, bool isAddon)
            => GetCustomerProducts(userId, isAddon, null);
    }
}
