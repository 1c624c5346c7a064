using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Web.Services;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Core.Web;
using TalleRex.Providers.Ecommerce;

namespace TalleRex.EnterpriseServer
{
    [DesignerCategory("code")]
    [ToolboxItem(false)]
    [WebServiceBinding(Name = "esEcommerceSoap",
        Namespace = "http://elvilio/TalleRex/enterpriseserver")]
    [DebuggerStepThrough]
    [GeneratedCode("TalleRex", "2.0.0.2586")]
    [SecurityPolicyAttribute("ServerPolicy")]
    public class esEcommerce : ServiceProxy, IesEcommerceContract
    {

        /// <remarks/>
        public async Task<int[]> GetHostingPlanIdsWithEnabledBooleanQuotaAsync(string quotaName)
        {
            object[] results = await this.InvokeTaskAsync("GetHostingPlanIdsWithEnabledBooleanQuota", new object[] {
                quotaName});
            return ((int[])(results[0]));
        }

        //
        // CustomerProfile
        //
        public async Task CreateCustomerProfileAsync(CustomerProfile customerProfile, string existingId)
        {
            await this.InvokeTaskAsync("CreateCustomerProfile", new object[] {
                customerProfile, existingId});
        }

        public async Task UpdateCustomerProfileAsync(CustomerProfile customerProfile)
        {
            await this.InvokeTaskAsync("UpdateCustomerProfile", new object[] {
                customerProfile});
        }

        /// <remarks/>
        public async Task DeleteCustomerProfileAsync(int userid)
        {
            await this.InvokeTaskAsync("DeleteCustomerProfile", new object[] {
                userid});
        }

        /// <remarks/>
        public async Task<CustomerProfile> GetCustomerProfileAsync(int userId)
        {
            object[] results = await this.InvokeTaskAsync("GetCustomerProfile", new object[] {
                userId});
            return ((CustomerProfile)(results[0]));
        }
        /// <remarks/>
        public async Task<CustomerProfile[]> GetFreeCustomerProfilesAsync(int userId)
        {
            object[] results = await this.InvokeTaskAsync("GetFreeCustomerProfiles", new object[] {
                userId});
            return ((CustomerProfile[])(results[0]));
        }
        /// <remarks/>
        public async Task<bool> AllowUpdateCustomerProfileAsync(int userId)
        {
            object[] results = await this.InvokeTaskAsync("AllowUpdateCustomerProfile", new object[] {
                userId});
            return ((bool)(results[0]));
        }
        /// <remarks/>
        public async Task<bool> IsEcommerceCustomerAsync(int userId)
        {
            object[] results = await this.InvokeTaskAsync("IsEcommerceCustomer", new object[] {
                userId});
            return ((bool)(results[0]));
        }

        //
        // ProductCategory
        //
        /// <remarks/>
        public async Task CreateEcProductCategoryAsync(ProductCategory category)
        {
            await this.InvokeTaskAsync("CreateEcProductCategory", new object[] {
                category});
        }
        /// <remarks/>
        public async Task UpdateEcProductCategoryAsync(ProductCategory category)
        {
            await this.InvokeTaskAsync("UpdateEcProductCategory", new object[] {
                category});
        }

        /// <remarks/>
        public async Task DeleteEcProductCategoryAsync(int id)
        {
            await this.InvokeTaskAsync("DeleteEcProductCategory", new object[] {
                id});
        }

        /// <remarks/>
        public async Task<ProductCategory> GetEcProductCategoryAsync(int id)
        {
            object[] results = await this.InvokeTaskAsync("GetEcProductCategory", new object[] {
                id});
            return ((ProductCategory)(results[0]));
        }
        /// <remarks/>
        public async Task<ProductCategory[]> GetEcProductCategoriesAsync(int userId)
        {
            object[] results = await this.InvokeTaskAsync("GetEcProductCategories", new object[] {
                userId});
            return ((ProductCategory[])(results[0]));

        }
    }
}
