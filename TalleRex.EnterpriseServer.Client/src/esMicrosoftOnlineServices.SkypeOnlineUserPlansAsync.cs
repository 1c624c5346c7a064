/*
 * Async SOAP client methods on the esMicrosoftOnlineServices proxy that read and manage Skype
 * online user settings, user plans, policy names and user listings. Every method follows the same
 * path: it packs its arguments into an object array in declared order, awaits InvokeTaskAsync with
 * the operation name, and casts the first element of the returned array to its result type. The
 * methods keep no state of their own and need no call order, so each one is an independent round
 * trip. Attributes on each method supply the SOAP action, namespaces, literal wrapped message
 * style, result element name and a "ServerPolicy" tag.
 */
namespace TalleRex.EnterpriseServer {
    using System.Xml.Serialization;
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using TalleRex.Providers.HostedSolution;
    using TalleRex.Providers.ResultObjects;
    using TalleRex.Providers;
    using TalleRex.Providers.Common;
    using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
    using TalleRex.Core.Web;

    public partial class esMicrosoftOnlineServices : ServiceProxy, IesMicrosoftOnlineServicesContract {
        
        /// <summary>
        /// The attribute sets the SOAP action and the request and response namespaces. With literal
        /// use and wrapped style, the arguments travel as child elements of a single wrapper
        /// element rather than as SOAP-encoded values. The return attribute names the element the
        /// result comes from, and SecurityPolicy tags the method with "ServerPolicy".
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/esMicrosoftOnlineServices/GetSkypeOnlineUserGeneralSettings", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetSkypeOnlineUserGeneralSettingsResult")]
        [SecurityPolicy("ServerPolicy")]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUser> GetSkypeOnlineUserGeneralSettingsAsync(int itemId, int accountId) {
            // The string must match the operation named in the SOAP action, and the array order
            // must match the operation's parameters: itemId first, then accountId. Swapping two
            // ints here would still compile but would send each value in the other's place.
            object[] results = await this.InvokeTaskAsync("GetSkypeOnlineUserGeneralSettings", new object[] {
                        itemId,
                        accountId});
            // Only the first result element is read. Because this is a reference-type cast, a null
            // element comes back as null, while an object of another type throws
            // InvalidCastException.
            return ((TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUser)(results[0]));
        }
        
        /// <summary>
        /// Same message layout as the getter above, with one extra plan argument.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/esMicrosoftOnlineServices/SetSkypeOnlineUserGeneralSettings", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("SetSkypeOnlineUserGeneralSettingsResult")]
        [SecurityPolicy("ServerPolicy")]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.BoolResult> SetSkypeOnlineUserGeneralSettingsAsync(int itemId, int accountId, TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUserPlan plan) {
            // The plan object goes in third, after the two ids, and is serialized with the rest of
            // the request, so its public shape decides what reaches the server.
            object[] results = await this.InvokeTaskAsync("SetSkypeOnlineUserGeneralSettings", new object[] {
                        itemId,
                        accountId,
                        plan});
            // The outcome arrives as a BoolResult object rather than a bare bool, so a null
            // element yields null here, not false.
            return ((TalleRex.Providers.Common.BoolResult)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/esMicrosoftOnlineServices/GetSkypeOnlineUserPlans", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetSkypeOnlineUserPlansResult")]
        [SecurityPolicy("ServerPolicy")]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUserPlan[]> GetSkypeOnlineUserPlansAsync(int itemId) {
            // Plans are requested by item id alone, so the array holds a single element.
            object[] results = await this.InvokeTaskAsync("GetSkypeOnlineUserPlans", new object[] {
                        itemId});
            // The array cast passes a null element through as a null array rather than an empty
            // one, so callers should check before iterating.
            return ((TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUserPlan[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/esMicrosoftOnlineServices/GetSkypeOnlineUserPlan", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetSkypeOnlineUserPlanResult")]
        [SecurityPolicy("ServerPolicy")]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUserPlan> GetSkypeOnlineUserPlanAsync(int itemID, int planId) {
            // Item id comes first and plan id second; both are ints, so their order is checked
            // only by position.
            object[] results = await this.InvokeTaskAsync("GetSkypeOnlineUserPlan", new object[] {
                        itemID,
                        planId});
            // Returns null if the first element is null; the cast does not create a default plan.
            return ((TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUserPlan)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/esMicrosoftOnlineServices/GetSkypeOnlineUserPlanByAccountId", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetSkypeOnlineUserPlanByAccountIdResult")]
        [SecurityPolicy("ServerPolicy")]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUserPlan> GetSkypeOnlineUserPlanByAccountIdAsync(int accountId) {
            // Only the account id is sent, with no item id, unlike the other plan lookups.
            object[] results = await this.InvokeTaskAsync("GetSkypeOnlineUserPlanByAccountId", new object[] {
                        accountId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUserPlan)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/esMicrosoftOnlineServices/GetSkypeOnlinePolicyList", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetSkypeOnlinePolicyListResult")]
        [SecurityPolicy("ServerPolicy")]
        public async System.Threading.Tasks.Task<string[]> GetSkypeOnlinePolicyListAsync(int itemId, TalleRex.Providers.HostedSolution.LyncPolicyType type, string name) {
            // The LyncPolicyType enum value is boxed into the array like the ints, between the
            // item id and the name string.
            object[] results = await this.InvokeTaskAsync("GetSkypeOnlinePolicyList", new object[] {
                        itemId,
                        type,
                        name});
            // The string array is cast directly, and a null element stays null.
            return ((string[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/esMicrosoftOnlineServices/GetSkypeOnlineUsers", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetSkypeOnlineUsersResult")]
        [SecurityPolicy("ServerPolicy")]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ResultObjects.SkypeOnlineUsersPagedResult> GetSkypeOnlineUsersAsync(int itemId) {
            // Uses the same result type as the paged variant but sends no sorting or range
            // arguments.
            object[] results = await this.InvokeTaskAsync("GetSkypeOnlineUsers", new object[] {
                        itemId});
            return ((TalleRex.Providers.ResultObjects.SkypeOnlineUsersPagedResult)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/esMicrosoftOnlineServices/GetSkypeOnlineUsersPaged", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetSkypeOnlineUsersPagedResult")]
        [SecurityPolicy("ServerPolicy")]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ResultObjects.SkypeOnlineUsersPagedResult> GetSkypeOnlineUsersPagedAsync(int itemId, string sortColumn, string sortDirection, int startRow, int count) {
            // Five values go in fixed order. For example, (5, "Name", "ASC", 0, 10) is sent as [5,
            // "Name", "ASC", 0, 10]. The sort strings and row numbers are passed through without
            // any checking in this method.
            object[] results = await this.InvokeTaskAsync("GetSkypeOnlineUsersPaged", new object[] {
                        itemId,
                        sortColumn,
                        sortDirection,
                        startRow,
                        count});
            // The paged result object is returned as it is, or null if the first element is null.
            return ((TalleRex.Providers.ResultObjects.SkypeOnlineUsersPagedResult)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/esMicrosoftOnlineServices/AddSkypeOnlineUserPlan", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("AddSkypeOnlineUserPlanResult")]
        [SecurityPolicy("ServerPolicy")]
        public async System.Threading.Tasks.Task<int> AddSkypeOnlineUserPlanAsync(int itemID, TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUserPlan plan) {
            // The item id and the plan object are the two message values, in that order.
            object[] results = await this.InvokeTaskAsync("AddSkypeOnlineUserPlan", new object[] {
                        itemID,
                        plan});
            // Casting to int unboxes the value. A null element throws NullReferenceException, and
            // a boxed value of any other numeric type throws InvalidCastException instead of being
            // converted.
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/esMicrosoftOnlineServices/UpdateSkypeOnlineUserPlan", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("UpdateSkypeOnlineUserPlanResult")]
        [SecurityPolicy("ServerPolicy")]
        public async System.Threading.Tasks.Task<int> UpdateSkypeOnlineUserPlanAsync(int itemID, TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUserPlan plan) {
            // This has the same argument shape as the add call, so only the operation name decides
            // whether the plan is added or updated.
            object[] results = await this.InvokeTaskAsync("UpdateSkypeOnlineUserPlan", new object[] {
                        itemID,
                        plan});
            // Unboxes like the add call, with the same null and type failures.
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/esMicrosoftOnlineServices/DeleteSkypeOnlineUserPlan", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("DeleteSkypeOnlineUserPlanResult")]
        [SecurityPolicy("ServerPolicy")]
        public async System.Threading.Tasks.Task<int> DeleteSkypeOnlineUserPlanAsync(int itemID, int planId) {
            // The item id comes before the plan id; both are ints, so a swap would not be caught
            // when compiling.
            object[] results = await this.InvokeTaskAsync("DeleteSkypeOnlineUserPlan", new object[] {
                        itemID,
                        planId});
            // The int result is unboxed, so a missing or non-int first element throws rather than
            // returning zero.
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/esMicrosoftOnlineServices/SetOrganizationDefaultSkypeOnlineUserPlan", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("SetOrganizationDefaultSkypeOnlineUserPlanResult")]
        [SecurityPolicy("ServerPolicy")]
        public async System.Threading.Tasks.Task<int> SetOrganizationDefaultSkypeOnlineUserPlanAsync(int itemId, int planId) {
            // Sends the item id and then the plan id to be set as the organization default.
            object[] results = await this.InvokeTaskAsync("SetOrganizationDefaultSkypeOnlineUserPlan", new object[] {
                        itemId,
                        planId});
            // Unboxes the int result the same way as the other int-returning calls.
            return ((int)(results[0]));
        }
    }
}
