/*
 * Sends asynchronous SOAP calls that list, create, update and remove dynamic distribution groups,
 * and that read or write each group's mail tip, delivery management, delegation and message
 * approval settings. Every method follows the same path: it puts the credentials and one more
 * argument into a two-element object array, awaits the inherited InvokeTaskAsync with an operation
 * name, and casts the first element of the returned array to its own result type. The methods keep
 * no state of their own, and no call order between them is required.
 */
namespace TalleRex.Providers.MicrosoftOnline {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using TalleRex.Core.Web;
    using TalleRex.Providers.Base;
    using TalleRex.Providers.ExchangeOnlineServices;
    
    
    public partial class MicrosoftOnlineServices : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {
        
        /// <summary>
        /// Fetches the groups for the given identity. The SoapDocumentMethod attribute maps this
        /// call to the GetExchangeOnlineDynamicDistributionGroups operation with literal, wrapped
        /// encoding. Under that encoding the request body is one element with the operation's name,
        /// in the given namespace, and the parameters are its children.
        /// </summary>
        [TalleRex.Core.Web.FaultExceptionAttribute(typeof(Core.Faults.ControlServiceFault))]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("GetExchangeOnlineDynamicDistributionGroups", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public async System.Threading.Tasks.Task<ExchangeOnlineDynamicDistributionGroup[]> GetExchangeOnlineDynamicDistributionGroupsAsync(ExchangeOnlineCredentials credentials, string identity) {
            // The arguments are placed by position: credentials at index 0 and the second argument
            // at index 1, in the same order as the method's parameters. Swapping them would send
            // each value under the wrong parameter.
            object[] vm = new object[2];
            vm[0] = credentials;
            vm[1] = identity;
            // The operation name passed here must match the name in the SoapDocumentMethod
            // attribute above. The awaited array holds the decoded response, with the return value
            // at index 0.
            object[] results = await this.InvokeTaskAsync("GetExchangeOnlineDynamicDistributionGroups", vm);
            // Casting to an array type lets a null result through as null, so callers should
            // handle a null array as well as an empty one.
            return ((ExchangeOnlineDynamicDistributionGroup[])(results[0]));
        }
        
        /// <summary>
        /// Sends a whole group object to the CreateExchangeOnlineDynamicDistributionGroup operation
        /// and returns the string that the service puts first in its response.
        /// </summary>
        [TalleRex.Core.Web.FaultExceptionAttribute(typeof(Core.Faults.ControlServiceFault))]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("CreateExchangeOnlineDynamicDistributionGroup", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public async System.Threading.Tasks.Task<string> CreateExchangeOnlineDynamicDistributionGroupAsync(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroup group) {
            object[] vm = new object[2];
            vm[0] = credentials;
            vm[1] = group;
            object[] results = await this.InvokeTaskAsync("CreateExchangeOnlineDynamicDistributionGroup", vm);
            // Casting to string turns a null first element into a null return, not an exception.
            // Callers that use the result as an identity should check for null first.
            return ((string)(results[0]));
        }

        /// <summary>
        /// Sends the full group object to the update operation and returns the service's bool. The
        /// group goes at index 1, where the identity string goes in the get and remove calls.
        /// </summary>
        [TalleRex.Core.Web.FaultExceptionAttribute(typeof(Core.Faults.ControlServiceFault))]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("UpdateExchangeOnlineDynamicDistributionGroup", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public async System.Threading.Tasks.Task<bool> UpdateExchangeOnlineDynamicDistributionGroupAsync(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroup group) {
            object[] vm = new object[2];
            vm[0] = credentials;
            vm[1] = group;
            object[] results = await this.InvokeTaskAsync("UpdateExchangeOnlineDynamicDistributionGroup", vm);
            // Unboxing to bool throws NullReferenceException when results[0] is null and
            // InvalidCastException when it holds another type. A missing return value therefore
            // shows up as an exception, not as false.
            return ((bool)(results[0]));
        }

        /// <summary>
        /// Removes the group named by identity. It uses the same credentials-then-identity layout
        /// as the get calls, and the result is a bool unboxed in the same way as the update call.
        /// </summary>
        [TalleRex.Core.Web.FaultExceptionAttribute(typeof(Core.Faults.ControlServiceFault))]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("RemoveExchangeOnlineDynamicDistributionGroup", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public async System.Threading.Tasks.Task<bool> RemoveExchangeOnlineDynamicDistributionGroupAsync(ExchangeOnlineCredentials credentials, string identity) {
            object[] vm = new object[2];
            vm[0] = credentials;
            vm[1] = identity;
            object[] results = await this.InvokeTaskAsync("RemoveExchangeOnlineDynamicDistributionGroup", vm);
            // Like every bool-returning method here, this unboxes the first response value, so a
            // null there throws instead of reading as false.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Reads a group's mail tip settings by identity. The object it returns has the same type
        /// that UpdateDynamicDistributionGroupMailTipAsync takes, so a caller can read, change and
        /// send back the same instance.
        /// </summary>
        [TalleRex.Core.Web.FaultExceptionAttribute(typeof(Core.Faults.ControlServiceFault))]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("GetDynamicDistributionGroupMailTip", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public async System.Threading.Tasks.Task<ExchangeOnlineDynamicDistributionGroupMailTip> GetDynamicDistributionGroupMailTipAsync(ExchangeOnlineCredentials credentials, string identity) {
            object[] vm = new object[2];
            vm[0] = credentials;
            vm[1] = identity;
            object[] results = await this.InvokeTaskAsync("GetDynamicDistributionGroupMailTip", vm);
            // A null first element comes back as a null settings object. Code that passes the
            // result straight to the matching update call should check for null first.
            return ((ExchangeOnlineDynamicDistributionGroupMailTip)(results[0]));
        }

        /// <summary>
        /// Writes mail tip settings. The parameter is named group, but it has the mail tip type,
        /// and that object is what goes at index 1.
        /// </summary>
        [TalleRex.Core.Web.FaultExceptionAttribute(typeof(Core.Faults.ControlServiceFault))]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("UpdateDynamicDistributionGroupMailTip", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public async System.Threading.Tasks.Task<bool> UpdateDynamicDistributionGroupMailTipAsync(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupMailTip group) {
            object[] vm = new object[2];
            vm[0] = credentials;
            vm[1] = group;
            object[] results = await this.InvokeTaskAsync("UpdateDynamicDistributionGroupMailTip", vm);
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Reads delivery management settings by identity. It pairs with
        /// UpdateDynamicDistributionGroupDeliveryManagementAsync, which takes the same type back.
        /// </summary>
        [TalleRex.Core.Web.FaultExceptionAttribute(typeof(Core.Faults.ControlServiceFault))]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("GetDynamicDistributionGroupDeliveryManagement", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public async System.Threading.Tasks.Task<ExchangeOnlineDynamicDistributionGroupDeliveryManagement> GetDynamicDistributionGroupDeliveryManagementAsync(ExchangeOnlineCredentials credentials, string identity) {
            object[] vm = new object[2];
            vm[0] = credentials;
            vm[1] = identity;
            object[] results = await this.InvokeTaskAsync("GetDynamicDistributionGroupDeliveryManagement", vm);
            return ((ExchangeOnlineDynamicDistributionGroupDeliveryManagement)(results[0]));
        }

        /// <summary>
        /// Writes delivery management settings and returns the bool that the service puts first in
        /// its response. Only the operation name and the argument's type differ from the other
        /// settings updates.
        /// </summary>
        [TalleRex.Core.Web.FaultExceptionAttribute(typeof(Core.Faults.ControlServiceFault))]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("UpdateDynamicDistributionGroupDeliveryManagement", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public async System.Threading.Tasks.Task<bool> UpdateDynamicDistributionGroupDeliveryManagementAsync(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupDeliveryManagement group) {
            object[] vm = new object[2];
            vm[0] = credentials;
            vm[1] = group;
            object[] results = await this.InvokeTaskAsync("UpdateDynamicDistributionGroupDeliveryManagement", vm);
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Reads delegation settings by identity. Its result type is the same as the argument type
        /// of UpdateDynamicDistributionGroupDelegationAsync.
        /// </summary>
        [TalleRex.Core.Web.FaultExceptionAttribute(typeof(Core.Faults.ControlServiceFault))]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("GetDynamicDistributionGroupDelegation", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public async System.Threading.Tasks.Task<ExchangeOnlineDynamicDistributionGroupDelegation> GetDynamicDistributionGroupDelegationAsync(ExchangeOnlineCredentials credentials, string identity) {
            object[] vm = new object[2];
            vm[0] = credentials;
            vm[1] = identity;
            object[] results = await this.InvokeTaskAsync("GetDynamicDistributionGroupDelegation", vm);
            return ((ExchangeOnlineDynamicDistributionGroupDelegation)(results[0]));
        }

        /// <summary>
        /// Writes delegation settings. The operation name string and the attribute name must stay
        /// identical, or the request and its SOAP binding will disagree.
        /// </summary>
        [TalleRex.Core.Web.FaultExceptionAttribute(typeof(Core.Faults.ControlServiceFault))]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("UpdateDynamicDistributionGroupDelegation", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public async System.Threading.Tasks.Task<bool> UpdateDynamicDistributionGroupDelegationAsync(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupDelegation group) {
            object[] vm = new object[2];
            vm[0] = credentials;
            vm[1] = group;
            object[] results = await this.InvokeTaskAsync("UpdateDynamicDistributionGroupDelegation", vm);
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Reads message approval settings by identity. Like the other getters, it casts a
        /// reference type, so a null response value is returned as null.
        /// </summary>
        [TalleRex.Core.Web.FaultExceptionAttribute(typeof(Core.Faults.ControlServiceFault))]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("GetDynamicDistributionGroupMessageApproval", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public async System.Threading.Tasks.Task<ExchangeOnlineDynamicDistributionGroupMessageApproval> GetDynamicDistributionGroupMessageApprovalAsync(ExchangeOnlineCredentials credentials, string identity) {
            object[] vm = new object[2];
            vm[0] = credentials;
            vm[1] = identity;
            object[] results = await this.InvokeTaskAsync("GetDynamicDistributionGroupMessageApproval", vm);
            return ((ExchangeOnlineDynamicDistributionGroupMessageApproval)(results[0]));
        }

        /// <summary>
        /// Writes message approval settings, the last of the four settings read/write pairs. Its
        /// index layout and bool unboxing match every other update method here.
        /// </summary>
        [TalleRex.Core.Web.FaultExceptionAttribute(typeof(Core.Faults.ControlServiceFault))]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("UpdateDynamicDistributionGroupMessageApproval", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public async System.Threading.Tasks.Task<bool> UpdateDynamicDistributionGroupMessageApprovalAsync(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupMessageApproval group) {
            object[] vm = new object[2];
            vm[0] = credentials;
            vm[1] = group;
            object[] results = await this.InvokeTaskAsync("UpdateDynamicDistributionGroupMessageApproval", vm);
            // As in the other update calls, the result is unboxed from index 0. A null there
            // throws NullReferenceException and a value of another type throws
            // InvalidCastException.
            return ((bool)(results[0]));
        }
    }
}
