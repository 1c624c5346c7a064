namespace TalleRex.Providers.MicrosoftOnline
{
    #region

    using TalleRex.Core.Web;
    using TalleRex.Providers.Common;
    using TalleRex.Providers.MicrosoftOnlineServices;
    using TalleRex.Providers.MicrosoftOnlineServices.Office365;
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using System.Web.Services;

    #endregion

    [SecurityPolicy("ServerPolicy")]
[GeneratedCode("TalleRex", "2.0.0.2586")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[WebServiceBinding(Name = "MicrosoftOnlineServicesSoap", Namespace = "http://elvilio/TalleRex/server/")]
[ToolboxItem(false)]
public partial class MicrosoftOnlineServices : HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract
    {
        public async Task<string[]> GetAllTenantUsers(string tenantId)
        {
            object[] results = await this.InvokeTaskAsync("GetAllTenantUsers", new object[] { tenantId });
            return (((string[])(results[0])));
        }

        public async Task<bool> FileExists(FileNameContainer filePath)
        {
            object[] results = await this.InvokeTaskAsync("FileExists", new object[] { filePath});
            return (((bool)(results[0])));
        }

        public async Task FileCreate(FileNameContainer filePath)
        {
            await this.InvokeTaskAsync("FileCreate", new object[] { filePath});
        }

        public async Task FileDelete(FileNameContainer filePath)
        {
            await this.InvokeTaskAsync("FileDelete", new object[] { filePath});
        }

        public async Task<bool> FilesExists(string folderName, string pattern)
        {
            object[] results = await this.InvokeTaskAsync("FilesExists", new object[] { folderName, pattern });
            return (((bool)(results[0])));
        }

        public async Task<string[]> GetFiles(string folderName, string pattern)
        {
            object[] results = await this.InvokeTaskAsync("GetFiles", new object[] { folderName, pattern });
            return (((string[])(results[0])));
        }

        public async Task<MSCloudAgreement[]> GetCustomerAgreements(string customerId)
        {
            object[] results = await this.InvokeTaskAsync("GetCustomerAgreements", new object[] { customerId });
            return (((MSCloudAgreement[])(results[0])));
        }

        public async Task<bool> CheckCustomerAgreementsExistanse(string customerId)
        {
            object[] results = await this.InvokeTaskAsync("CheckCustomerAgreementsExistanse", new object[] { customerId });
            return ((bool)(results[0]));
        }

        public async Task CreateCustomerAgreement(string customerId, string firstName, string lastName, string email, string phoneNumber, DateTime dateAgreedUtc)
        {
            await this.InvokeTaskAsync("CreateCustomerAgreement", new object[] { customerId, firstName, lastName, email, phoneNumber, dateAgreedUtc });
        }

        public async Task<BoolResult> CustomerExist(Guid tenantId)
        {
            object[] results = await this.InvokeTaskAsync("CustomerExist", new object[] { tenantId });
            return (((BoolResult)(results[0])));
        }

        public async Task<BoolResult> IsAllowedDelegateAccessForCustomer(Guid tenantId)
        {
            object[] results = await this.InvokeTaskAsync("IsAllowedDelegateAccessForCustomer", new object[] { tenantId });
            return (((BoolResult)(results[0])));
        }

        public async Task<O365Profile> GetProfileByTenantId(Guid tenantId)
        {
            object[] results = await this.InvokeTaskAsync("GetProfileByTenantId", new object[] { tenantId });
            return (((O365Profile)(results[0])));
        }

        [SecurityPolicy("ServerPolicy", Impersonation = true)]
        public async Task<decimal> CalculateSumCosts(Guid tenantId)
        {
            object[] results = await this.InvokeTaskAsync("CalculateSumCosts", new object[] { tenantId });
            return (((decimal)(results[0])));
        }

        [SecurityPolicy("ServerPolicy", Impersonation = true)]
        public async Task SetCustomerBudget(Guid tenantId, decimal budget)
        {
            await this.InvokeTaskAsync("SetCustomerBudget", new object[] { tenantId, budget });
        }
    }
}
