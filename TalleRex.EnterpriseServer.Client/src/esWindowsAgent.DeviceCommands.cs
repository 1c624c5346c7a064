/*
 * Exposes a web service's device operations as awaitable methods on a partial SOAP proxy class.
 * Each method places its arguments into an object array in parameter order and passes that array,
 * with the operation name, to the inherited InvokeTaskAsync. Methods that return a value then take
 * the first element of the result array and either unbox or cast it. The attributes on each method
 * set the SOAP action and the request and response namespaces, with literal use and wrapped
 * parameters. The methods keep no state of their own beyond what the base proxy holds.
 */
namespace TalleRex.EnterpriseServer {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using TalleRex.Core.Web;
    using System;
    using TalleRex.Providers.WinAgent;
    public partial class esWindowsAgent : ServiceProxy, IesWindowsAgentContract {
        /// <summary>
        /// With the wrapped style, the parameters travel inside a single element named after the
        /// operation, in the request namespace. Every method here keeps three names identical: the
        /// MethodNameAttribute value, the last segment of the SOAP action, and the string passed to
        /// InvokeTaskAsync.
        /// </summary>
        [MethodNameAttribute("UpdateAgent")]
        [SoapDocumentMethodAttribute("TalleRex/enterpriseserver/UpdateAgent", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [DebuggerStepThrough()]
        public async System.Threading.Tasks.Task<int> UpdateAgent(int deviceId) {
            // The int is boxed into the single slot of the argument array. The array's order
            // follows the method's parameter list.
            object[] results = await this.InvokeTaskAsync("UpdateAgent", new object[] {
                        deviceId});
            // Unboxing needs results[0] to be exactly a boxed int. A null element throws
            // NullReferenceException, and a boxed long or string throws InvalidCastException. An
            // empty result array throws IndexOutOfRangeException before the cast is reached.
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// Follows the same one-argument, int-result shape as UpdateAgent. Only the operation name
        /// and SOAP action differ.
        /// </summary>
        [MethodNameAttribute("InstallUpdates")]
        [SoapDocumentMethodAttribute("TalleRex/enterpriseserver/InstallUpdates", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [DebuggerStepThrough()]
        public async System.Threading.Tasks.Task<int> InstallUpdates(int deviceId) {
            object[] results = await this.InvokeTaskAsync("InstallUpdates", new object[] {
                        deviceId});
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// Returns an int read from the first result in the same way as the two methods above.
        /// </summary>
        [MethodNameAttribute("SendDeleteDeviceCommand")]
        [SoapDocumentMethodAttribute("TalleRex/enterpriseserver/SendDeleteDeviceCommand", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [DebuggerStepThrough()]
        public async System.Threading.Tasks.Task<int> SendDeleteDeviceCommand(int deviceId) {
            object[] results = await this.InvokeTaskAsync("SendDeleteDeviceCommand", new object[] {
                        deviceId});
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// The FirewallCommand object is passed as it is, with no copy or check here. How it is
        /// written into the request is left to the base proxy's serialization.
        /// </summary>
        [MethodNameAttribute("SendFirewallCommand")]
        [SoapDocumentMethodAttribute("TalleRex/enterpriseserver/SendFirewallCommand", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [DebuggerStepThrough()]
        public async System.Threading.Tasks.Task<int> SendFirewallCommand(int deviceId, FirewallCommand command) {
            // The order deviceId then command in the array matches the parameter order.
            object[] results = await this.InvokeTaskAsync("SendFirewallCommand", new object[] {
                        deviceId,
                        command});
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// A null info string is not rejected here. The array simply holds null in its second slot.
        /// </summary>
        [MethodNameAttribute("SetInfo")]
        [SoapDocumentMethodAttribute("TalleRex/enterpriseserver/SetInfo", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [DebuggerStepThrough()]
        public async System.Threading.Tasks.Task<int> SetInfo(int deviceId, string info) {
            object[] results = await this.InvokeTaskAsync("SetInfo", new object[] {
                        deviceId,
                        info});
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// The result is read as a single int, unboxed under the same rules as UpdateAgent. The
        /// address string goes in unchecked.
        /// </summary>
        [MethodNameAttribute("GetLocationByIPAddress")]
        [SoapDocumentMethodAttribute("TalleRex/enterpriseserver/GetLocationByIPAddress", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [DebuggerStepThrough()]
        public async System.Threading.Tasks.Task<int> GetLocationByIPAddress(string ipAddress) {
            // The argument array holds only the address string, so this is the one int-returning
            // call here with no device id.
            object[] results = await this.InvokeTaskAsync("GetLocationByIPAddress", new object[] {
                        ipAddress});
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// This method has no result: it awaits the call and never reads the returned array.
        /// Awaiting still lets any exception from InvokeTaskAsync reach the caller.
        /// </summary>
        [MethodNameAttribute("DeleteDevice")]
        [SoapDocumentMethodAttribute("TalleRex/enterpriseserver/DeleteDevice", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [DebuggerStepThrough()]
        public async System.Threading.Tasks.Task DeleteDevice(System.Guid guid) {
            // The Guid is a struct, so it is boxed into the array. Guid.Empty would be sent like
            // any other value.
            await this.InvokeTaskAsync("DeleteDevice", new object[] {
                        guid});
        }
        
        /// <summary>
        /// This has the same parameters as UpdateDeviceName below but a different operation name.
        /// The two are therefore separate service calls.
        /// </summary>
        [MethodNameAttribute("RenameDevice")]
        [SoapDocumentMethodAttribute("TalleRex/enterpriseserver/RenameDevice", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [DebuggerStepThrough()]
        public async System.Threading.Tasks.Task RenameDevice(int deviceId, string name) {
            await this.InvokeTaskAsync("RenameDevice", new object[] {
                        deviceId,
                        name});
        }
        
        /// <summary>
        /// Takes a single int named id and, like the other void methods, returns only when the call
        /// completes.
        /// </summary>
        [MethodNameAttribute("ReinstallScreenConnectClient")]
        [SoapDocumentMethodAttribute("TalleRex/enterpriseserver/ReinstallScreenConnectClient", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [DebuggerStepThrough()]
        public async System.Threading.Tasks.Task ReinstallScreenConnectClient(int id) {
            await this.InvokeTaskAsync("ReinstallScreenConnectClient", new object[] {
                        id});
        }
        
        /// <summary>
        /// Sends the id and discards any result. Task completion is the only thing the caller gets
        /// back.
        /// </summary>
        [MethodNameAttribute("SendLogs")]
        [SoapDocumentMethodAttribute("TalleRex/enterpriseserver/SendLogs", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [DebuggerStepThrough()]
        public async System.Threading.Tasks.Task SendLogs(int id) {
            await this.InvokeTaskAsync("SendLogs", new object[] {
                        id});
        }
        
        /// <summary>
        /// A null or empty friendlyName passes straight into the argument array without any check.
        /// </summary>
        [MethodNameAttribute("SetFriendlyName")]
        [SoapDocumentMethodAttribute("TalleRex/enterpriseserver/SetFriendlyName", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [DebuggerStepThrough()]
        public async System.Threading.Tasks.Task SetFriendlyName(int deviceId, string friendlyName) {
            await this.InvokeTaskAsync("SetFriendlyName", new object[] {
                        deviceId,
                        friendlyName});
        }
        
        /// <summary>
        /// This method and RenameDevice send identical argument arrays, so the operation name is
        /// the only thing that distinguishes them.
        /// </summary>
        [MethodNameAttribute("UpdateDeviceName")]
        [SoapDocumentMethodAttribute("TalleRex/enterpriseserver/UpdateDeviceName", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [DebuggerStepThrough()]
        public async System.Threading.Tasks.Task UpdateDeviceName(int deviceId, string name) {
            await this.InvokeTaskAsync("UpdateDeviceName", new object[] {
                        deviceId,
                        name});
        }
        
        /// <summary>
        /// Sends both a device id and a user Guid, in that order. The result is a typed array
        /// rather than an int.
        /// </summary>
        [MethodNameAttribute("GetDeviceCommands")]
        [SoapDocumentMethodAttribute("TalleRex/enterpriseserver/GetDeviceCommands", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [DebuggerStepThrough()]
        public async System.Threading.Tasks.Task<DeviceCommandInfo[]> GetDeviceCommands(int deviceId, System.Guid deviceUserGuid) {
            object[] results = await this.InvokeTaskAsync("GetDeviceCommands", new object[] {
                        deviceId,
                        deviceUserGuid});
            // This is a reference-type cast, so a null results[0] comes back as null rather than
            // throwing. Callers should handle a null array as well as an empty one. A first
            // element of any other type throws InvalidCastException.
            return ((DeviceCommandInfo[])(results[0]));
        }
        
        /// <summary>
        /// Like GetDeviceCommands but without the user Guid. The argument array holds the device id
        /// alone.
        /// </summary>
        [MethodNameAttribute("GetDeviceCommandsByDeviceId")]
        [SoapDocumentMethodAttribute("TalleRex/enterpriseserver/GetDeviceCommandsByDeviceId", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [DebuggerStepThrough()]
        public async System.Threading.Tasks.Task<DeviceCommandInfo[]> GetDeviceCommandsByDeviceId(int deviceId) {
            object[] results = await this.InvokeTaskAsync("GetDeviceCommandsByDeviceId", new object[] {
                        deviceId});
            // Follows the same cast rules as GetDeviceCommands: a null result passes through as
            // null, and a mismatched type throws.
            return ((DeviceCommandInfo[])(results[0]));
        }
        
        /// <summary>
        /// Takes an int named id. Like the other void methods, it returns nothing beyond
        /// completion.
        /// </summary>
        [MethodNameAttribute("ClearDeviceCommands")]
        [SoapDocumentMethodAttribute("TalleRex/enterpriseserver/ClearDeviceCommands", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [DebuggerStepThrough()]
        public async System.Threading.Tasks.Task ClearDeviceCommands(int id) {
            // Any result array is ignored. Only a fault from InvokeTaskAsync, surfaced by the
            // await, tells the caller the call did not succeed.
            await this.InvokeTaskAsync("ClearDeviceCommands", new object[] {
                        id});
        }
    }
}
