/*
 * Forwards Azure and Microsoft Online requests from a client to the enterprise server as SOAP
 * calls, with one awaitable method per remote operation. Each method packs its parameters into an
 * object array in declared order and hands that array, with the operation name, to InvokeTaskAsync
 * inherited from ServiceProxy, then awaits the reply. Methods with a result cast the first element
 * of the returned array to the declared type, while methods returning a plain Task ignore the
 * reply. None of these methods reads or writes fields, so they can be called in any order. All of
 * them share the same request and response namespaces and the literal, wrapped binding.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Configuration;
using System.Xml.Serialization;
using System.ServiceModel;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Virtualization;
using TalleRex.EnterpriseServer.Base.Auxiliary;
using TalleRex.EnterpriseServer.Base.OperatingSystem;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.VPS2012;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.DataCenterAutomation;
using TalleRex.EnterpriseServer.Base.Reports;
using TalleRex.EnterpriseServer.Base.WebPortal;
using TalleRex.EnterpriseServer.Base.RDS;
using TalleRex.EnterpriseServer.Base.RDS.Interfaces;
using TalleRex.EnterpriseServer.Base.ResourcesChart;
using TalleRex.Providers.Virtualization;
using TalleRex.Providers.OS;
using TalleRex.Providers.DomainLookup;
using TalleRex.Providers.DNS;
using TalleRex.Providers.DHCP;
using TalleRex.Providers.Backup;
using TalleRex.Providers.MsSql;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.DataCenterAutomation;
using TalleRex.Providers.RemoteDesktopServices;
using TalleRex.Providers.SharePoint;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.Web.Statistics;
using TalleRex.Providers.Common;
using TalleRex.Providers.DNS.Zones;
using TalleRex.Providers.VPS2012;
using TalleRex.Providers.Tape;
using TalleRex.Providers.OS.Software;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Code.SharePoint;
using TalleRexDto = TalleRex.Providers.DataCenterAutomation;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;
using System.Threading.Tasks;
using TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;

namespace TalleRex.EnterpriseServer {
    public partial class esMicrosoftOnlineServices : TalleRex.Core.Web.ServiceProxy, IesMicrosoftOnlineServicesContract {

        /// <summary>
        /// The operation name at the end of the action string matches the name passed to
        /// InvokeTaskAsync below, so any rename has to change both to keep them in step.
        /// </summary>
        [TalleRex.Core.Web.SoapDocumentMethodAsync("{0}TalleRex/enterpriseserver/GetAzureVirtualNetworks", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureVirtualNetwork[]> GetAzureVirtualNetworksAsync(int itemId, string resourceGroupName) {
            // Awaiting the task means a failed call surfaces here as the thrown exception rather
            // than as a returned value.
            object[] results = await this.InvokeTaskAsync("GetAzureVirtualNetworks", new object[] {
                        itemId,
                        resourceGroupName});
            // A cast to an array type lets a null reply through as null, but a reply of any other
            // type throws InvalidCastException.
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureVirtualNetwork[])(results[0]));
        }

        /// <summary>
        /// The create operation takes nine values and returns whatever integer the server sends
        /// back, which this proxy does not interpret.
        /// </summary>
        [TalleRex.Core.Web.SoapDocumentMethodAsync("{0}TalleRex/enterpriseserver/RunAzureADDomainServiceCreateTask", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public async System.Threading.Tasks.Task<int> RunAzureADDomainServiceCreateTaskAsync(int itemId, string azureLocation, string managedDomain, string resourceGroupName, string virtualNetworkName, string virtualNetworkAddressSpace, string domainServiceSubnetName, string domainServiceSubnetAddressRange, string workloadSubnetAddressRange) {
            // The nine values are listed in exactly the order of the method's parameters, from
            // itemId through workloadSubnetAddressRange.
            object[] results = await this.InvokeTaskAsync("RunAzureADDomainServiceCreateTask", new object[] {
                        itemId,
                        azureLocation,
                        managedDomain,
                        resourceGroupName,
                        virtualNetworkName,
                        virtualNetworkAddressSpace,
                        domainServiceSubnetName,
                        domainServiceSubnetAddressRange,
                        workloadSubnetAddressRange});
            // This unboxes to int, so a null first element throws NullReferenceException, and a
            // boxed value of another numeric type, such as a long, throws InvalidCastException.
            return ((int)(results[0]));
        }

        /// <summary>
        /// The parameter name removeVirtualNetwotkAndResourceGroup is sent exactly as spelled,
        /// alongside the item id and managed domain.
        /// </summary>
        [TalleRex.Core.Web.SoapDocumentMethodAsync("{0}TalleRex/enterpriseserver/RunAzureADDomainServiceRemoveTask", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public async System.Threading.Tasks.Task<int> RunAzureADDomainServiceRemoveTaskAsync(int itemId, string managedDomain, bool removeVirtualNetwotkAndResourceGroup) {
            // The bool is boxed into the argument array like the other values.
            object[] results = await this.InvokeTaskAsync("RunAzureADDomainServiceRemoveTask", new object[] {
                        itemId,
                        managedDomain,
                        removeVirtualNetwotkAndResourceGroup});
            // This is the same unboxing rule as the create task: the first reply element must be a
            // boxed int.
            return ((int)(results[0]));
        }

        /// <summary>
        /// This operation returns no value to the caller.
        /// </summary>
        [TalleRex.Core.Web.SoapDocumentMethodAsync("{0}TalleRex/enterpriseserver/UpdateExchangeAccountAzureObjectId", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public async System.Threading.Tasks.Task UpdateExchangeAccountAzureObjectIdAsync(int accountId, string azureObjectId) {
            // The returned array is not read, so only an exception signals a failed update.
            await this.InvokeTaskAsync("UpdateExchangeAccountAzureObjectId", new object[] {
                        accountId,
                        azureObjectId});
        }

        /// <summary>
        /// The request is identified by item id, subscription id and tenant id, and the reply is
        /// returned as a SecurityPolicy object.
        /// </summary>
        [TalleRex.Core.Web.SoapDocumentMethodAsync("{0}TalleRex/enterpriseserver/GetSecurityPolicy", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter.SecurityPolicy> GetSecurityPolicyAsync(int itemId, string subscriptionId, string tenantId) {
            object[] results = await this.InvokeTaskAsync("GetSecurityPolicy", new object[] {
                        itemId,
                        subscriptionId,
                        tenantId});
            // A null reply comes back as a null policy, so callers must check for it before use.
            return ((TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter.SecurityPolicy)(results[0]));
        }

        /// <summary>
        /// The tenant id comes last here, after the email array, which differs from the order used
        /// by GetSecurityPolicy.
        /// </summary>
        [TalleRex.Core.Web.SoapDocumentMethodAsync("{0}TalleRex/enterpriseserver/UpdateSecurityPolicySecurityContactEmails", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public async System.Threading.Tasks.Task UpdateSecurityPolicySecurityContactEmailsAsync(int itemId, string subscriptionId, string[] securityEmails, string tenantId) {
            // securityEmails travels as a single element of the argument array and is not spread
            // into separate arguments. A null array is passed on as one null element.
            await this.InvokeTaskAsync("UpdateSecurityPolicySecurityContactEmails", new object[] {
                        itemId,
                        subscriptionId,
                        securityEmails,
                        tenantId});
        }

        /// <summary>
        /// The role string is passed unchanged, and the answer is a yes-or-no value.
        /// </summary>
        [TalleRex.Core.Web.SoapDocumentMethodAsync("{0}TalleRex/enterpriseserver/IsAssignApiAppWithRoleToSubscription", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public async System.Threading.Tasks.Task<bool> IsAssignApiAppWithRoleToSubscriptionAsync(int itemId, string role) {
            object[] results = await this.InvokeTaskAsync("IsAssignApiAppWithRoleToSubscription", new object[] {
                        itemId,
                        role});
            // Unboxing to bool throws on a null first element instead of yielding false.
            return ((bool)(results[0]));
        }

        /// <summary>
        /// The enabled flag sets the account's state in either direction, and nothing is returned.
        /// </summary>
        [TalleRex.Core.Web.SoapDocumentMethodAsync("{0}TalleRex/enterpriseserver/SetO365UserEnabling", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public async System.Threading.Tasks.Task SetO365UserEnablingAsync(int itemId, int accountId, bool enabled) {
            // itemId and accountId are both ints, so swapping them in this array would still
            // compile, which is why their order must follow the parameter list.
            await this.InvokeTaskAsync("SetO365UserEnabling", new object[] {
                        itemId,
                        accountId,
                        enabled});
        }

        /// <summary>
        /// The operation name GetAzureRateCadrMetersPaged is used as it stands. The filter, paging
        /// and sort values are forwarded without any checks by this proxy, so negative or zero row
        /// counts reach the server unchanged.
        /// </summary>
        [TalleRex.Core.Web.SoapDocumentMethodAsync("{0}TalleRex/enterpriseserver/GetAzureRateCadrMetersPaged", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.MetersPaged> GetAzureRateCadrMetersPagedAsync(string filterColumn, string filterValue, string filterAdditionalExpression, int maximumRows, int startRowIndex, string sortColumn) {
            // The six values are packed as filterColumn, filterValue, filterAdditionalExpression,
            // maximumRows, startRowIndex, sortColumn, matching the parameter order.
            object[] results = await this.InvokeTaskAsync("GetAzureRateCadrMetersPaged", new object[] {
                        filterColumn,
                        filterValue,
                        filterAdditionalExpression,
                        maximumRows,
                        startRowIndex,
                        sortColumn});
            // The whole page object is returned as received. Any totals or row lists inside it are
            // not examined here.
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.MetersPaged)(results[0]));
        }

        /// <summary>
        /// This is the only method here whose key is a long. The operation name
        /// GetAzureRateCardMeteRates is used as it stands.
        /// </summary>
        [TalleRex.Core.Web.SoapDocumentMethodAsync("{0}TalleRex/enterpriseserver/GetAzureRateCardMeteRates", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.Rate[]> GetAzureRateCardMeteRatesAsync(long meterId) {
            // The meter id is boxed as a long, not narrowed to an int.
            object[] results = await this.InvokeTaskAsync("GetAzureRateCardMeteRates", new object[] {
                        meterId});
            // Like the other array results, a null reply stays null and is not replaced by an
            // empty array.
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.Rate[])(results[0]));
        }

        /// <summary>
        /// This operation takes no parameters and returns every rate card the server reports.
        /// </summary>
        [TalleRex.Core.Web.SoapDocumentMethodAsync("{0}TalleRex/enterpriseserver/GetAzureRateCards", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.RateCard[]> GetAzureRateCardsAsync() {
            // An empty argument array is passed rather than null, to represent an operation with
            // no parameters.
            object[] results = await this.InvokeTaskAsync("GetAzureRateCards", new object[0]);
            // Indexing element zero assumes the reply array has at least one element. An empty
            // reply would throw IndexOutOfRangeException, and the same holds for every method here
            // that reads results[0].
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.RateCard[])(results[0]));
        }

        /// <summary>
        /// The date is given as three separate integers, and this proxy does not validate them; for
        /// example, billingMonth 2 with currentDay 31 is sent as is.
        /// </summary>
        [TalleRex.Core.Web.SoapDocumentMethodAsync("{0}TalleRex/enterpriseserver/GetAzureBurnRateData", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Azure.BurnRateData> GetAzureBurnRateDataAsync(int organizationItemId, int billingYear, int billingMonth, int currentDay, bool isSystemLevelMode, string[] resourceGroups) {
            // isSystemLevelMode and resourceGroups are appended after the date parts, in parameter
            // order.
            object[] results = await this.InvokeTaskAsync("GetAzureBurnRateData", new object[] {
                        organizationItemId,
                        billingYear,
                        billingMonth,
                        currentDay,
                        isSystemLevelMode,
                        resourceGroups});
            // The burn-rate data is returned as the server built it, with no adjustment on the
            // client side.
            return ((TalleRex.EnterpriseServer.Base.Azure.BurnRateData)(results[0]));
        }

        /// <summary>
        /// This method takes both a single resourceGroup string and a resourceGroups array, and
        /// each is sent as its own argument.
        /// </summary>
        [TalleRex.Core.Web.SoapDocumentMethodAsync("{0}TalleRex/enterpriseserver/GetOrganizationAzureChartData", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.ResourcesChart.AzureResourcesDataChart> GetOrganizationAzureChartDataAsync(int organizationItemId, int billingYear, int billingMonth, int currentDay, string resourceCategory, string resourceGroup, bool isSystemLevelMode, string[] resourceGroups) {
            // The eight values keep parameter order: organization item, year, month, day,
            // category, group, mode flag and then the group array.
            object[] results = await this.InvokeTaskAsync("GetOrganizationAzureChartData", new object[] {
                        organizationItemId,
                        billingYear,
                        billingMonth,
                        currentDay,
                        resourceCategory,
                        resourceGroup,
                        isSystemLevelMode,
                        resourceGroups});
            // A reply of a different chart type throws InvalidCastException at this cast.
            return ((TalleRex.EnterpriseServer.Base.ResourcesChart.AzureResourcesDataChart)(results[0]));
        }
    }
}
