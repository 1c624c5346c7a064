/*
 * Exposes Exchange Online administration as a single set of web operations. The areas covered are
 * mailboxes, public folders, distribution and dynamic groups, contacts, retention, journaling,
 * connectors, mobile devices, email security, and mailbox and transport rules. Each operation is
 * reachable through the ASMX stack and through WCF with web-HTTP verb attributes. Every method but
 * three hands its arguments straight to a static ExchangeOnlineController method; the other three
 * call DataProvider directly. The class has no fields, so requests share no state here, this layer
 * imposes no order between calls, and nothing catches an exception raised below. The using aliases
 * make several short type names resolve to the ExchangeOnlineServices types rather than to a type
 * of the same name elsewhere.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.Services;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.ExchangeOnlineServices.Contacts;
using TalleRex.Providers.ExchangeOnlineServices.DistributionGroups;
using TalleRex.Providers.ExchangeOnlineServices.Journaling;
using TalleRex.Providers.ExchangeOnlineServices.Retentions;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.Common;
using ExchangeOnlineAccount = TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineAccount;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Activation;
using ExchangeOnlineMailboxRuleInstance = TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleInstance;
using ExchangeOnlineMailboxRuleMessageClassification = TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleMessageClassification;
using ExchangeOnlineAssociateMailboxRuleModel = TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineAssociateMailboxRuleModel;
using ExchangeOnlineDissociateMailboxRuleModel = TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDissociateMailboxRuleModel;
using ExchangeOnlineMailboxRule = TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule;
using ExchangeOnlineDistributionGroup = TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroup;
using ExchangeOnlineDynamicDistributionGroup = TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup;
using TalleRex.Providers.EmailSecurity;
using ExchangeOnlineMailboxStorageUsageDetailedExtended = TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxStorageUsageDetailedExtended;
using System.Web.Http;
using ExchangeOnlineAuditSummaryReport = TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineAuditSummaryReport;
using ExchangeOnlineSubscribedAuditReport = TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineSubscribedAuditReport;

namespace TalleRex.EnterpriseServer.WebServices
{
    /// <summary>
    /// Serves as both an ASMX web service and a WCF service. Both attributes use the same
    /// namespace, so SOAP clients of either stack see one contract. Operation names are the wire
    /// contract: renaming a public method here breaks existing clients even when the controller
    /// call stays the same.
    /// </summary>
    [WebService(Namespace = "http://smbsaas/TalleRex/enterpriseserver")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [Microsoft.Web.Services3.Policy("ServerPolicy")]
    [ToolboxItem(false)]
    [ServiceContract(Namespace = "http://smbsaas/TalleRex/enterpriseserver")]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    public class esExchangeOnline : WebService
    {
        /// <summary>
        /// Returns one page of mailboxes as an ExchangeOnlineMailboxesPaged. The three trailing
        /// flags have signature defaults, and those defaults take effect only for callers compiled
        /// against this class. With the defaults, writeErrorToLog is true and both
        /// populateEmailSecurity and simpleVariant are false. accountTypes is a plain string whose
        /// format is interpreted below this layer.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineMailboxesPaged GetExchangeOnlineMailboxes(int itemId, string accountTypes, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows, bool writeErrorToLog = true, bool populateEmailSecurity = false, bool simpleVariant = false)
        {
            // Paging, filtering and sorting arguments are forwarded unchanged, so any range checks
            // on startRow and maximumRows happen in the controller.
            return ExchangeOnlineController.GetExchangeOnlineMailboxes(itemId, accountTypes, filterColumn, filterValue, sortColumn, startRow,
                maximumRows, writeErrorToLog, populateEmailSecurity, simpleVariant);
        }

        /// <summary>
        /// Uses the same filter, sort and paging arguments as the mailbox listing, but takes no
        /// account types and no trailing flags. The paged result is built entirely by the
        /// controller.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlinePublicFoldersPaged GetExchangeOnlinePublicFolders(int itemId, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows)
        {
            return ExchangeOnlineController.GetExchangeOnlinePublicFolders(itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        /// <summary>
        /// Reads general data for the mailbox named by mailboxName. The result type is the one
        /// SaveExchangeOnlineMailboxGeneralData and CreateExchangeOnlineMailbox accept, so a client
        /// can read the object, edit it and send it back.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineMailboxGeneral GetExchangeOnlineMaiboxGeneralData(int itemId, string mailboxName)
        {
            return ExchangeOnlineController.GetExchangeOnlineMaiboxGeneralData(itemId, mailboxName);
        }

        /// <summary>
        /// Read side of SaveExchangeOnlineMailboxContactInformation, which takes the same
        /// ExchangeOnlineMailboxContactInformation type, so the two calls form a round trip.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineMailboxContactInformation GetExchangeOnlineMaiboxContactInformation(int itemId, string mailboxName)
        {
            return ExchangeOnlineController.GetExchangeOnlineMaiboxContactInformation(itemId, mailboxName);
        }
        
        /// <summary>
        /// Read side of SaveExchangeOnlineMailboxTip. Both calls use ExchangeOnlineMailboxMailTips
        /// and key the mailbox by name.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineMailboxMailTips GetExchangeOnlineMaiboxMailTip(int itemId, string mailboxName)
        {
            return ExchangeOnlineController.GetExchangeOnlineMaiboxMailTip(itemId, mailboxName);
        }

        /// <summary>
        /// Keys the mailbox by identity rather than by mailboxName. The list it returns has the
        /// element type SaveMailBoxAddresses accepts, but that save call keys the mailbox by name
        /// and also needs an accountId, so a client has to hold both keys.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public List<ExchangeOnlineEmailAddress> GetMailboxEmailAddress(int itemId, string identity)
        {
            return ExchangeOnlineController.GetMailboxEmailAddress(itemId, identity);
        }

        /// <summary>
        /// Read side of SetMailboxMailFlow. Both calls use ExchangeOnlineMailboxMailFlow and key
        /// the mailbox by identity.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineMailboxMailFlow GetMailboxMailFlow(int itemId, string identity)
        {
            return ExchangeOnlineController.GetMailboxMailFlow(itemId, identity);
        }

        /// <summary>
        /// Mapped to PATCH for web-HTTP callers. It returns nothing, so success shows only as the
        /// absence of a fault from the controller call.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SetMailboxMailFlow(int itemId, string identity, ExchangeOnlineMailboxMailFlow mailFlow)
        {
            ExchangeOnlineController.SetMailboxMailFlow(itemId, identity, mailFlow);
        }

        /// <summary>
        /// Mapped to PATCH. accountTypeId and the int result both pass through untouched, and this
        /// layer gives neither value any meaning.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public int SetMailboxType(int itemId, string identity, int accountTypeId)
        {
            // The service operation is SetMailboxType, but the controller method is spelled
            // SetMailBoxType. Keep the public name unchanged for clients.
            return ExchangeOnlineController.SetMailBoxType(itemId, identity, accountTypeId);
        }

        /// <summary>
        /// The read type is ExchangeOnlineMailboxOrganization. SaveMailboxOrganization takes a
        /// different type, ExchangeOnlineMailboxOrganizationUpdate, so a client builds the update
        /// separately from what it read.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineMailboxOrganization GetMailboxOrganization(int itemId, string mailboxName)
        {
            return ExchangeOnlineController.GetMailboxOrganization(itemId, mailboxName);
        }

        /// <summary>
        /// No operation in this class accepts an ExchangeOnlineMailboxUsage, so usage is only ever
        /// read through this service.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineMailboxUsage GetMailboxUsage(int itemId, string mailboxName)
        {
            return ExchangeOnlineController.GetMailboxUsage(itemId, mailboxName);
        }

        /// <summary>
        /// The write side, SaveMailboxDelegation, takes ExchangeOnlineMailboxDelegationUpdate
        /// rather than the ExchangeOnlineMailboxDelegation returned here.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineMailboxDelegation GetMailboxDelegation(int itemId, string mailboxName)
        {
            return ExchangeOnlineController.GetMailboxDelegation(itemId, mailboxName);
        }

        /// <summary>
        /// Has the same filter, sort and paging shape as the public folder listing. Compare
        /// GetExchangeOnlineDynamicDistributionGroups, which returns an unpaged list.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineDistributionGroupsPaged GetExchangeOnlineDistributionGroups(int itemId, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows)
        {
            return ExchangeOnlineController.GetExchangeOnlineDistributionGroups(itemId, filterColumn, filterValue, sortColumn,
                startRow, maximumRows);
        }

        /// <summary>
        /// Paired with SaveMailboxMemberOf, which takes an ExchangeOnlineMailboxMemberOfUpdate
        /// instead of this read type.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineMailboxMemberOf GetMailboxMemberOf(int itemId, string mailboxName)
        {
            return ExchangeOnlineController.GetMailboxMemberOf(itemId, mailboxName);
        }

        /// <summary>
        /// Sends the whole ExchangeOnlineMailboxGeneral object. How fields the caller left unset
        /// are treated is decided in the controller, not in this method.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SaveExchangeOnlineMailboxGeneralData(int itemId, string mailboxName, ExchangeOnlineMailboxGeneral generalInfo)
        {
            ExchangeOnlineController.SaveExchangeOnlineMailboxGeneralData(itemId, mailboxName, generalInfo);
        }

        /// <summary>
        /// No operation in this class returns an ExchangeOnlineMailBoxCustomAttributes, so this
        /// service offers custom attributes in the write direction only.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SaveExchangeOnlineMailboxCustomAttributes(int itemId, string mailboxName, ExchangeOnlineMailBoxCustomAttributes attributes)
        {
            ExchangeOnlineController.SaveExchangeOnlineMailboxCustomAttributes(itemId, mailboxName, attributes);
        }

        /// <summary>
        /// Mapped to PATCH. The contact object is forwarded without checks, so a null value reaches
        /// the controller as sent.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SaveExchangeOnlineMailboxContactInformation(int itemId, string mailboxName, ExchangeOnlineMailboxContactInformation contact)
        {
            ExchangeOnlineController.SaveExchangeOnlineMailboxContactInformation(itemId, mailboxName, contact);
        }
        
        /// <summary>
        /// Write side of GetExchangeOnlineMaiboxMailTip. It takes the same tips type and the same
        /// mailbox name key.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SaveExchangeOnlineMailboxTip(int itemId, string mailboxName, ExchangeOnlineMailboxMailTips tip)
        {
            ExchangeOnlineController.SaveExchangeOnlineMailboxTip(itemId, mailboxName, tip);
        }

        /// <summary>
        /// Takes the list in the shape GetMailboxEmailAddress returns. The mailbox name, the list
        /// and accountId reach the controller in the order they arrive.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SaveMailBoxAddresses(int itemId, string mailboxName, List<ExchangeOnlineEmailAddress> addresses, int accountId)
        {
            // accountId is forwarded alongside the mailbox name, and the controller receives both.
            ExchangeOnlineController.SaveMailBoxAddresses(itemId, mailboxName, addresses, accountId);
        }

        /// <summary>
        /// Mapped to PATCH. It takes the update type rather than the
        /// ExchangeOnlineMailboxOrganization that GetMailboxOrganization returns.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SaveMailboxOrganization(int itemId, string mailboxName, ExchangeOnlineMailboxOrganizationUpdate organization)
        {
            ExchangeOnlineController.SaveMailboxOrganization(itemId, mailboxName, organization);
        }

        /// <summary>
        /// Mapped to PATCH. It takes the delegation update type, so it is not a direct round trip
        /// with GetMailboxDelegation.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SaveMailboxDelegation(int itemId, string mailboxName, ExchangeOnlineMailboxDelegationUpdate delegation)
        {
            ExchangeOnlineController.SaveMailboxDelegation(itemId, mailboxName, delegation);
        }

        /// <summary>
        /// All five values pass through unchanged. This layer does not check that
        /// forwardingAccountName is set when enableForwarding is true, and it does not look at
        /// forwardToBoth when forwarding is off.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SetForwardingAddress(int itemId, string accountName, bool enableForwarding, string forwardingAccountName, bool forwardToBoth)
        {
            ExchangeOnlineController.SetForwardingAddress(itemId, accountName, enableForwarding, forwardingAccountName, forwardToBoth);
        }

        /// <summary>
        /// Mapped to PATCH. The member-of update object goes to the controller as received.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SaveMailboxMemberOf(int itemId, string mailboxName, ExchangeOnlineMailboxMemberOfUpdate memberOfList)
        {
            ExchangeOnlineController.SaveMailboxMemberOf(itemId, mailboxName, memberOfList);
        }

        /// <summary>
        /// Read side of SaveMailboxFeatures. Both calls use ExchangeOnlineMailoboxFeatures and key
        /// the mailbox by name.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineMailoboxFeatures GetMailboxFeatures(int itemId, string mailboxName)
        {
            return ExchangeOnlineController.GetMailboxFeatures(itemId, mailboxName);
        }

        /// <summary>
        /// Sends the whole features object back to the controller. Any partial-update behaviour is
        /// decided there.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SaveMailboxFeatures(int itemId, string mailboxName, ExchangeOnlineMailoboxFeatures features)
        {
            ExchangeOnlineController.SaveMailboxFeatures(itemId, mailboxName, features);
        }
        
        /// <summary>
        /// Returns the controller's bool unchanged. The domain string is neither trimmed nor
        /// validated here, so an empty or null value reaches the controller as sent.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public bool CheckIfDomainIsAccepted(int itemId, string domain)
        {
            return ExchangeOnlineController.CheckIfDomainIsAccepted(itemId, domain);
        }

        /// <summary>
        /// Mapped to POST and returns nothing, so this call gives the caller no identifier for the
        /// new group.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        public void CreateDistributionGroup(int itemId, ExchangeOnlineCreateDistributionGroup newGroup)
        {
            ExchangeOnlineController.CreateDistributionGroup(itemId, newGroup);
        }

        /// <summary>
        /// The elements are ExchangeAccount, not the aliased ExchangeOnlineAccount used by
        /// GetAccount and SetAlternateJournalingAddress.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        public void ImportDistributionGroupsFromExchange(int itemId, ExchangeAccount[] groupsForImport)
        {
            // The array from the caller is forwarded as is. An empty or null array reaches the
            // controller unchanged.
            ExchangeOnlineController.ImportDistributionGroupsFromExchange(itemId, groupsForImport);
        }

        /// <summary>
        /// Mapped to DELETE. The group is keyed by a string named identifier where the other group
        /// calls use identity; both kinds of key are forwarded unchanged.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        public void DeleteDistributionGroup(int itemId, string identifier)
        {
            ExchangeOnlineController.DeleteDistributionGroup(itemId, identifier);
        }

        /// <summary>
        /// Keys the group by identity. The matching setter takes no identity argument, so any key
        /// for the group has to travel inside the settings object.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineDistributionGroupGeneralSettings GetDistributionGroupGeneralSettings(int itemId, string identity)
        {
            return ExchangeOnlineController.GetDistributionGroupGeneralSettings(itemId, identity);
        }

        /// <summary>
        /// Only itemId and newSettings reach the controller, so whatever picks the target group
        /// comes from inside newSettings.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SetDistributionGroupGeneralSettings(int itemId, ExchangeOnlineDistributionGroupGeneralSettings newSettings)
        {
            ExchangeOnlineController.SetDistributionGroupGeneralSettings(itemId, newSettings);
        }

        /// <summary>
        /// Mapped to POST. The group is named by groupName and the member by primary email address,
        /// not by identity. No operation in this class removes a member.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        public void AddDistributionGroupMember(int itemId, string groupName, string mailboxPrimaryEmailAddress)
        {
            ExchangeOnlineController.AddDistributionGroupMember(itemId, groupName, mailboxPrimaryEmailAddress);
        }

        /// <summary>
        /// Returns a single mailbox by identity, where the paged listing returns many at once.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineMailbox GetExchangeOnlineMailbox(int itemId, string identity)
        {
            return ExchangeOnlineController.GetExchangeOnlineMailbox(itemId, identity);
        }

        /// <summary>
        /// Returns the list type that SetDistributionGroupEmailAdresses accepts, so a client can
        /// edit the list and send it back under the same identity.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public List<ExchangeOnlineEmailAddress> GetDistributionGroupEmailAdresses(int itemId, string identity)
        {
            // The public operation keeps the spelling "Adresses" while the controller uses
            // "Addresses". Changing the public name changes the contract.
            return ExchangeOnlineController.GetDistributionGroupEmailAddresses(itemId, identity);
        }

        /// <summary>
        /// Mapped to PATCH. The addresses list is forwarded as given, so an empty or null list
        /// reaches the controller unchanged.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SetDistributionGroupEmailAdresses(int itemId, string identity, List<ExchangeOnlineEmailAddress> addresses)
        {
            // As with the getter, the public spelling "Adresses" is part of the contract and
            // differs from the controller name.
            ExchangeOnlineController.SetDistributionGroupEmailAddresses(itemId, identity, addresses);
        }

        /// <summary>
        /// Mapped to POST, so for web-HTTP callers the address object travels in the request body
        /// rather than the query string. The bool answer comes straight from the controller.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        public bool CheckEmailAdressesAvailability(int itemId, ExchangeOnlineEmailAddress address)
        {
            return ExchangeOnlineController.CheckEmailAdressesAvailability(itemId, address);
        }

        /// <summary>
        /// Returns a single group by identity, using the ExchangeOnlineDistributionGroup type
        /// pinned by the alias at the top of the file.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineDistributionGroup GetDistributionGroup(int itemId, string identity)
        {
            // Published as GetDistributionGroup but backed by GetExchangeOnlineDistributionGroup.
            return ExchangeOnlineController.GetExchangeOnlineDistributionGroup(itemId, identity);
        }

        /// <summary>
        /// Returns the groups this group belongs to as a plain list, while the setter takes an
        /// ExchangeOnlineDistributionGroupMemberOfUpdate.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public List<ExchangeOnlineDistributionGroup> GetDistributionGroupMemberOf(int itemId, string identity)
        {
            return ExchangeOnlineController.GetDistributionGroupMemberOf(itemId, identity);
        }

        /// <summary>
        /// Mapped to PATCH. The identity and the update object are forwarded separately, in that
        /// order.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SetDistributionGroupMemberOf(int itemId, string identity, ExchangeOnlineDistributionGroupMemberOfUpdate update)
        {
            ExchangeOnlineController.SetDistributionGroupMemberOf(itemId, identity, update);
        }

        /// <summary>
        /// Read side of SetDistributionGroupPermissions. Both calls use
        /// ExchangeOnlineDistributionGroupPermissions, so the object can make a round trip.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineDistributionGroupPermissions GetDistributionGroupPermissions(int itemId, string identity)
        {
            return ExchangeOnlineController.GetDistributionGroupPermissions(itemId, identity);
        }

        /// <summary>
        /// Mapped to PATCH. The permissions object is sent whole, with the group keyed by identity.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SetDistributionGroupPermissions(int itemId, string identity, ExchangeOnlineDistributionGroupPermissions permissions)
        {
            ExchangeOnlineController.SetDistributionGroupPermissions(itemId, identity, permissions);
        }

        /// <summary>
        /// Read side of SetMailboxOofSettings. Both calls use ExchangeOnlineOutOfOffice and key the
        /// mailbox by identity.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineOutOfOffice GetMailboxOofSettings(int itemId, string identity)
        {
            return ExchangeOnlineController.GetMailboxOofSettings(itemId, identity);
        }

        /// <summary>
        /// Mapped to PATCH. The out-of-office settings reach the controller unchanged.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SetMailboxOofSettings(int itemId, string identity, ExchangeOnlineOutOfOffice settings)
        {
            ExchangeOnlineController.SetMailboxOofSettings(itemId, identity, settings);
        }

        /// <summary>
        /// Read side of SetDistributionGroupMailFlow. Both calls use
        /// ExchangeOnlineDistributionGroupMailFlow.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineDistributionGroupMailFlow GetDistributionGroupMailFlow(int itemId, string identity)
        {
            return ExchangeOnlineController.GetDistributionGroupMailFlow(itemId, identity);
        }

        /// <summary>
        /// Mapped to PATCH. It returns nothing, so only a fault tells the caller that the update
        /// failed.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SetDistributionGroupMailFlow(int itemId, string identity, ExchangeOnlineDistributionGroupMailFlow mailFlow)
        {
            ExchangeOnlineController.SetDistributionGroupMailFlow(itemId, identity, mailFlow);
        }

        /// <summary>
        /// Resolves an identity string to an int in the controller. The value returned when no
        /// account matches is decided there, not here.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public int GetAccountIdByEoIdentity(int itemId, string identity)
        {
            return ExchangeOnlineController.GetAccountIdByEoIdentity(itemId, identity);
        }

        /// <summary>
        /// Returns the aliased ExchangeOnlineAccount, which is the same type
        /// SetAlternateJournalingAddress accepts.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineAccount GetAccount(int itemId, string identity)
        {
            return ExchangeOnlineController.GetAccount(itemId, identity);
        }

        /// <summary>
        /// The contact listing uses the same filter, sort and paging arguments as the mailbox and
        /// group listings.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineContactsPaged GetMailContactsPaged(int itemId, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows)
        {
            return ExchangeOnlineController.GetMailContactsPaged(itemId, filterColumn, filterValue, sortColumn,
                startRow, maximumRows);
        }

        /// <summary>
        /// Mapped to DELETE. It returns nothing, so the caller gets no confirmation beyond the
        /// absence of a fault.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        public void RemoveContact(int itemId, string identity)
        {
            ExchangeOnlineController.RemoveContact(itemId, identity);
        }

        /// <summary>
        /// Creation takes ExchangeOnlineCreateContact, which is a different type from the
        /// ExchangeOnlineContact used by GetContact and SetContact. No identifier for the new
        /// contact comes back.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        public void CreateContact(int itemId, ExchangeOnlineCreateContact newContact)
        {
            ExchangeOnlineController.CreateContact(itemId, newContact);
        }

        /// <summary>
        /// Read side of SetContact. Both calls use ExchangeOnlineContact and key the contact by
        /// identity.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineContact GetContact(int itemId, string identity)
        {
            return ExchangeOnlineController.GetContact(itemId, identity);
        }

        /// <summary>
        /// The identity and the contact object are forwarded separately, so the key used comes from
        /// the identity argument.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SetContact(int itemId, string identity, ExchangeOnlineContact contact)
        {
            ExchangeOnlineController.SetContact(itemId, identity, contact);
        }

        /// <summary>
        /// Read side of SetContactMailFlow. Both calls use ExchangeOnlineContactMailFlow.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineContactMailFlow GetContactMailFlow(int itemId, string identity)
        {
            return ExchangeOnlineController.GetContactMailFlow(itemId, identity);
        }

        /// <summary>
        /// Mapped to PATCH. The flow object goes to the controller as received.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SetContactMailFlow(int itemId, string identity, ExchangeOnlineContactMailFlow flow)
        {
            ExchangeOnlineController.SetContactMailFlow(itemId, identity, flow);
        }

        /// <summary>
        /// Paged listing of retention policy tags, using the same argument shape as the other paged
        /// listings.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineRetentionPolicyTagsPaged GetRetentionPolicyTags(int itemId, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows)
        {
            return ExchangeOnlineController.GetRetentionPolicyTags(itemId, filterColumn, filterValue, sortColumn, startRow,
                maximumRows);
        }

        /// <summary>
        /// Returns a single tag by identity. UpdateRetentionPolicyTag takes this same type back.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineRetentionPolicyTag GetRetentionPolicyTag(int itemId, string identity)
        {
            return ExchangeOnlineController.GetRetentionPolicyTag(itemId, identity);
        }

        /// <summary>
        /// Unlike CreateRetentionPolicy, which returns nothing, this create returns the
        /// controller's ResultObject, and the outcome it reports comes back to the caller in that
        /// object.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        public ResultObject CreateRetentionPolicyTag(int itemId, ExchangeOnlineRetentionPolicyTag tag)
        {
            return ExchangeOnlineController.CreateRetentionPolicyTag(itemId, tag);
        }

        /// <summary>
        /// Takes no separate identity, so whatever identifies the tag to update travels inside tag.
        /// The controller's ResultObject is returned unchanged.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public ResultObject UpdateRetentionPolicyTag(int itemId, ExchangeOnlineRetentionPolicyTag tag)
        {
            return ExchangeOnlineController.UpdateRetentionPolicyTag(itemId, tag);
        }

        /// <summary>
        /// Mapped to DELETE and returns nothing, unlike the tag create and update calls, which
        /// return a ResultObject.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        public void RemoveRetentionPolicyTag(int itemId, string identity)
        {
            ExchangeOnlineController.RemoveRetentionPolicyTag(itemId, identity);
        }

        /// <summary>
        /// Paged listing of retention policies, using the same argument shape as the tag listing.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineRetentionPoliciesPaged GetRetentionPolicies(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow,
            int maximumRows)
        {
            return ExchangeOnlineController.GetRetentionPolicies(itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        /// <summary>
        /// Returns a single policy by identity. The create and update calls take this same type.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineRetentionPolicy GetRetentionPolicy(int itemId, string identity)
        {
            return ExchangeOnlineController.GetRetentionPolicy(itemId, identity);
        }

        /// <summary>
        /// Mapped to POST and returns nothing, so this call gives the caller no identifier for the
        /// new policy.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        public void CreateRetentionPolicy(int itemId, ExchangeOnlineRetentionPolicy policy)
        {
            ExchangeOnlineController.CreateRetentionPolicy(itemId, policy);
        }

        /// <summary>
        /// Takes no separate identity, unlike UpdateJournalingRule, so the policy object carries
        /// whatever picks the target.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void UpdateRetentionPolicy(int itemId, ExchangeOnlineRetentionPolicy policy)
        {
            ExchangeOnlineController.UpdateRetentionPolicy(itemId, policy);
        }

        /// <summary>
        /// Mapped to DELETE. The identity is forwarded unchanged.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        public void RemoveRetentionPolicy(int itemId, string identity)
        {
            ExchangeOnlineController.RemoveRetentionPolicy(itemId, identity);
        }

        /// <summary>
        /// Takes only itemId, so this contract has one transport configuration for each itemId.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineTransportConfig GetTransportConfig(int itemId)
        {
            return ExchangeOnlineController.GetTransportConfig(itemId);
        }

        /// <summary>
        /// Takes a whole ExchangeOnlineAccount, the type GetAccount returns, rather than an address
        /// string.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SetAlternateJournalingAddress(int itemId, ExchangeOnlineAccount account)
        {
            ExchangeOnlineController.SetAlternateJournalingAddress(itemId, account);
        }

        /// <summary>
        /// Paged journaling rules. GetJournalingRules below returns the whole set for the itemId
        /// without filtering or paging.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineJournalingRulesPaged GetJournalingRulesPaged(int itemId, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows)
        {
            return ExchangeOnlineController.GetJournalingRulesPaged(itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        /// <summary>
        /// Unpaged counterpart of GetJournalingRulesPaged. It accepts no filter or sort arguments.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public List<ExchangeOnlineJournalingRule> GetJournalingRules(int itemId)
        {
            return ExchangeOnlineController.GetJournalingRules(itemId);
        }

        /// <summary>
        /// Returns a single journaling rule by identity. UpdateJournalingRule takes the same type.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineJournalingRule GetJournalingRule(int itemId, string identity)
        {
            return ExchangeOnlineController.GetJournalingRule(itemId, identity);
        }

        /// <summary>
        /// Mapped to POST. The password is a string parameter handed to the controller as received,
        /// and no check on it happens in this layer. The controller's ResultObject is returned
        /// unchanged.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        public ResultObject CreateExchangeOnlineMailbox(int itemId, string mailboxName, string password, ExchangeOnlineMailboxGeneral generalInfo)
        {
            return ExchangeOnlineController.CreateExchangeOnlineMailbox(itemId, mailboxName, password, generalInfo);
        }

        /// <summary>
        /// Mapped to POST and returns nothing, so no identity for the new rule comes back from this
        /// call.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        public void CreateJournalingRule(int itemId, ExchangeOnlineJournalingRule rule)
        {
            ExchangeOnlineController.CreateJournalingRule(itemId, rule);
        }

        /// <summary>
        /// Creates a journaling rule contact from the given object. It returns nothing.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        public void CreateJournalingRuleContact(int itemId, ExchangeOnlineJournalingRuleContact contact)
        {
            ExchangeOnlineController.CreateJournalingRuleContact(itemId, contact);
        }

        /// <summary>
        /// Returns the connector list for the itemId, with no paging or filtering.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public List<ExchangeOnlineOutboundConnector> GetOutboundConnectorList(int itemId)
        {
            return ExchangeOnlineController.GetOutboundConnectorList(itemId);
        }

        /// <summary>
        /// Returns a single connector by identity. SetOutboundConnector takes this same type back.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineOutboundConnector GetOutboundConnector(int itemId, string identity)
        {
            return ExchangeOnlineController.GetOutboundConnector(itemId, identity);
        }

        /// <summary>
        /// Takes no identity argument, so the connector object itself carries whatever picks the
        /// target.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SetOutboundConnector(int itemId, ExchangeOnlineOutboundConnector connector)
        {
            ExchangeOnlineController.SetOutboundConnector(itemId, connector);
        }

        /// <summary>
        /// Unlike UpdateRetentionPolicy, this update passes identity separately from the rule
        /// object. Both are forwarded in that order.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void UpdateJournalingRule(int itemId, string identity, ExchangeOnlineJournalingRule rule)
        {
            ExchangeOnlineController.UpdateJournalingRule(itemId, identity, rule);
        }

        /// <summary>
        /// Mapped to DELETE. It returns nothing.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        public void RemoveJournalingRule(int itemId, string identity)
        {
            ExchangeOnlineController.RemoveJournalingRule(itemId, identity);
        }

        /// <summary>
        /// Returns mailbox statistics by identity. No setter for statistics exists in this class.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineMailboxStatistics GetMailboxStatistics(int itemId, string identity)
        {
            return ExchangeOnlineController.GetMailboxStatistics(itemId, identity);
        }

        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SetMailboxSignature(int accountId, int emailSignatureId, int itemId)
        {
            // The parameter order differs from the rest of the service: itemId comes last, after
            // accountId and emailSignatureId. The order is kept as is in the controller call. All
            // three are ints, so swapping them still compiles.
            ExchangeOnlineController.SetMailBoxSignature(accountId, emailSignatureId, itemId);
        }

        /// <summary>
        /// Returns a plain array, not a list, keyed by accountName rather than by identity.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineMobileDevice[] GetMobileDevices(int itemId, string accountName)
        {
            return ExchangeOnlineController.GetMobileDevices(itemId, accountName);
        }

        /// <summary>
        /// Keys the device by deviceId only, alongside itemId. The same pair of arguments is used
        /// by the wipe, cancel and remove calls.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineMobileDevice GetMobileDevice(int itemId, string deviceId)
        {
            return ExchangeOnlineController.GetMobileDevice(itemId, deviceId);
        }

        /// <summary>
        /// Declared with WebGet, so web-HTTP callers issue this as a GET with itemId and deviceId
        /// in the query string. It returns nothing.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public void WipeDataFromDevice(int itemId, string deviceId)
        {
            ExchangeOnlineController.WipeDataFromDevice(itemId, deviceId);
        }

        /// <summary>
        /// Takes the same arguments as WipeDataFromDevice and is also declared with WebGet.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public void CancelRemoteWipeRequest(int itemId, string deviceId)
        {
            ExchangeOnlineController.CancelRemoteWipeRequest(itemId, deviceId);
        }

        /// <summary>
        /// Mapped to DELETE. It removes the device named by deviceId through the controller.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        public void RemoveDevice(int itemId, string deviceId)
        {
            ExchangeOnlineController.RemoveDevice(itemId, deviceId);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public int CalculateExchangeOnlineOrganizationDiskspace(int itemId)
        {
            // The int result is whatever the controller computes for the organization; this layer
            // does no conversion.
            return ExchangeOnlineController.CalculateExchangeOnlineOrganizationDiskspace(itemId);
        }

        /// <summary>
        /// archiveDatabase and litigationHoldEnabled are supplied by the caller and forwarded
        /// unchanged, not looked up in this layer.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineMailboxStorageUsageDetailed GetMailboxStorageUsageDetailed(int itemId, string identity, string archiveDatabase, bool litigationHoldEnabled)
        {
            return ExchangeOnlineController.GetMailboxStorageUsageDetailed(itemId, identity, archiveDatabase, litigationHoldEnabled);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public List<ExchangeOnlineMailboxStorageUsageDetailedExtended> GetExchangeMailboxesStatistics(int itemId)
        {
            // Goes straight to DataProvider rather than the controller, so no controller logic
            // runs for this call. The second argument is always true from this endpoint.
            return DataProvider.GetExchangeMailboxesStatistics(itemId, true);
        }

        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public int SetEmailSecurity(int itemId, string identity, bool security, bool restoreDailyJournalEmailState = false)
        {
            // restoreDailyJournalEmailState defaults to false only for callers compiled against
            // this class. The int result comes from the controller unchanged.
            return ExchangeOnlineController.SetEmailSecurity(itemId, identity, security, restoreDailyJournalEmailState);
        }

        /// <summary>
        /// Returns the controller's bool for the identity. SetEmailSecurity is the matching write.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public bool IsEmailSecurityEnabled(int itemId, string identity)
        {
            return ExchangeOnlineController.IsEmailSecurityEnabled(itemId, identity);
        }

        /// <summary>
        /// Declared with WebGet, so the frequency enum value arrives in the query string for
        /// web-HTTP callers. The int result is passed back unchanged.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public int EnableDailyJournalEmail(int itemId, string identity, 
            EmailSecurityRecipientProtectionReportFrequencyEnum frequency)
        {
            return ExchangeOnlineController.EnableDailyJournalEmail(itemId, identity, frequency);
        }
        
        /// <summary>
        /// Counterpart of EnableDailyJournalEmail. It takes no frequency argument and returns the
        /// controller's int.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public int DisableDailyJournalEmail(int itemId, string identity)
        {
            return ExchangeOnlineController.DisableDailyJournalEmail(itemId, identity);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public bool IsDailyJournalEmailEnabled(int itemId, string identity, bool dbCheckOnly = false)
        {
            // dbCheckOnly is forwarded unchanged. With the default false, the controller decides
            // how the state is checked.
            return ExchangeOnlineController.IsDailyJournalEmailEnabled(itemId, identity, dbCheckOnly);
        }

        /// <summary>
        /// Returns the report object built by the controller for one identity.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(int itemId, string identity)
        {
            return ExchangeOnlineController.GetRecipientProtectionReport(itemId, identity);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public List<ExchangeOnlineMailboxRule> GetExchangeOnlineMailboxRules(int? itemId)
        {
            // itemId is nullable and passed on as is, so a null from the caller reaches the
            // controller unchanged.
            return ExchangeOnlineController.GetExchangeOnlineMailboxRules(itemId);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public int GetExchangeOnlineMailboxOrgRulesCount(int? itemId, bool includeExchangeGlobalRules = false)
        {
            // itemId may be null. Global rules are counted only when the caller passes true.
            return ExchangeOnlineController.GetExchangeOnlineMailboxOrgRulesCount(itemId, includeExchangeGlobalRules);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public List<ExchangeOnlineMailboxRuleInstance> GetExchangeOnlineMailboxAssociatedRules(int accountId)
        {
            // Mailbox rule instance operations are keyed by accountId, not by itemId like most of
            // this service.
            return ExchangeOnlineController.GetExchangeOnlineMailboxAssociatedRules(accountId);
        }

        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        public int AssociateExchangeOnlineMailboxRules(int accountId, List<ExchangeOnlineAssociateMailboxRuleModel> rules)
        {
            // The third argument is always true from this endpoint; callers cannot choose it.
            return ExchangeOnlineController.AssociateExchangeOnlineMailboxRules(accountId, rules, true);
        }

        /// <summary>
        /// Unlike AssociateExchangeOnlineMailboxRules, this call forces no extra flag: accountId
        /// and the list are forwarded exactly as received.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        public int DissociateExchangeOnlineMailboxRules(int accountId, List<ExchangeOnlineDissociateMailboxRuleModel> rules)
        {
            return ExchangeOnlineController.DissociateExchangeOnlineMailboxRules(accountId, rules);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineMailboxRule GetExchangeOnlineMailboxRule(int mailboxRuleId, bool isGlobalRule)
        {
            // isGlobalRule is passed through unchanged, along with the rule id.
            return ExchangeOnlineController.GetExchangeOnlineMailboxRule(mailboxRuleId, isGlobalRule);
        }

        /// <summary>
        /// Takes no itemId or accountId, so anything that scopes the new rule has to be inside
        /// mailboxRule. The int result comes from the controller.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        public int AddExchangeOnlineMailboxRule(ExchangeOnlineMailboxRule mailboxRule)
        {
            return ExchangeOnlineController.AddExchangeOnlineMailboxRule(mailboxRule);
        }

        /// <summary>
        /// Takes the same single rule argument as AddExchangeOnlineMailboxRule, so the rule object
        /// must carry whatever selects the rule to update.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public int UpdateExchangeOnlineMailboxRule(ExchangeOnlineMailboxRule mailboxRule)
        {
            return ExchangeOnlineController.UpdateExchangeOnlineMailboxRule(mailboxRule);
        }

        /// <summary>
        /// The argument order is the rule first, then accountId, the reverse of the accountId-first
        /// rule calls around it.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        public int CreateExchangeOnlineMailboxRuleInstance(ExchangeOnlineMailboxRule mailboxRule, int accountId)
        {
            return ExchangeOnlineController.CreateExchangeOnlineMailboxRuleInstance(mailboxRule, accountId);
        }

        /// <summary>
        /// The order is rule, then accountId, then identity, and all three are forwarded in that
        /// order.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public int UpdateExchangeOnlineMailboxRuleInstance(ExchangeOnlineMailboxRule mailboxRule, int accountId, string identity)
        {
            return ExchangeOnlineController.UpdateExchangeOnlineMailboxRuleInstance(mailboxRule, accountId, identity);
        }

        /// <summary>
        /// Returns ExchangeOnlineMailboxRule, the same type the add, update and instance calls
        /// take, keyed by accountId and identity.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineMailboxRule GetExchangeOnlineMailboxRuleInstance(int accountId, string identity)
        {
            return ExchangeOnlineController.GetExchangeOnlineMailboxRuleInstance(accountId, identity);
        }

        /// <summary>
        /// Mapped to DELETE. The rule is keyed by its int id alone, and the int result comes from
        /// the controller.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        public int DeleteExchangeOnlineMailboxRule(int mailboxRuleId)
        {
            return ExchangeOnlineController.DeleteExchangeOnlineMailboxRule(mailboxRuleId);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public int MoveExchangeOnlineMailboxRule(int accountId, string identity, bool moveUp)
        {
            // true moves the rule up. MoveTransportRule uses the opposite sense, with its flag
            // meaning move down.
            return ExchangeOnlineController.MoveExchangeOnlineMailboxRule(accountId, identity, moveUp);
        }

        /// <summary>
        /// Returns a plain array of classifications for the itemId.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineMailboxRuleMessageClassification[] GetExchangeOnlineMessageClassification(int itemId)
        {
            return ExchangeOnlineController.GetExchangeOnlineMessageClassification(itemId);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public bool GetIsExchangeOnlineMailboxRuleAutomatic(int itemId, int mailboxRuleId)
        {
            // Reads the flag straight from DataProvider without going through the controller.
            return DataProvider.GetIsExchangeOnlineMailboxRuleAutomatic(itemId, mailboxRuleId);
        }

        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SetIsExchangeOnlineMailboxRuleAutomatic(int itemId, int mailboxRuleId, bool value)
        {
            // Writes the flag straight through DataProvider, so nothing else runs around this
            // write in this layer.
            DataProvider.SetIsExchangeOnlineMailboxRuleAutomatic(itemId, mailboxRuleId, value);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public void ExchangeOnlineMailboxRuleApplyToAll(int ruleId, int? itemId, bool isExchangeGlobalRule)
        {
            // itemId may be null. It is passed through together with the global-rule flag.
            ExchangeOnlineController.ExchangeOnlineMailboxRuleApplyToAll(ruleId, itemId, isExchangeGlobalRule);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public void ExchangeOnlineMailboxRuleRemoveFromAll(int ruleId, int? itemId, bool isExchangeGlobalRule)
        {
            // Mirrors ExchangeOnlineMailboxRuleApplyToAll with the same nullable itemId and flag.
            ExchangeOnlineController.ExchangeOnlineMailboxRuleRemoveFromAll(ruleId, itemId, isExchangeGlobalRule);
        }

        /// <summary>
        /// Keyed by accountId and identity, like MoveExchangeOnlineMailboxRule, and declared with
        /// WebGet. The bool result is the controller's.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public bool EnableMailboxRule(int accountId, string identity)
        {
            return ExchangeOnlineController.EnableMailboxRule(accountId, identity);
        }

        /// <summary>
        /// Mirror of EnableMailboxRule, with the same arguments and the same GET mapping.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public bool DisableMailboxRule(int accountId, string identity)
        {
            return ExchangeOnlineController.DisableMailboxRule(accountId, identity);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public List<ExchangeOnlineTransportRule> GetTransportRules(int itemId, bool getOnlyBasicInfo = true)
        {
            // By default this list returns basic info only (true), while GetTransportRule defaults
            // to full info (false).
            return ExchangeOnlineController.GetTransportRules(itemId, getOnlyBasicInfo);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineTransportRule GetTransportRule(int itemId, string identity, bool getOnlyBasicInfo = false)
        {
            // The default is false here, the reverse of the list call's default.
            return ExchangeOnlineController.GetTransportRule(itemId, identity, getOnlyBasicInfo);
        }

        /// <summary>
        /// Returns the string produced by the controller unchanged.
        /// CreateExchangeOnlineDynamicDistributionGroup returns a string in the same way.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        public string CreateTransportRule(int itemId, ExchangeOnlineTransportRule rule)
        {
            return ExchangeOnlineController.CreateTransportRule(itemId, rule);
        }

        /// <summary>
        /// Takes no separate identity, so the rule object carries whatever picks the target. The
        /// bool result is passed back unchanged.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public bool UpdateTransportRule(int itemId, ExchangeOnlineTransportRule rule)
        {
            return ExchangeOnlineController.UpdateTransportRule(itemId, rule);
        }

        /// <summary>
        /// Mapped to DELETE. It returns a bool, unlike the void removals used for retention and
        /// journaling objects.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        public bool RemoveTransportRule(int itemId, string identity)
        {
            return ExchangeOnlineController.RemoveTransportRule(itemId, identity);
        }

        /// <summary>
        /// Keyed by itemId and identity, where EnableMailboxRule is keyed by accountId. Declared
        /// with WebGet.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public bool EnableTransportRule(int itemId, string identity)
        {
            return ExchangeOnlineController.EnableTransportRule(itemId, identity);
        }

        /// <summary>
        /// Mirror of EnableTransportRule, with the same arguments and the same GET mapping.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public bool DisableTransportRule(int itemId, string identity)
        {
            return ExchangeOnlineController.DisableTransportRule(itemId, identity);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public bool MoveTransportRule(int itemId, string identity, bool moveDown)
        {
            // The boolean here means move down, the reverse of MoveExchangeOnlineMailboxRule,
            // where true means move up. Keep the two straight when wiring callers.
            return ExchangeOnlineController.MoveTransportRule(itemId, identity, moveDown);
        }

        /// <summary>
        /// Returns the whole list for the itemId, with no paging or filtering, unlike
        /// GetExchangeOnlineDistributionGroups.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public List<ExchangeOnlineDynamicDistributionGroup> GetExchangeOnlineDynamicDistributionGroups(int itemId)
        {
            return ExchangeOnlineController.GetExchangeOnlineDynamicDistributionGroups(itemId);
        }

        /// <summary>
        /// Returns a single dynamic group by identity. The create and update calls take this same
        /// type.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineDynamicDistributionGroup GetExchangeOnlineDynamicDistributionGroup(int itemId, string identity)
        {
            return ExchangeOnlineController.GetExchangeOnlineDynamicDistributionGroup(itemId, identity);
        }

        /// <summary>
        /// Mapped to POST. The string result comes straight from the controller.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        public string CreateExchangeOnlineDynamicDistributionGroup(int itemId, ExchangeOnlineDynamicDistributionGroup group)
        {
            return ExchangeOnlineController.CreateExchangeOnlineDynamicDistributionGroup(itemId, group);
        }

        /// <summary>
        /// Takes only itemId and the group, so the group object carries whatever identifies the
        /// group to update.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public bool UpdateExchangeOnlineDynamicDistributionGroup(int itemId, ExchangeOnlineDynamicDistributionGroup group)
        {
            return ExchangeOnlineController.UpdateExchangeOnlineDynamicDistributionGroup(itemId, group);
        }

        /// <summary>
        /// Mapped to DELETE. The bool result is the controller's.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        public bool RemoveExchangeOnlineDynamicDistributionGroup(int itemId, string identity)
        {
            return ExchangeOnlineController.RemoveExchangeOnlineDynamicDistributionGroup(itemId, identity);
        }

        /// <summary>
        /// Keyed by identity. The matching update takes only the mail tip object, so the key has to
        /// be inside that object.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(int itemId, string identity)
        {
            return ExchangeOnlineController.GetDynamicDistributionGroupMailTip(itemId, identity);
        }

        /// <summary>
        /// Takes only itemId and the object, and returns the controller's bool.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public bool UpdateDynamicDistributionGroupMailTip(int itemId, ExchangeOnlineDynamicDistributionGroupMailTip group)
        {
            return ExchangeOnlineController.UpdateDynamicDistributionGroupMailTip(itemId, group);
        }

        /// <summary>
        /// Read side of UpdateDynamicDistributionGroupDeliveryManagement, which uses the same type.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(int itemId, string identity)
        {
            return ExchangeOnlineController.GetDynamicDistributionGroupDeliveryManagement(itemId, identity);
        }

        /// <summary>
        /// As with the other dynamic group updates, there is no identity argument, so the object
        /// carries the target.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public bool UpdateDynamicDistributionGroupDeliveryManagement(int itemId, ExchangeOnlineDynamicDistributionGroupDeliveryManagement group)
        {
            return ExchangeOnlineController.UpdateDynamicDistributionGroupDeliveryManagement(itemId, group);
        }

        /// <summary>
        /// Read side of UpdateDynamicDistributionGroupDelegation, which uses the same type.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(int itemId, string identity)
        {
            return ExchangeOnlineController.GetDynamicDistributionGroupDelegation(itemId, identity);
        }

        /// <summary>
        /// Takes only itemId and the delegation object, and returns the controller's bool.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public bool UpdateDynamicDistributionGroupDelegation(int itemId, ExchangeOnlineDynamicDistributionGroupDelegation group)
        {
            return ExchangeOnlineController.UpdateDynamicDistributionGroupDelegation(itemId, group);
        }

        /// <summary>
        /// Read side of UpdateDynamicDistributionGroupMessageApproval, which uses the same type.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(int itemId, string identity)
        {
            return ExchangeOnlineController.GetDynamicDistributionGroupMessageApproval(itemId, identity);
        }

        /// <summary>
        /// Takes only itemId and the approval object, and returns the controller's bool.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public bool UpdateDynamicDistributionGroupMessageApproval(int itemId, ExchangeOnlineDynamicDistributionGroupMessageApproval group)
        {
            return ExchangeOnlineController.UpdateDynamicDistributionGroupMessageApproval(itemId, group);
        }

        /// <summary>
        /// Read side of UpdateDynamicDistributionGroupEmailOptions, which uses the same type.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(int itemId, string identity)
        {
            return ExchangeOnlineController.GetDynamicDistributionGroupEmailOptions(itemId, identity);
        }

        /// <summary>
        /// Takes only itemId and the options object, and returns the controller's bool.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public bool UpdateDynamicDistributionGroupEmailOptions(int itemId, ExchangeOnlineDynamicDistributionGroupEmailOptions group)
        {
            return ExchangeOnlineController.UpdateDynamicDistributionGroupEmailOptions(itemId, group);
        }

        /// <summary>
        /// A lookup keyed only by itemId that returns a list. No setter for templates exists in
        /// this class.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public List<ExchangeOnlineRMSTemplate> GetRMSTemplate(int itemId)
        {
            return ExchangeOnlineController.GetRMSTemplate(itemId);
        }

        /// <summary>
        /// A list lookup keyed only by itemId, forwarded straight to the controller.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public List<ExchangeOnlineOMEConfiguration> GetOMEConfiguration(int itemId)
        {
            return ExchangeOnlineController.GetOMEConfiguration(itemId);
        }

        /// <summary>
        /// A list lookup keyed only by itemId. No write counterpart exists in this class.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public List<ExchangeOnlineDataClassification> GetDataClassification(int itemId)
        {
            return ExchangeOnlineController.GetDataClassification(itemId);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public List<ExchangeAccount> GetExchangeOnlineAccounts(int itemId, string accountTypes)
        {
            // accountTypes is a string forwarded unchanged. Its format is defined by the
            // controller, the same as for GetExchangeOnlineMailboxes.
            return ExchangeOnlineController.GetExchangeOnlineAccounts(itemId, accountTypes);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public ExchangeAccount GetAccountById(int itemId, int accountId)
        {
            // Both ids are forwarded unchanged. itemId comes first here, unlike
            // SetMailboxSignature.
            return ExchangeOnlineController.GetAccountById(itemId, accountId);
        }
    }
}
