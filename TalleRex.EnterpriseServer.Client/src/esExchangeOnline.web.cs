/*
 * Client-side proxy that forwards mailbox, group, account and public-folder administration calls
 * to a remote SOAP service and hands back the service's answers. Each method follows the same
 * path: its attribute fixes a document/literal, wrapped SOAP action under one shared request and
 * response namespace, and its body packs the arguments in parameter order into an object array for
 * the inherited Invoke. Every non-void method then casts the first element of the returned array
 * to its declared type. The class declares no fields, so it holds no state of its own between
 * calls. The integer itemId leads every argument list.
 */
namespace TalleRex.EnterpriseServer {
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using TalleRex.Core.Web;
    
    
    public partial class esExchangeOnline : TalleRex.Core.Web.ServiceProxy, IesExchangeOnlineContract {
        #region IesExchangeOnlineContract
        /// <summary>
        /// The SOAP action is the shared namespace followed by the operation name. Wrapped style
        /// sends the parameters as child elements of one element named after the operation, and
        /// Literal adds no SOAP-encoding type information to them.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/MoveTransportRule", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool MoveTransportRule(int itemId, string identity, bool moveDown) {
            // The array keeps the parameter list's order (itemId, identity, moveDown), so
            // reordering or adding a parameter means changing this array the same way; the
            // direction flag passes through unchanged.
            object[] results = this.Invoke("MoveTransportRule", new object[] {
									itemId,
									identity,
									moveDown});
            // results[0] carries the single return value. Unboxing it to bool throws
            // NullReferenceException when it is null and InvalidCastException when it holds
            // another type, so a missing answer surfaces as an exception rather than as false.
            return ((bool)(results[0]));
        }
        

        /// <summary>
        /// Only itemId is sent, so the result is whatever the service returns for that item as a
        /// whole; this layer applies no paging or filtering.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetExchangeOnlineDynamicDistributionGroups", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup[] GetExchangeOnlineDynamicDistributionGroups(int itemId) {
            object[] results = this.Invoke("GetExchangeOnlineDynamicDistributionGroups", new object[] {
									itemId});
            // Casting a null reference to an array type yields null rather than throwing, so
            // callers have to handle a null array as well as an empty one.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup[])(results[0]));
        }

        /// <summary>
        /// The identity string is sent exactly as given; null or empty values are not checked here
        /// and reach the service unchanged.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetExchangeOnlineDynamicDistributionGroup", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup GetExchangeOnlineDynamicDistributionGroup(int itemId, string identity) {
            object[] results = this.Invoke("GetExchangeOnlineDynamicDistributionGroup", new object[] {
									itemId,
									identity});
            // A null result passes through the reference cast as null, which callers can meet when
            // nothing matches the identity.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup)(results[0]));
        }

        /// <summary>
        /// Unlike the update and remove calls beside it, this one answers with a string, not a
        /// success flag. The whole group object travels as a single argument element.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CreateExchangeOnlineDynamicDistributionGroup", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CreateExchangeOnlineDynamicDistributionGroup(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup group) {
            object[] results = this.Invoke("CreateExchangeOnlineDynamicDistributionGroup", new object[] {
									itemId,
									group});
            // A null string comes back as null; any non-string result raises InvalidCastException
            // at this cast.
            return ((string)(results[0]));
        }
        

        /// <summary>
        /// Takes the same group type as the create call, so a member added to that type reaches
        /// both operations; the answer is a bool instead of a string.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateExchangeOnlineDynamicDistributionGroup", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdateExchangeOnlineDynamicDistributionGroup(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup group) {
            object[] results = this.Invoke("UpdateExchangeOnlineDynamicDistributionGroup", new object[] {
									itemId,
									group});
            return ((bool)(results[0]));
        }

        /// <summary>
        /// Removal is keyed by the identity string alone, alongside itemId.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/RemoveExchangeOnlineDynamicDistributionGroup", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool RemoveExchangeOnlineDynamicDistributionGroup(int itemId, string identity) {
            object[] results = this.Invoke("RemoveExchangeOnlineDynamicDistributionGroup", new object[] {
									itemId,
									identity});
            // Exceptions from Invoke or from this unboxing are the only failure signal besides a
            // false result.
            return ((bool)(results[0]));
        }
        

        /// <summary>
        /// Group settings are read and written one aspect at a time. Each Get in this run (mail
        /// tip, delivery management, delegation, message approval, email options) has an Update
        /// taking the same settings type, so a change is a Get, an edit, then an Update.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDynamicDistributionGroupMailTip", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(int itemId, string identity) {
            object[] results = this.Invoke("GetDynamicDistributionGroupMailTip", new object[] {
									itemId,
									identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMailTip)(results[0]));
        }
        
        /// <summary>
        /// The Update takes no identity argument, so the settings object is the whole payload next
        /// to itemId.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateDynamicDistributionGroupMailTip", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdateDynamicDistributionGroupMailTip(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMailTip group) {
            object[] results = this.Invoke("UpdateDynamicDistributionGroupMailTip", new object[] {
									itemId,
									group});
            // A false result and an exception are distinct outcomes; only the exception path
            // carries detail.
            return ((bool)(results[0]));
        }
        

        /// <summary>
        /// Identity-keyed read whose returned object is the exact type the matching Update below
        /// expects.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDynamicDistributionGroupDeliveryManagement", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(int itemId, string identity) {
            object[] results = this.Invoke("GetDynamicDistributionGroupDeliveryManagement", new object[] {
									itemId,
									identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDeliveryManagement)(results[0]));
        }

        /// <summary>
        /// Like the other setting updates, it sends the object read earlier, with any edits, back
        /// as a single element.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateDynamicDistributionGroupDeliveryManagement", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdateDynamicDistributionGroupDeliveryManagement(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDeliveryManagement group) {
            object[] results = this.Invoke("UpdateDynamicDistributionGroupDeliveryManagement", new object[] {
									itemId,
									group});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// The same pattern as the other setting reads: itemId plus identity in, one settings
        /// object out.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDynamicDistributionGroupDelegation", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(int itemId, string identity) {
            object[] results = this.Invoke("GetDynamicDistributionGroupDelegation", new object[] {
									itemId,
									identity});
            // A null result passes through the cast as null rather than raising.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDelegation)(results[0]));
        }
        
        /// <summary>
        /// The bool answer comes from unboxing results[0], so a null response throws rather than
        /// reading as false.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateDynamicDistributionGroupDelegation", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdateDynamicDistributionGroupDelegation(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDelegation group) {
            object[] results = this.Invoke("UpdateDynamicDistributionGroupDelegation", new object[] {
									itemId,
									group});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Reads the settings object that the update below takes back.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDynamicDistributionGroupMessageApproval", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(int itemId, string identity) {
            object[] results = this.Invoke("GetDynamicDistributionGroupMessageApproval", new object[] {
									itemId,
									identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMessageApproval)(results[0]));
        }
        
        /// <summary>
        /// Sends the full settings object, not a difference, so fields left unset on it are sent in
        /// that state too.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateDynamicDistributionGroupMessageApproval", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdateDynamicDistributionGroupMessageApproval(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMessageApproval group) {
            object[] results = this.Invoke("UpdateDynamicDistributionGroupMessageApproval", new object[] {
									itemId,
									group});
            return ((bool)(results[0]));
        }
        

        /// <summary>
        /// The last of the paired setting reads; itemId and identity are forwarded unchanged.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDynamicDistributionGroupEmailOptions", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(int itemId, string identity) {
            object[] results = this.Invoke("GetDynamicDistributionGroupEmailOptions", new object[] {
									itemId,
									identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupEmailOptions)(results[0]));
        }
        
        /// <summary>
        /// Mirrors its Get: same settings type in, bool out.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateDynamicDistributionGroupEmailOptions", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdateDynamicDistributionGroupEmailOptions(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupEmailOptions group) {
            object[] results = this.Invoke("UpdateDynamicDistributionGroupEmailOptions", new object[] {
									itemId,
									group});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Keyed by itemId only and returns an array; no identity narrows the result.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetRMSTemplate", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineRMSTemplate[] GetRMSTemplate(int itemId) {
            object[] results = this.Invoke("GetRMSTemplate", new object[] {
									itemId});
            // A null array passes through this cast, so callers need a null check before indexing.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineRMSTemplate[])(results[0]));
        }
        

        /// <summary>
        /// Same itemId-only, array-returning shape as the call above.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetOMEConfiguration", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineOMEConfiguration[] GetOMEConfiguration(int itemId) {
            object[] results = this.Invoke("GetOMEConfiguration", new object[] {
									itemId});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineOMEConfiguration[])(results[0]));
        }
        

        /// <summary>
        /// Another itemId-only array read; a null result comes back as null rather than an
        /// exception.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDataClassification", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDataClassification[] GetDataClassification(int itemId) {
            object[] results = this.Invoke("GetDataClassification", new object[] {
									itemId});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDataClassification[])(results[0]));
        }
        

        /// <summary>
        /// accountTypes is a single string passed unparsed, so its format is whatever the service
        /// accepts; nothing splits or validates it here.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetExchangeOnlineAccounts", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.HostedSolution.ExchangeAccount[] GetExchangeOnlineAccounts(int itemId, string accountTypes) {
            // Two values travel, in parameter order: itemId, then accountTypes.
            object[] results = this.Invoke("GetExchangeOnlineAccounts", new object[] {
									itemId,
									accountTypes});
            return ((TalleRex.Providers.HostedSolution.ExchangeAccount[])(results[0]));
        }

        /// <summary>
        /// Both keys are integers; accountId is sent as is, with no range check, so zero or
        /// negative values reach the service.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAccountById", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.HostedSolution.ExchangeAccount GetAccountById(int itemId, int accountId) {
            object[] results = this.Invoke("GetAccountById", new object[] {
									itemId,
									accountId});
            return ((TalleRex.Providers.HostedSolution.ExchangeAccount)(results[0]));
        }

        /// <summary>
        /// The three optional flags default to true, false and false. C# fills defaults in at each
        /// call site, so all ten values are always sent, and a changed default reaches callers only
        /// once they are recompiled.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetExchangeOnlineMailboxes", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxesPaged GetExchangeOnlineMailboxes(int itemId, string accountTypes, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool writeErrorToLog = true, bool populateEmailSecurity = false, bool simpleVariant = false) {
            // Filter, sort and paging arguments go through unchecked: a startRow or maximumRows of
            // zero or below, or null filter strings, reach the service unchanged. The order here
            // must track the parameter list, flags included.
            object[] results = this.Invoke("GetExchangeOnlineMailboxes", new object[] {
									itemId,
									accountTypes,
									filterColumn,
									filterValue,
									sortColumn,
									startRow,
									maximumRows,
									writeErrorToLog,
									populateEmailSecurity,
									simpleVariant});
            // The paged result is one object rather than an array; a null answer passes through as
            // null.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxesPaged)(results[0]));
        }

        /// <summary>
        /// Same filter, sort and paging arguments as the mailbox listing, without the account-type
        /// string or the optional flags, so six values are sent.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetExchangeOnlinePublicFolders", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlinePublicFoldersPaged GetExchangeOnlinePublicFolders(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            // The array order (itemId, filterColumn, filterValue, sortColumn, startRow,
            // maximumRows) follows the parameter list.
            object[] results = this.Invoke("GetExchangeOnlinePublicFolders", new object[] {
									itemId,
									filterColumn,
									filterValue,
									sortColumn,
									startRow,
									maximumRows});
            // Reference cast: a null result stays null, and a result of another type raises
            // InvalidCastException.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlinePublicFoldersPaged)(results[0]));
        }

        /// <summary>
        /// Mailbox reads in this group are keyed by mailboxName rather than identity; the string is
        /// forwarded without checking.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetExchangeOnlineMaiboxGeneralData", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxGeneral GetExchangeOnlineMaiboxGeneralData(int itemId, string mailboxName) {
            object[] results = this.Invoke("GetExchangeOnlineMaiboxGeneralData", new object[] {
									itemId,
									mailboxName});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxGeneral)(results[0]));
        }

        /// <summary>
        /// Same mailboxName-keyed shape as the general-data read above, returning a
        /// contact-information object.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetExchangeOnlineMaiboxContactInformation", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxContactInformation GetExchangeOnlineMaiboxContactInformation(int itemId, string mailboxName) {
            object[] results = this.Invoke("GetExchangeOnlineMaiboxContactInformation", new object[] {
									itemId,
									mailboxName});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxContactInformation)(results[0]));
        }

        /// <summary>
        /// Also keyed by mailboxName; returns a single mail-tips object rather than an array.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetExchangeOnlineMaiboxMailTip", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMailTips GetExchangeOnlineMaiboxMailTip(int itemId, string mailboxName) {
            object[] results = this.Invoke("GetExchangeOnlineMaiboxMailTip", new object[] {
									itemId,
									mailboxName});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMailTips)(results[0]));
        }
        
        /// <summary>
        /// Keyed by identity and returns an array, so a mailbox with several addresses yields
        /// several elements.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetMailboxEmailAddress", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[] GetMailboxEmailAddress(int itemId, string identity) {
            object[] results = this.Invoke("GetMailboxEmailAddress", new object[] {
									itemId,
									identity});
            // A null array from the service passes through as null; an empty array and null are
            // distinct cases for callers.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[])(results[0]));
        }
        

        /// <summary>
        /// Reads the mail-flow object that SetMailboxMailFlow below sends back.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetMailboxMailFlow", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMailFlow GetMailboxMailFlow(int itemId, string identity) {
            object[] results = this.Invoke("GetMailboxMailFlow", new object[] {
									itemId,
									identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMailFlow)(results[0]));
        }

        /// <summary>
        /// Unlike the group setting updates, this setter takes the identity and the mail-flow
        /// object as separate arguments.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetMailboxMailFlow", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetMailboxMailFlow(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMailFlow mailFlow) {
            // Invoke's result array is discarded, so success is known only from the absence of an
            // exception.
            this.Invoke("SetMailboxMailFlow", new object[] {
									itemId,
									identity,
									mailFlow});
        }

        /// <summary>
        /// accountTypeId is a plain integer passed through without range checks.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetMailboxType", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int SetMailboxType(int itemId, string identity, int accountTypeId) {
            object[] results = this.Invoke("SetMailboxType", new object[] {
									itemId,
									identity,
									accountTypeId});
            // The returned int is unboxed directly, and unboxing needs the exact type: a boxed
            // long would throw InvalidCastException and a null would throw NullReferenceException.
            return ((int)(results[0]));
        }

        /// <summary>
        /// Keyed by mailboxName, like the general-data and contact reads.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetMailboxOrganization", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxOrganization GetMailboxOrganization(int itemId, string mailboxName) {
            object[] results = this.Invoke("GetMailboxOrganization", new object[] {
									itemId,
									mailboxName});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxOrganization)(results[0]));
        }

        /// <summary>
        /// Another mailboxName-keyed read returning a single usage object.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetMailboxUsage", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxUsage GetMailboxUsage(int itemId, string mailboxName) {
            object[] results = this.Invoke("GetMailboxUsage", new object[] {
									itemId,
									mailboxName});
            // A null answer comes back as null through this reference cast.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxUsage)(results[0]));
        }
        #endregion
    }
}
