/*
 * Client-side calls for the mail server's access-list SOAP operations: IP whitelist and blacklist
 * entries, forwarding blacklist domains, SMTP authentication bypass ranges, and the system admin
 * list. Operations appear in up to three calling styles. The blocking style goes through Invoke.
 * The Begin/End pair goes through BeginInvoke and EndInvoke, and End must receive the IAsyncResult
 * returned by the matching Begin. The event style goes through InvokeAsync, whose completion flows
 * into a private On…OperationCompleted method that raises the public …Completed event. Every call
 * sends authUsername and authPassword as its first two SOAP parameters, and the only per-operation
 * state is a lazily created SendOrPostCallback field.
 */
#pragma warning disable 1591

namespace TalleRex.Mail.SM15.ServerAdmin {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    public partial class svcServerAdmin : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public System.IAsyncResult BeginGetWhitelistEntries(string authUsername, string authPassword, System.AsyncCallback callback, object asyncState) {
            // BeginInvoke finds the SOAP metadata of the client method named "GetWhitelistEntries"
            // on this class and serializes the two credentials in array order. It then starts the
            // HTTP request and returns at once. The callback runs when the request finishes, and
            // asyncState comes back through the returned IAsyncResult's AsyncState.
            return this.BeginInvoke("GetWhitelistEntries", new object[] {
                        authUsername,
                        authPassword}, callback, asyncState);
        }
        
        /// <remarks/>
        public WhitelistListResult EndGetWhitelistEntries(System.IAsyncResult asyncResult) {
            // EndInvoke waits if the request is still running and returns the deserialized
            // outputs. A SOAP fault arrives here as a SoapException and a transport failure as a
            // WebException, so callers handle errors at End rather than at Begin.
            object[] results = this.EndInvoke(asyncResult);
            // Index 0 is the operation's return value. This operation declares no out parameters,
            // so the array holds just that one element.
            return ((WhitelistListResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetWhitelistEntriesAsync(string authUsername, string authPassword) {
            // Passes a null userState. The completed event then reports UserState as null, so a
            // handler cannot tell overlapping calls apart; use the overload below to tag each
            // call.
            this.GetWhitelistEntriesAsync(authUsername, authPassword, null);
        }
        
        /// <remarks/>
        public void GetWhitelistEntriesAsync(string authUsername, string authPassword, object userState) {
            // The delegate is built on the first event-style call and cached in this field, so
            // later calls reuse one callback instance bound to this client.
            if ((this.GetWhitelistEntriesOperationCompleted == null)) {
                this.GetWhitelistEntriesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetWhitelistEntriesOperationCompleted);
            }
            // InvokeAsync captures the caller's synchronization context, sends the request in the
            // background and posts the cached callback back to that context. For a UI caller, the
            // completion therefore runs on the UI thread. The userState also identifies this call
            // to CancelAsync.
            this.InvokeAsync("GetWhitelistEntries", new object[] {
                        authUsername,
                        authPassword}, this.GetWhitelistEntriesOperationCompleted, userState);
        }
        
        /// <summary>
        /// Reached only through the callback posted by InvokeAsync, which hands it an
        /// InvokeCompletedEventArgs as arg.
        /// </summary>
        private void OnGetWhitelistEntriesOperationCompleted(object arg) {
            // With no subscriber, the outcome of the call is dropped, including any error, and
            // nothing is thrown.
            if ((this.GetWhitelistEntriesCompleted != null)) {
                // The cast is sound because this method is only ever passed as the callback to
                // InvokeAsync, which supplies this argument type.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Copies the raw Results array together with Error, Cancelled and UserState into
                // the operation-specific args, and passes this client as the sender. Subscribers
                // must check Error and Cancelled before reading results.
                this.GetWhitelistEntriesCompleted(this, new GetWhitelistEntriesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Sets the SOAPAction header value and the XML namespace of the request and response
        /// wrapper elements. Literal use serializes by XML schema without SOAP encoding. Wrapped
        /// style puts authUsername and authPassword as child elements inside one
        /// GetWhitelistEntries2 element and expects the reply inside a GetWhitelistEntries2Response
        /// element.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetWhitelistEntries2", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WhitelistListResult2 GetWhitelistEntries2(string authUsername, string authPassword) {
            // Blocks the calling thread until the response arrives or Timeout expires, which is
            // 100 seconds unless changed. The string must equal this method's name, because the
            // base class finds the attribute above by that name.
            object[] results = this.Invoke("GetWhitelistEntries2", new object[] {
                        authUsername,
                        authPassword});
            // Returns WhitelistListResult2 rather than the WhitelistListResult of
            // GetWhitelistEntries. The two operations are separate SOAP actions with separate
            // response types.
            return ((WhitelistListResult2)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetWhitelistEntries2(string authUsername, string authPassword, System.AsyncCallback callback, object asyncState) {
            // Uses the same operation name as the blocking GetWhitelistEntries2, so both styles
            // share one set of SOAP metadata and one wire format.
            return this.BeginInvoke("GetWhitelistEntries2", new object[] {
                        authUsername,
                        authPassword}, callback, asyncState);
        }
        
        /// <remarks/>
        public WhitelistListResult2 EndGetWhitelistEntries2(System.IAsyncResult asyncResult) {
            // A fault raised by the server during the request surfaces here as an exception, not
            // at Begin time.
            object[] results = this.EndInvoke(asyncResult);
            // The cast type must match the return type of GetWhitelistEntries2, because the
            // response was deserialized using that method's signature.
            return ((WhitelistListResult2)(results[0]));
        }
        
        /// <remarks/>
        public void GetWhitelistEntries2Async(string authUsername, string authPassword) {
            // Forwards with null userState, so the GetWhitelistEntries2Completed handler receives
            // UserState null.
            this.GetWhitelistEntries2Async(authUsername, authPassword, null);
        }
        
        /// <remarks/>
        public void GetWhitelistEntries2Async(string authUsername, string authPassword, object userState) {
            // Lazily creates the completion delegate for GetWhitelistEntries2, separate from the
            // one for GetWhitelistEntries, so each operation raises only its own event.
            if ((this.GetWhitelistEntries2OperationCompleted == null)) {
                this.GetWhitelistEntries2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetWhitelistEntries2OperationCompleted);
            }
            // Request and wire format are identical to the blocking call. Only the way the result
            // is delivered differs: through the cached callback on the captured context.
            this.InvokeAsync("GetWhitelistEntries2", new object[] {
                        authUsername,
                        authPassword}, this.GetWhitelistEntries2OperationCompleted, userState);
        }
        
        /// <summary>
        /// Converts the base-class completion into the GetWhitelistEntries2Completed event.
        /// </summary>
        private void OnGetWhitelistEntries2OperationCompleted(object arg) {
            // A missing subscriber means the finished call is dropped without a trace.
            if ((this.GetWhitelistEntries2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The typed args keep Results as the raw array; Error is non-null when the call
                // failed and Cancelled is true when CancelAsync stopped it.
                this.GetWhitelistEntries2Completed(this, new GetWhitelistEntries2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// SOAPAction and namespaces follow the same pattern as the other operations. The server
        /// dispatches on the action value, so it must not be changed independently of the service.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SetWhitelistEntry", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenericResult SetWhitelistEntry(string authUsername, string authPassword, string ipAddress, string ipRangeStart, string ipRangeEnd, bool whitelistSMTP, bool whitelistPOP, bool whitelistIMAP, string description) {
            // Nine positional values in the order the service expects: credentials at 0 and 1,
            // ipAddress at 2, the range bounds at 3 and 4, the SMTP, POP and IMAP flags at 5 to 7,
            // and description at 8. Reordering the array would put values under the wrong element
            // names.
            object[] results = this.Invoke("SetWhitelistEntry", new object[] {
                        authUsername,
                        authPassword,
                        ipAddress,
                        ipRangeStart,
                        ipRangeEnd,
                        whitelistSMTP,
                        whitelistPOP,
                        whitelistIMAP,
                        description});
            // The service replies with a GenericResult for this write operation rather than a
            // list.
            return ((GenericResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSetWhitelistEntry(string authUsername, string authPassword, string ipAddress, string ipRangeStart, string ipRangeEnd, bool whitelistSMTP, bool whitelistPOP, bool whitelistIMAP, string description, System.AsyncCallback callback, object asyncState) {
            // Same nine values in the same order as the blocking call. The boolean flags are boxed
            // into the object array and written as xs:boolean text.
            return this.BeginInvoke("SetWhitelistEntry", new object[] {
                        authUsername,
                        authPassword,
                        ipAddress,
                        ipRangeStart,
                        ipRangeEnd,
                        whitelistSMTP,
                        whitelistPOP,
                        whitelistIMAP,
                        description}, callback, asyncState);
        }
        
        /// <remarks/>
        public GenericResult EndSetWhitelistEntry(System.IAsyncResult asyncResult) {
            // Waits for the SetWhitelistEntry response if needed; server faults are rethrown here.
            object[] results = this.EndInvoke(asyncResult);
            // The server's outcome comes back as the GenericResult at index 0.
            return ((GenericResult)(results[0]));
        }
        
        /// <remarks/>
        public void SetWhitelistEntryAsync(string authUsername, string authPassword, string ipAddress, string ipRangeStart, string ipRangeEnd, bool whitelistSMTP, bool whitelistPOP, bool whitelistIMAP, string description) {
            // Convenience overload that passes a null userState, which is then what the completed
            // event reports.
            this.SetWhitelistEntryAsync(authUsername, authPassword, ipAddress, ipRangeStart, ipRangeEnd, whitelistSMTP, whitelistPOP, whitelistIMAP, description, null);
        }
        
        /// <remarks/>
        public void SetWhitelistEntryAsync(string authUsername, string authPassword, string ipAddress, string ipRangeStart, string ipRangeEnd, bool whitelistSMTP, bool whitelistPOP, bool whitelistIMAP, string description, object userState) {
            // First use creates the SetWhitelistEntry callback; later calls reuse it from this
            // field.
            if ((this.SetWhitelistEntryOperationCompleted == null)) {
                this.SetWhitelistEntryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetWhitelistEntryOperationCompleted);
            }
            // Sends the same nine-element payload in the background and completes through the
            // cached callback on the caller's captured context.
            this.InvokeAsync("SetWhitelistEntry", new object[] {
                        authUsername,
                        authPassword,
                        ipAddress,
                        ipRangeStart,
                        ipRangeEnd,
                        whitelistSMTP,
                        whitelistPOP,
                        whitelistIMAP,
                        description}, this.SetWhitelistEntryOperationCompleted, userState);
        }
        
        /// <summary>
        /// Bridges the base-class completion to the SetWhitelistEntryCompleted event.
        /// </summary>
        private void OnSetWhitelistEntryOperationCompleted(object arg) {
            // When nothing is subscribed, the GenericResult and any error are discarded.
            if ((this.SetWhitelistEntryCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the raw Results array, Error, Cancelled flag and caller's userState into
                // SetWhitelistEntryCompletedEventArgs.
                this.SetWhitelistEntryCompleted(this, new SetWhitelistEntryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SetWhitelistEntry2", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenericResult SetWhitelistEntry2(string authUsername, string authPassword, string ipAddress, string ipRangeStart, string ipRangeEnd, bool whitelistSMTP, bool whitelistPOP, bool whitelistIMAP, bool whitelistXMPP, bool disableGreylisting, string description) {
            // Eleven positional values, extending the SetWhitelistEntry layout with two flags. For
            // example, whitelistXMPP is at index 8 and disableGreylisting at index 9, which pushes
            // description to index 10. The order must match this method's parameter list for the
            // wrapped request element.
            object[] results = this.Invoke("SetWhitelistEntry2", new object[] {
                        authUsername,
                        authPassword,
                        ipAddress,
                        ipRangeStart,
                        ipRangeEnd,
                        whitelistSMTP,
                        whitelistPOP,
                        whitelistIMAP,
                        whitelistXMPP,
                        disableGreylisting,
                        description});
            // Returns the same GenericResult type as SetWhitelistEntry even though the request
            // carries two extra flags.
            return ((GenericResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSetWhitelistEntry2(string authUsername, string authPassword, string ipAddress, string ipRangeStart, string ipRangeEnd, bool whitelistSMTP, bool whitelistPOP, bool whitelistIMAP, bool whitelistXMPP, bool disableGreylisting, string description, System.AsyncCallback callback, object asyncState) {
            // Asynchronous start of SetWhitelistEntry2 with the same eleven values in the same
            // order; callback and asyncState are handed to the base class unchanged.
            return this.BeginInvoke("SetWhitelistEntry2", new object[] {
                        authUsername,
                        authPassword,
                        ipAddress,
                        ipRangeStart,
                        ipRangeEnd,
                        whitelistSMTP,
                        whitelistPOP,
                        whitelistIMAP,
                        whitelistXMPP,
                        disableGreylisting,
                        description}, callback, asyncState);
        }
        
        /// <remarks/>
        public GenericResult EndSetWhitelistEntry2(System.IAsyncResult asyncResult) {
            // Blocks until SetWhitelistEntry2 finishes if it has not already, then returns its
            // outputs or throws the recorded fault.
            object[] results = this.EndInvoke(asyncResult);
            // Cast to GenericResult as declared by SetWhitelistEntry2.
            return ((GenericResult)(results[0]));
        }
        
        /// <remarks/>
        public void SetWhitelistEntry2Async(string authUsername, string authPassword, string ipAddress, string ipRangeStart, string ipRangeEnd, bool whitelistSMTP, bool whitelistPOP, bool whitelistIMAP, bool whitelistXMPP, bool disableGreylisting, string description) {
            // All eleven values are forwarded and userState is set to null.
            this.SetWhitelistEntry2Async(authUsername, authPassword, ipAddress, ipRangeStart, ipRangeEnd, whitelistSMTP, whitelistPOP, whitelistIMAP, whitelistXMPP, disableGreylisting, description, null);
        }
        
        /// <remarks/>
        public void SetWhitelistEntry2Async(string authUsername, string authPassword, string ipAddress, string ipRangeStart, string ipRangeEnd, bool whitelistSMTP, bool whitelistPOP, bool whitelistIMAP, bool whitelistXMPP, bool disableGreylisting, string description, object userState) {
            // Builds the SetWhitelistEntry2 completion delegate once and keeps it for later calls.
            if ((this.SetWhitelistEntry2OperationCompleted == null)) {
                this.SetWhitelistEntry2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetWhitelistEntry2OperationCompleted);
            }
            // Background send of the eleven-value payload; userState is what the completed event
            // later reports and what CancelAsync uses to find this call.
            this.InvokeAsync("SetWhitelistEntry2", new object[] {
                        authUsername,
                        authPassword,
                        ipAddress,
                        ipRangeStart,
                        ipRangeEnd,
                        whitelistSMTP,
                        whitelistPOP,
                        whitelistIMAP,
                        whitelistXMPP,
                        disableGreylisting,
                        description}, this.SetWhitelistEntry2OperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion path for SetWhitelistEntry2, invoked with the base class's
        /// InvokeCompletedEventArgs.
        /// </summary>
        private void OnSetWhitelistEntry2OperationCompleted(object arg) {
            // Without a subscriber, the outcome is silently dropped.
            if ((this.SetWhitelistEntry2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises SetWhitelistEntry2Completed with this client as the sender.
                this.SetWhitelistEntry2Completed(this, new SetWhitelistEntry2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetBlacklistEntries", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BlacklistListResult GetBlacklistEntries(string authUsername, string authPassword) {
            // Blocking call for the blacklist entries; only the credentials are sent, and the
            // reply deserializes to BlacklistListResult.
            object[] results = this.Invoke("GetBlacklistEntries", new object[] {
                        authUsername,
                        authPassword});
            // Index 0 carries the BlacklistListResult, since there are no out parameters.
            return ((BlacklistListResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetBlacklistEntries(string authUsername, string authPassword, System.AsyncCallback callback, object asyncState) {
            // Begin half of GetBlacklistEntries; its IAsyncResult must be passed to
            // EndGetBlacklistEntries.
            return this.BeginInvoke("GetBlacklistEntries", new object[] {
                        authUsername,
                        authPassword}, callback, asyncState);
        }
        
        /// <remarks/>
        public BlacklistListResult EndGetBlacklistEntries(System.IAsyncResult asyncResult) {
            // Waits for the call and surfaces any SOAP or transport failure as an exception.
            object[] results = this.EndInvoke(asyncResult);
            // Cast to the same BlacklistListResult the blocking call returns.
            return ((BlacklistListResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetBlacklistEntriesAsync(string authUsername, string authPassword) {
            // Uses null as userState for the event-style call.
            this.GetBlacklistEntriesAsync(authUsername, authPassword, null);
        }
        
        /// <remarks/>
        public void GetBlacklistEntriesAsync(string authUsername, string authPassword, object userState) {
            // Cached delegate for GetBlacklistEntries, created on the first event-style call.
            if ((this.GetBlacklistEntriesOperationCompleted == null)) {
                this.GetBlacklistEntriesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetBlacklistEntriesOperationCompleted);
            }
            // Sends the credentials in the background and posts completion to the captured
            // context.
            this.InvokeAsync("GetBlacklistEntries", new object[] {
                        authUsername,
                        authPassword}, this.GetBlacklistEntriesOperationCompleted, userState);
        }
        
        /// <summary>
        /// Turns the base-class completion into GetBlacklistEntriesCompleted.
        /// </summary>
        private void OnGetBlacklistEntriesOperationCompleted(object arg) {
            // With no handler, the list result and any error are lost.
            if ((this.GetBlacklistEntriesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Hands subscribers the raw Results together with Error, Cancelled and UserState.
                this.GetBlacklistEntriesCompleted(this, new GetBlacklistEntriesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SetBlacklistEntry", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenericResult SetBlacklistEntry(string authUsername, string authPassword, string ipAddress, string ipRangeStart, string ipRangeEnd, bool blacklistSMTP, bool blacklistPOP, bool blacklistIMAP, bool blacklistXMPP, string description) {
            // Ten positional values. Unlike SetWhitelistEntry2, there is an XMPP flag at index 8
            // but no greylisting flag, so description sits at index 9.
            object[] results = this.Invoke("SetBlacklistEntry", new object[] {
                        authUsername,
                        authPassword,
                        ipAddress,
                        ipRangeStart,
                        ipRangeEnd,
                        blacklistSMTP,
                        blacklistPOP,
                        blacklistIMAP,
                        blacklistXMPP,
                        description});
            // The write outcome comes back as a GenericResult.
            return ((GenericResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSetBlacklistEntry(string authUsername, string authPassword, string ipAddress, string ipRangeStart, string ipRangeEnd, bool blacklistSMTP, bool blacklistPOP, bool blacklistIMAP, bool blacklistXMPP, string description, System.AsyncCallback callback, object asyncState) {
            // Same ten values and order as the blocking SetBlacklistEntry; only delivery of the
            // result differs.
            return this.BeginInvoke("SetBlacklistEntry", new object[] {
                        authUsername,
                        authPassword,
                        ipAddress,
                        ipRangeStart,
                        ipRangeEnd,
                        blacklistSMTP,
                        blacklistPOP,
                        blacklistIMAP,
                        blacklistXMPP,
                        description}, callback, asyncState);
        }
        
        /// <remarks/>
        public GenericResult EndSetBlacklistEntry(System.IAsyncResult asyncResult) {
            // Completes SetBlacklistEntry and rethrows any fault recorded for it.
            object[] results = this.EndInvoke(asyncResult);
            // Returns the GenericResult from index 0.
            return ((GenericResult)(results[0]));
        }
        
        /// <remarks/>
        public void SetBlacklistEntryAsync(string authUsername, string authPassword, string ipAddress, string ipRangeStart, string ipRangeEnd, bool blacklistSMTP, bool blacklistPOP, bool blacklistIMAP, bool blacklistXMPP, string description) {
            // Forwards all ten values with a null userState.
            this.SetBlacklistEntryAsync(authUsername, authPassword, ipAddress, ipRangeStart, ipRangeEnd, blacklistSMTP, blacklistPOP, blacklistIMAP, blacklistXMPP, description, null);
        }
        
        /// <remarks/>
        public void SetBlacklistEntryAsync(string authUsername, string authPassword, string ipAddress, string ipRangeStart, string ipRangeEnd, bool blacklistSMTP, bool blacklistPOP, bool blacklistIMAP, bool blacklistXMPP, string description, object userState) {
            // Lazy, one-time creation of the SetBlacklistEntry completion delegate.
            if ((this.SetBlacklistEntryOperationCompleted == null)) {
                this.SetBlacklistEntryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetBlacklistEntryOperationCompleted);
            }
            // Background send of the ten-value payload; completion arrives on the caller's
            // captured context.
            this.InvokeAsync("SetBlacklistEntry", new object[] {
                        authUsername,
                        authPassword,
                        ipAddress,
                        ipRangeStart,
                        ipRangeEnd,
                        blacklistSMTP,
                        blacklistPOP,
                        blacklistIMAP,
                        blacklistXMPP,
                        description}, this.SetBlacklistEntryOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion bridge for SetBlacklistEntry.
        /// </summary>
        private void OnSetBlacklistEntryOperationCompleted(object arg) {
            // No subscriber means the result and any error are discarded.
            if ((this.SetBlacklistEntryCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises SetBlacklistEntryCompleted with the wrapped outcome and the caller's
                // userState.
                this.SetBlacklistEntryCompleted(this, new SetBlacklistEntryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/AddForwardingBlacklistEntry", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenericResult AddForwardingBlacklistEntry(string authUsername, string authPassword, string domainName) {
            // Three positional values: the credentials followed by domainName. The wrapped request
            // therefore carries a domainName element after the two credential elements.
            object[] results = this.Invoke("AddForwardingBlacklistEntry", new object[] {
                        authUsername,
                        authPassword,
                        domainName});
            // Returns the service's GenericResult for the add.
            return ((GenericResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAddForwardingBlacklistEntry(string authUsername, string authPassword, string domainName, System.AsyncCallback callback, object asyncState) {
            // Begin half for adding a forwarding blacklist domain; pair it with
            // EndAddForwardingBlacklistEntry.
            return this.BeginInvoke("AddForwardingBlacklistEntry", new object[] {
                        authUsername,
                        authPassword,
                        domainName}, callback, asyncState);
        }
        
        /// <remarks/>
        public GenericResult EndAddForwardingBlacklistEntry(System.IAsyncResult asyncResult) {
            // Collects the outputs of AddForwardingBlacklistEntry or throws its failure.
            object[] results = this.EndInvoke(asyncResult);
            // Index 0 is the GenericResult.
            return ((GenericResult)(results[0]));
        }
        
        /// <remarks/>
        public void AddForwardingBlacklistEntryAsync(string authUsername, string authPassword, string domainName) {
            // Calls the four-argument overload with a null userState.
            this.AddForwardingBlacklistEntryAsync(authUsername, authPassword, domainName, null);
        }
        
        /// <remarks/>
        public void AddForwardingBlacklistEntryAsync(string authUsername, string authPassword, string domainName, object userState) {
            // Creates the AddForwardingBlacklistEntry callback on first use and reuses it
            // afterwards.
            if ((this.AddForwardingBlacklistEntryOperationCompleted == null)) {
                this.AddForwardingBlacklistEntryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddForwardingBlacklistEntryOperationCompleted);
            }
            // Sends credentials and domainName in the background and posts completion to the
            // captured context.
            this.InvokeAsync("AddForwardingBlacklistEntry", new object[] {
                        authUsername,
                        authPassword,
                        domainName}, this.AddForwardingBlacklistEntryOperationCompleted, userState);
        }
        
        /// <summary>
        /// Converts the base-class completion into AddForwardingBlacklistEntryCompleted.
        /// </summary>
        private void OnAddForwardingBlacklistEntryOperationCompleted(object arg) {
            // The outcome is dropped when no handler is attached.
            if ((this.AddForwardingBlacklistEntryCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps Results, Error, Cancelled and UserState for subscribers.
                this.AddForwardingBlacklistEntryCompleted(this, new AddForwardingBlacklistEntryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/DeleteForwardingBlacklistEntry", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenericResult DeleteForwardingBlacklistEntry(string authUsername, string authPassword, string domainName) {
            // Same three-value shape as AddForwardingBlacklistEntry, but sent under the delete
            // operation's own SOAPAction.
            object[] results = this.Invoke("DeleteForwardingBlacklistEntry", new object[] {
                        authUsername,
                        authPassword,
                        domainName});
            // The delete outcome is returned as a GenericResult.
            return ((GenericResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDeleteForwardingBlacklistEntry(string authUsername, string authPassword, string domainName, System.AsyncCallback callback, object asyncState) {
            // Starts the delete without blocking; the callback and asyncState pass through to the
            // base class.
            return this.BeginInvoke("DeleteForwardingBlacklistEntry", new object[] {
                        authUsername,
                        authPassword,
                        domainName}, callback, asyncState);
        }
        
        /// <remarks/>
        public GenericResult EndDeleteForwardingBlacklistEntry(System.IAsyncResult asyncResult) {
            // Waits for the delete to finish and rethrows any fault.
            object[] results = this.EndInvoke(asyncResult);
            // Cast to GenericResult.
            return ((GenericResult)(results[0]));
        }
        
        /// <remarks/>
        public void DeleteForwardingBlacklistEntryAsync(string authUsername, string authPassword, string domainName) {
            // Uses null as userState for the event-style delete.
            this.DeleteForwardingBlacklistEntryAsync(authUsername, authPassword, domainName, null);
        }
        
        /// <remarks/>
        public void DeleteForwardingBlacklistEntryAsync(string authUsername, string authPassword, string domainName, object userState) {
            // One-time creation of the delete callback, cached in its own field.
            if ((this.DeleteForwardingBlacklistEntryOperationCompleted == null)) {
                this.DeleteForwardingBlacklistEntryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteForwardingBlacklistEntryOperationCompleted);
            }
            // Background send of credentials and domainName; the result is delivered through the
            // cached callback.
            this.InvokeAsync("DeleteForwardingBlacklistEntry", new object[] {
                        authUsername,
                        authPassword,
                        domainName}, this.DeleteForwardingBlacklistEntryOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion bridge for DeleteForwardingBlacklistEntry.
        /// </summary>
        private void OnDeleteForwardingBlacklistEntryOperationCompleted(object arg) {
            // If nobody subscribed, the delete outcome is not observed.
            if ((this.DeleteForwardingBlacklistEntryCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises DeleteForwardingBlacklistEntryCompleted with this client as the sender.
                this.DeleteForwardingBlacklistEntryCompleted(this, new DeleteForwardingBlacklistEntryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ListForwardingBlacklistEntries", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ForwardingBlacklistRuleResult ListForwardingBlacklistEntries(string authUsername, string authPassword) {
            // Listing takes only the credentials and deserializes the reply as
            // ForwardingBlacklistRuleResult.
            object[] results = this.Invoke("ListForwardingBlacklistEntries", new object[] {
                        authUsername,
                        authPassword});
            // The rule list result sits at index 0.
            return ((ForwardingBlacklistRuleResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListForwardingBlacklistEntries(string authUsername, string authPassword, System.AsyncCallback callback, object asyncState) {
            // Begin half of the listing call.
            return this.BeginInvoke("ListForwardingBlacklistEntries", new object[] {
                        authUsername,
                        authPassword}, callback, asyncState);
        }
        
        /// <remarks/>
        public ForwardingBlacklistRuleResult EndListForwardingBlacklistEntries(System.IAsyncResult asyncResult) {
            // Waits for the listing and throws any recorded failure.
            object[] results = this.EndInvoke(asyncResult);
            // Cast to ForwardingBlacklistRuleResult as declared by the blocking method.
            return ((ForwardingBlacklistRuleResult)(results[0]));
        }
        
        /// <remarks/>
        public void ListForwardingBlacklistEntriesAsync(string authUsername, string authPassword) {
            // Null userState overload for the listing call.
            this.ListForwardingBlacklistEntriesAsync(authUsername, authPassword, null);
        }
        
        /// <remarks/>
        public void ListForwardingBlacklistEntriesAsync(string authUsername, string authPassword, object userState) {
            // Lazily creates the listing completion delegate.
            if ((this.ListForwardingBlacklistEntriesOperationCompleted == null)) {
                this.ListForwardingBlacklistEntriesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListForwardingBlacklistEntriesOperationCompleted);
            }
            // Sends the credentials in the background; completion is posted to the captured
            // context.
            this.InvokeAsync("ListForwardingBlacklistEntries", new object[] {
                        authUsername,
                        authPassword}, this.ListForwardingBlacklistEntriesOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion bridge for ListForwardingBlacklistEntries.
        /// </summary>
        private void OnListForwardingBlacklistEntriesOperationCompleted(object arg) {
            // Without a subscriber, the listing is thrown away.
            if ((this.ListForwardingBlacklistEntriesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Subscribers receive the raw Results plus Error, Cancelled and UserState.
                this.ListForwardingBlacklistEntriesCompleted(this, new ListForwardingBlacklistEntriesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/AddSmtpAuthenticationBypass", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenericResult AddSmtpAuthenticationBypass(string authUsername, string authPassword, string ipAddress, string ipRangeStart, string ipRangeEnd, string description) {
            // Six positional values: credentials at 0 and 1, ipAddress at 2, ipRangeStart and
            // ipRangeEnd at 3 and 4, and description at 5. There are no protocol flags, unlike the
            // whitelist and blacklist setters.
            object[] results = this.Invoke("AddSmtpAuthenticationBypass", new object[] {
                        authUsername,
                        authPassword,
                        ipAddress,
                        ipRangeStart,
                        ipRangeEnd,
                        description});
            // The add outcome is a GenericResult.
            return ((GenericResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAddSmtpAuthenticationBypass(string authUsername, string authPassword, string ipAddress, string ipRangeStart, string ipRangeEnd, string description, System.AsyncCallback callback, object asyncState) {
            // Same six values in the same order as the blocking add.
            return this.BeginInvoke("AddSmtpAuthenticationBypass", new object[] {
                        authUsername,
                        authPassword,
                        ipAddress,
                        ipRangeStart,
                        ipRangeEnd,
                        description}, callback, asyncState);
        }
        
        /// <remarks/>
        public GenericResult EndAddSmtpAuthenticationBypass(System.IAsyncResult asyncResult) {
            // Completes AddSmtpAuthenticationBypass and rethrows any fault.
            object[] results = this.EndInvoke(asyncResult);
            // Returns the GenericResult at index 0.
            return ((GenericResult)(results[0]));
        }
        
        /// <remarks/>
        public void AddSmtpAuthenticationBypassAsync(string authUsername, string authPassword, string ipAddress, string ipRangeStart, string ipRangeEnd, string description) {
            // Forwards the six values with a null userState.
            this.AddSmtpAuthenticationBypassAsync(authUsername, authPassword, ipAddress, ipRangeStart, ipRangeEnd, description, null);
        }
        
        /// <remarks/>
        public void AddSmtpAuthenticationBypassAsync(string authUsername, string authPassword, string ipAddress, string ipRangeStart, string ipRangeEnd, string description, object userState) {
            // One-time creation of the bypass-add callback.
            if ((this.AddSmtpAuthenticationBypassOperationCompleted == null)) {
                this.AddSmtpAuthenticationBypassOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddSmtpAuthenticationBypassOperationCompleted);
            }
            // Background send of the six-value payload, completing on the captured context.
            this.InvokeAsync("AddSmtpAuthenticationBypass", new object[] {
                        authUsername,
                        authPassword,
                        ipAddress,
                        ipRangeStart,
                        ipRangeEnd,
                        description}, this.AddSmtpAuthenticationBypassOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion bridge for AddSmtpAuthenticationBypass.
        /// </summary>
        private void OnAddSmtpAuthenticationBypassOperationCompleted(object arg) {
            // The result is lost if no handler is attached.
            if ((this.AddSmtpAuthenticationBypassCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises AddSmtpAuthenticationBypassCompleted with the wrapped outcome.
                this.AddSmtpAuthenticationBypassCompleted(this, new AddSmtpAuthenticationBypassCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/DeleteSmtpAuthenticationBypass", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenericResult DeleteSmtpAuthenticationBypass(string authUsername, string authPassword, string ipAddress, string ipRangeStart, string ipRangeEnd) {
            // Five positional values: the same address fields as the add, but with no description.
            // The entry to delete is therefore identified by ipAddress, ipRangeStart and
            // ipRangeEnd.
            object[] results = this.Invoke("DeleteSmtpAuthenticationBypass", new object[] {
                        authUsername,
                        authPassword,
                        ipAddress,
                        ipRangeStart,
                        ipRangeEnd});
            // The delete outcome is a GenericResult.
            return ((GenericResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDeleteSmtpAuthenticationBypass(string authUsername, string authPassword, string ipAddress, string ipRangeStart, string ipRangeEnd, System.AsyncCallback callback, object asyncState) {
            // Begin half of the bypass delete, with the same five values.
            return this.BeginInvoke("DeleteSmtpAuthenticationBypass", new object[] {
                        authUsername,
                        authPassword,
                        ipAddress,
                        ipRangeStart,
                        ipRangeEnd}, callback, asyncState);
        }
        
        /// <remarks/>
        public GenericResult EndDeleteSmtpAuthenticationBypass(System.IAsyncResult asyncResult) {
            // Waits for the delete and surfaces any failure as an exception.
            object[] results = this.EndInvoke(asyncResult);
            // Cast to GenericResult.
            return ((GenericResult)(results[0]));
        }
        
        /// <remarks/>
        public void DeleteSmtpAuthenticationBypassAsync(string authUsername, string authPassword, string ipAddress, string ipRangeStart, string ipRangeEnd) {
            // Null userState overload for the bypass delete.
            this.DeleteSmtpAuthenticationBypassAsync(authUsername, authPassword, ipAddress, ipRangeStart, ipRangeEnd, null);
        }
        
        /// <remarks/>
        public void DeleteSmtpAuthenticationBypassAsync(string authUsername, string authPassword, string ipAddress, string ipRangeStart, string ipRangeEnd, object userState) {
            // Creates the bypass-delete callback once and caches it.
            if ((this.DeleteSmtpAuthenticationBypassOperationCompleted == null)) {
                this.DeleteSmtpAuthenticationBypassOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteSmtpAuthenticationBypassOperationCompleted);
            }
            // Background send of the five values, with completion posted through the cached
            // callback.
            this.InvokeAsync("DeleteSmtpAuthenticationBypass", new object[] {
                        authUsername,
                        authPassword,
                        ipAddress,
                        ipRangeStart,
                        ipRangeEnd}, this.DeleteSmtpAuthenticationBypassOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion bridge for DeleteSmtpAuthenticationBypass.
        /// </summary>
        private void OnDeleteSmtpAuthenticationBypassOperationCompleted(object arg) {
            // Nothing observes the outcome when no handler is subscribed.
            if ((this.DeleteSmtpAuthenticationBypassCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises DeleteSmtpAuthenticationBypassCompleted with this client as the sender.
                this.DeleteSmtpAuthenticationBypassCompleted(this, new DeleteSmtpAuthenticationBypassCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetSmtpAuthenticationBypasses", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SMTPAuthBypassListResult GetSmtpAuthenticationBypasses(string authUsername, string authPassword) {
            // Lists bypass entries using only the credentials; the reply is an
            // SMTPAuthBypassListResult.
            object[] results = this.Invoke("GetSmtpAuthenticationBypasses", new object[] {
                        authUsername,
                        authPassword});
            // The list result is at index 0.
            return ((SMTPAuthBypassListResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetSmtpAuthenticationBypasses(string authUsername, string authPassword, System.AsyncCallback callback, object asyncState) {
            // Begin half of the bypass listing.
            return this.BeginInvoke("GetSmtpAuthenticationBypasses", new object[] {
                        authUsername,
                        authPassword}, callback, asyncState);
        }
        
        /// <remarks/>
        public SMTPAuthBypassListResult EndGetSmtpAuthenticationBypasses(System.IAsyncResult asyncResult) {
            // Waits for the listing and throws any recorded failure.
            object[] results = this.EndInvoke(asyncResult);
            // Cast to SMTPAuthBypassListResult.
            return ((SMTPAuthBypassListResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetSmtpAuthenticationBypassesAsync(string authUsername, string authPassword) {
            // Null userState overload for the bypass listing.
            this.GetSmtpAuthenticationBypassesAsync(authUsername, authPassword, null);
        }
        
        /// <remarks/>
        public void GetSmtpAuthenticationBypassesAsync(string authUsername, string authPassword, object userState) {
            // Lazily creates the bypass-listing callback.
            if ((this.GetSmtpAuthenticationBypassesOperationCompleted == null)) {
                this.GetSmtpAuthenticationBypassesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSmtpAuthenticationBypassesOperationCompleted);
            }
            // Sends the credentials in the background and completes on the captured context.
            this.InvokeAsync("GetSmtpAuthenticationBypasses", new object[] {
                        authUsername,
                        authPassword}, this.GetSmtpAuthenticationBypassesOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion bridge for GetSmtpAuthenticationBypasses.
        /// </summary>
        private void OnGetSmtpAuthenticationBypassesOperationCompleted(object arg) {
            // The listing is dropped if no handler is attached.
            if ((this.GetSmtpAuthenticationBypassesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises GetSmtpAuthenticationBypassesCompleted with Results, Error, Cancelled and
                // UserState.
                this.GetSmtpAuthenticationBypassesCompleted(this, new GetSmtpAuthenticationBypassesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ListSystemAdmins", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SystemAdminListResult ListSystemAdmins(string authUsername, string authPassword) {
            // Blocking admin listing that sends only the credentials and deserializes the reply as
            // SystemAdminListResult.
            object[] results = this.Invoke("ListSystemAdmins", new object[] {
                        authUsername,
                        authPassword});
            // The admin list result is at index 0.
            return ((SystemAdminListResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListSystemAdmins(string authUsername, string authPassword, System.AsyncCallback callback, object asyncState) {
            // Begin half of ListSystemAdmins; the returned IAsyncResult must go to
            // EndListSystemAdmins.
            return this.BeginInvoke("ListSystemAdmins", new object[] {
                        authUsername,
                        authPassword}, callback, asyncState);
        }
        
        /// <remarks/>
        public SystemAdminListResult EndListSystemAdmins(System.IAsyncResult asyncResult) {
            // Waits for the admin listing and rethrows any fault.
            object[] results = this.EndInvoke(asyncResult);
            // Cast to the same SystemAdminListResult the blocking call returns.
            return ((SystemAdminListResult)(results[0]));
        }
        
        /// <remarks/>
        public void ListSystemAdminsAsync(string authUsername, string authPassword) {
            // Delegates to the three-argument overload with a null userState, so the completed
            // event reports no caller state.
            this.ListSystemAdminsAsync(authUsername, authPassword, null);
        }
    }
}

#pragma warning restore 1591
