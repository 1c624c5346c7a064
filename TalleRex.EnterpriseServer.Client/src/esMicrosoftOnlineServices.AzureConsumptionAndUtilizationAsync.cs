using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Threading.Tasks;
using System.Web.Services.Protocols;
using TalleRex.Core.Web;
using System.Runtime.CompilerServices;

namespace TalleRex.EnterpriseServer
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name = "esMicrosoftOnlineServicesSoap", Namespace = "http://smbsaas/TalleRex/enterpriseserver/")]
    [System.ComponentModel.ToolboxItem(false)]
    [SecurityPolicy("ServerPolicy")]
    public partial class esMicrosoftOnlineServices : ServiceProxy, IesMicrosoftOnlineServicesContract
    {
        public async Task<Base.ResourcesChart.AzureResourcesDataChart> GetAzureCostByResourcesDataAsync(int organizationItemId, int billingYear, int billingMonth, int currentDay, string resourceCategory, string resourceGroup, bool isSystemLevelMode, string[] resourceGroups)
        {
            object[] results = await this.InvokeTaskAsync("GetAzureCostByResourcesData", organizationItemId, billingYear, billingMonth, currentDay, resourceCategory, resourceGroup, isSystemLevelMode, resourceGroups);
            return ((Base.ResourcesChart.AzureResourcesDataChart)(results[0]));
        }

        public async Task SetMinAzureBillingDateAsync(int packageId, System.DateTime minAzureBillingDate)
        {
            await this.InvokeTaskAsync("SetMinAzureBillingDate", packageId, minAzureBillingDate);
        }

        public async Task GenerateConsumptionReportFileAsync(int itemId, int packageId, string directory, string file, int billingYear, int billingMonth, bool isAdminFormat)
        {
            await this.InvokeTaskAsync("GenerateConsumptionReportFile", itemId, packageId, directory, file, billingYear, billingMonth, isAdminFormat);
        }

        public async Task<byte[]> GenerateConsumptionReportDataAsync(int itemId, int packageId, int billingYear, int billingMonth, bool isAdminFormat)
        {
            object[] results = await this.InvokeTaskAsync("GenerateConsumptionReportData", itemId, packageId, billingYear, billingMonth, isAdminFormat);
            return ((byte[])(results[0]));
        }

        public async Task<Base.Azure.PerDayStackData> GetAzurePerDayPerOrganizationDataAsync(int billingYear, int billingMonth, int currentDay)
        {
            object[] results = await this.InvokeTaskAsync("GetAzurePerDayPerOrganizationData", billingYear, billingMonth, currentDay);
            return ((Base.Azure.PerDayStackData)(results[0]));
        }

        public async Task<Base.Azure.PerDayStackData> GetAzurePerDayPerResourceDataAsync(int organizationItemId, int billingYear, int billingMonth, int currentDay, bool isAdminReport, string[] resourceGroups)
        {
            object[] results = await this.InvokeTaskAsync("GetAzurePerDayPerResourceData", organizationItemId, billingYear, billingMonth, currentDay, isAdminReport, resourceGroups);
            return ((Base.Azure.PerDayStackData)(results[0]));
        }

        public async Task<Base.Azure.ConsumedReport> GetAzureConsumedReportAsync(int billingYear, int billingMonth, int organizationItemId)
        {
            object[] results = await this.InvokeTaskAsync("GetAzureConsumedReport", billingYear, billingMonth, organizationItemId);
            return ((Base.Azure.ConsumedReport)(results[0]));
        }

        public async Task<TalleRex.Providers.Common.ResultObject> SyncAzureCustomerBudgetAsync(int itemId)
        {
            object[] results = await this.InvokeTaskAsync("SyncAzureCustomerBudget", itemId);
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }

        public async Task<TalleRex.Providers.Common.ResultObject> SynchronizeAadUsersAdditionalAttributesAsync(int itemId, int accountId)
        {
            object[] results = await this.InvokeTaskAsync("SynchronizeAadUsersAdditionalAttributes", itemId, accountId);
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }

        public async Task<TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.AzureProductUpgradesEligibility> CheckAzureProductUpgradeEligibilityAsync(int itemId)
        {
            object[] results = await this.InvokeTaskAsync("CheckAzureProductUpgradeEligibility", itemId);
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.AzureProductUpgradesEligibility)(results[0]));
        }

        public async Task<int> RunAzureTransitionToAzurePlanTaskAsync(int itemId)
        {
            object[] results = await this.InvokeTaskAsync("RunAzureTransitionToAzurePlanTask", itemId);
            return ((int)(results[0]));
        }

        public async Task<System.Nullable<System.DateTime>> GetAzureUtilizationRecordsLastTimeAsync(int itemId)
        {
            object[] results = await this.InvokeTaskAsync("GetAzureUtilizationRecordsLastTime", itemId);
            return ((System.Nullable<System.DateTime>)(results[0]));
        }

        public async Task<bool> AreSubscriptionAzureUtilizationRecordsExistAsync(int itemId, string subscriptionId)
        {
            object[] results = await this.InvokeTaskAsync("AreSubscriptionAzureUtilizationRecordsExist", itemId, subscriptionId);
            return ((bool)(results[0]));
        }
    }
}
