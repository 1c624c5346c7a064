using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Web;
using System.Web.Services;
using System.Xml.Serialization;
using System.ServiceModel;
using System.Threading.Tasks;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.OCS;
using TalleRex.Providers.Lync;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Common;
using TalleRex.Providers.OS;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Summary description for esMicrosoftOnlineServices
    /// </summary>
    [WebServiceBinding(Name = "esMicrosoftOnlineServicesSoap", Namespace = "http://smbsaas/TalleRex/enterpriseserver/")]
    [Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    [GeneratedCode("TalleRex", "2.0.0.2586")]
    [ToolboxItem(false)]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
	public partial class esMicrosoftOnlineServices : Core.Web.ServiceProxy, IesMicrosoftOnlineServicesContract
	{
        public async Task<ResultObject> UpdateO365UserAttributes(OrganizationUser orgUser, int itemId, int accountId, string managerAccountName)
        {
            return (ResultObject)(await InvokeTaskAsync("UpdateO365UserAttributes", orgUser, itemId, accountId, managerAccountName))[0];
        }

        public async Task<ResultObject> UpdateAzureADUserMobilePhone(int itemId, int accountId, string mobilePhone)
        {
            return (ResultObject)(await InvokeTaskAsync("UpdateAzureADUserMobilePhone", itemId, accountId, mobilePhone))[0];
        }

        public async Task<ResultObject> ChangeUserO365License(O365UserLicense licenseToAdd, int licenseToRemoveId)
        {
            return (ResultObject)(await InvokeTaskAsync("ChangeUserO365License", licenseToAdd, licenseToRemoveId))[0];
        }

        public async Task StartSetFullQuotaTask(int packageId)
        {
            await InvokeTaskAsync("StartSetFullQuotaTask", packageId);
        }

        public async Task<ResultObject> UpdateUserO365Licenses(int itemId, int accountId, O365UserLicense[] licenses)
        {
            return (ResultObject)(await InvokeTaskAsync("UpdateUserO365Licenses", itemId, accountId, licenses))[0];
        }

        public async Task<ResultObject> SyncUserO365Licenses(int itemId, int accountId)
        {
            return (ResultObject)(await InvokeTaskAsync("SyncUserO365Licenses", itemId, accountId))[0];
        }

        public async Task<O365UserLicense[]> GetLocalO365UserLicenses(int itemId, int accountId)
        {
            return (O365UserLicense[])(await InvokeTaskAsync("GetLocalO365UserLicenses", itemId, accountId))[0];
        }

        public async Task<O365UserLicense[]> GetRemoteO365UserLicenses(int itemId, int accountId)
        {
            return (O365UserLicense[])(await InvokeTaskAsync("GetRemoteO365UserLicenses", itemId, accountId))[0];
        }

        public async Task<O365UserLicense[]> GetRemoteO365UserLicensesByUpn(int itemId, string userPrincipalName)
        {
            return (O365UserLicense[])(await InvokeTaskAsync("GetRemoteO365UserLicensesByUpn", itemId, userPrincipalName))[0];
        }

        public async Task SetUserO365Roles(int itemId, int accountId, O365UserRoles roles)
        {
            await InvokeTaskAsync("SetUserO365Roles", itemId, accountId, roles);
        }

        public async Task<O365UserRoles> GetUserO365Roles(int itemId, int accountId)
        {
            return (O365UserRoles)(await InvokeTaskAsync("GetUserO365Roles", itemId, accountId))[0];
        }

        public async Task<O365UserRolesResult> SyncUserO365Roles(int itemId, int accountId)
        {
            return (O365UserRolesResult)(await InvokeTaskAsync("SyncUserO365Roles", itemId, accountId))[0];
        }

        public async Task<ExchangeAccount[]> GetUnlinkedOcsEUsersAsync(int itemId)
        {
            return (ExchangeAccount[])(await InvokeTaskAsync("GetUnlinkedOcsEUsers", itemId))[0];
        }
	}
}
