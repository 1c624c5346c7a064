/*
 * Exposes mail server administration over HTTP for five kinds of item (accounts, forwardings,
 * groups, lists and domains) by passing each request to the injected IMailServerController and
 * returning its result unchanged. Every action is a POST and carries an Access attribute that
 * names the permission area for its item kind and the level needed: View for reads, and Add, Edit
 * or Delete for changes. Each kind offers the same set of actions: a raw paged DataSet, a typed
 * list, a count, a single item, then add, update and delete. Domains also have actions for
 * pointers and DKIM. The class holds no state beyond the injected controller, so its calls need no
 * particular order.
 */
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.EnterpriseServer.Code.MailServers;
using System.Data;
using System.Collections.Generic;
using TalleRex.Providers.Base.Mail;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Base.MvcWebApi.Attributes;

namespace TalleRex.EnterpriseServer.Controllers
{
    #nullable enable
    /// <summary>
    /// Authorize turns away unauthenticated callers before any action runs, and the Access
    /// attributes on each action then narrow what an authenticated caller may do. With the
    /// [controller]/[action] route, GetMailAccounts is reached at esMailServers/GetMailAccounts,
    /// because ASP.NET Core drops the Controller suffix from the class name.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
    public class esMailServersController : ControllerBase
    {
        /// <summary>
        /// This field is set once in the constructor and is read-only afterwards. Every action
        /// delegates to it, so any checks beyond the attributes, along with lookup and storage,
        /// come from whatever implementation the container supplies.
        /// </summary>
        private readonly IMailServerController _mailServerController;

        /// <summary>
        /// ASP.NET Core dependency injection fills this when it creates the controller, and the
        /// constructor adds no logic of its own.
        /// </summary>
        public esMailServersController(IMailServerController mailServerController){
            _mailServerController = mailServerController;
        }

        /// <summary>
        /// The Raw...Paged actions return an untyped DataSet rather than model objects. startRow
        /// and maximumRows are passed on as given, so the row window they describe is interpreted
        /// entirely by the implementation. Under #nullable enable the filter and sort strings are
        /// declared as possibly null.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ServerMailboxes, RoleAccessType.View)]
        public DataSet GetRawMailAccountsPaged([PackageId(false)] int packageId, string? filterColumn, string? filterValue, string? sortColumn, int startRow, int maximumRows)
        {
            // packageId is tagged with PackageId(false) for the peer-roles security layer and is
            // forwarded unchanged.
            return _mailServerController.GetRawMailAccountsPaged(packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        /// <summary>
        /// The typed list actions pass the recursive flag on unchanged, and this controller does
        /// not walk nested packages itself. Typed reads such as this one carry AiExposed, while the
        /// raw paged actions do not.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ServerMailboxes, RoleAccessType.View)]
        [AiExposed]
        public List<MailAccount> GetMailAccounts([PackageId(false)] int packageId, bool recursive)
        {
            return _mailServerController.GetMailAccounts(packageId, recursive);
        }

        /// <summary>
        /// This returns the implementation's count for the package as is, with no paging or
        /// filtering arguments.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ServerMailboxes, RoleAccessType.View)]
        [AiExposed]
        public int GetMailAccountsCount([PackageId(false)] int packageId){
            return _mailServerController.GetMailAccountsCount(packageId);
        }

        /// <summary>
        /// itemId is tagged ServiceItemId instead of PackageId, so single-item reads and deletes
        /// name one mail item rather than a package.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ServerMailboxes, RoleAccessType.View)]
        [AiExposed]
        public MailAccount GetMailAccount([ServiceItemId] int itemId){
            return _mailServerController.GetMailAccount(itemId);
        }

        /// <summary>
        /// Add, Update and Delete each declare their own access level on the same permission area.
        /// The int each returns is passed back exactly as the implementation produced it.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ServerMailboxes, RoleAccessType.Add)]
        public int AddMailAccount(MailAccount item){
            return _mailServerController.AddMailAccount(item);
        }

        /// <summary>
        /// Update takes the whole MailAccount with no separate id parameter, so the item itself
        /// must identify what is being changed.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ServerMailboxes, RoleAccessType.Edit)]
        public int UpdateMailAccount(MailAccount item)
        {
            return _mailServerController.UpdateMailAccount(item);
        }

        /// <summary>
        /// Delete is the only account change that takes just an item id, tagged ServiceItemId like
        /// the single-item read.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ServerMailboxes, RoleAccessType.Delete)]
        public int DeleteMailAccount([ServiceItemId] int itemId){
            return _mailServerController.DeleteMailAccount(itemId);
        }


        /// <summary>
        /// Forwardings repeat the account pattern, using MailAlias items under the
        /// ServerMailForwardings permission.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ServerMailForwardings, RoleAccessType.View)]
        public DataSet GetRawMailForwardingsPaged([PackageId(false)] int packageId, string? filterColumn, string? filterValue, string? sortColumn, int startRow, int maximumRows){
            return _mailServerController.GetRawMailForwardingsPaged(packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailForwardings, RoleAccessType.View)]
        [AiExposed]
        public List<MailAlias> GetMailForwardings([PackageId(false)] int packageId, bool recursive){
            return _mailServerController.GetMailForwardings(packageId, recursive);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailForwardings, RoleAccessType.View)]
        [AiExposed]
        public int GetMailForwardingsCount([PackageId(false)] int packageId){
            return _mailServerController.GetMailForwardingsCount(packageId);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailForwardings, RoleAccessType.View)]
        [AiExposed]
        public MailAlias GetMailForwarding([ServiceItemId] int itemId){
            return _mailServerController.GetMailForwarding(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailForwardings, RoleAccessType.Add)]
        public int AddMailForwarding(MailAlias item){
            return _mailServerController.AddMailForwarding(item);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailForwardings, RoleAccessType.Edit)]
        public int UpdateMailForwarding(MailAlias item){
            return _mailServerController.UpdateMailForwarding(item);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailForwardings, RoleAccessType.Delete)]
        public int DeleteMailForwarding([ServiceItemId] int itemId){
            return _mailServerController.DeleteMailForwarding(itemId);
        }


        /// <summary>
        /// Groups follow the same pattern, using MailGroup items under the ServerMailGroups
        /// permission.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ServerMailGroups, RoleAccessType.View)]
        public DataSet GetRawMailGroupsPaged([PackageId(false)] int packageId, string? filterColumn, string? filterValue, string? sortColumn, int startRow, int maximumRows){
            return _mailServerController.GetRawMailGroupsPaged(packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailGroups, RoleAccessType.View)]
        [AiExposed]
        public List<MailGroup> GetMailGroups([PackageId(false)] int packageId, bool recursive){
            return _mailServerController.GetMailGroups(packageId, recursive);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailGroups, RoleAccessType.View)]
        [AiExposed]
        public int GetMailGroupsCount([PackageId(false)] int packageId){
            return _mailServerController.GetMailGroupsCount(packageId);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailGroups, RoleAccessType.View)]
        [AiExposed]
        public MailGroup GetMailGroup([ServiceItemId] int itemId){
            return _mailServerController.GetMailGroup(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailGroups, RoleAccessType.Add)]
        public int AddMailGroup(MailGroup item){
            return _mailServerController.AddMailGroup(item);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailGroups, RoleAccessType.Edit)]
        public int UpdateMailGroup(MailGroup item){
            return _mailServerController.UpdateMailGroup(item);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailGroups, RoleAccessType.Delete)]
        public int DeleteMailGroup([ServiceItemId] int itemId){
            return _mailServerController.DeleteMailGroup(itemId);
        }


        /// <summary>
        /// Lists follow the same pattern, using MailList items under the ServerMailLists
        /// permission.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ServerMailLists, RoleAccessType.View)]
        public DataSet GetRawMailListsPaged([PackageId(false)] int packageId, string? filterColumn, string? filterValue, string? sortColumn, int startRow, int maximumRows){
            return _mailServerController.GetRawMailListsPaged(packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailLists, RoleAccessType.View)]
        [AiExposed]
        public List<MailList> GetMailLists([PackageId(false)] int packageId, bool recursive){
            return _mailServerController.GetMailLists(packageId, recursive);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailLists, RoleAccessType.View)]
        [AiExposed]
        public int GetMailListsCount([PackageId(false)] int packageId){
            return _mailServerController.GetMailListsCount(packageId);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailLists, RoleAccessType.View)]
        [AiExposed]
        public MailList GetMailList([ServiceItemId] int itemId){
            return _mailServerController.GetMailList(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailLists, RoleAccessType.Add)]
        public int AddMailList(MailList item){
            return _mailServerController.AddMailList(item);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailLists, RoleAccessType.Edit)]
        public int UpdateMailList(MailList item){
            return _mailServerController.UpdateMailList(item);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailLists, RoleAccessType.Delete)]
        public int DeleteMailList([ServiceItemId] int itemId){
            return _mailServerController.DeleteMailList(itemId);
        }


        /// <summary>
        /// Domains start with the same seven-action pattern under ServerMailDomains and then add
        /// pointer and DKIM actions.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ServerMailDomains, RoleAccessType.View)]
        public DataSet GetRawMailDomainsPaged([PackageId(false)] int packageId, string? filterColumn, string? filterValue, string? sortColumn, int startRow, int maximumRows){
            return _mailServerController.GetRawMailDomainsPaged(packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailDomains, RoleAccessType.View)]
        [AiExposed]
        public List<MailDomain> GetMailDomains([PackageId(false)] int packageId, bool recursive){
            return _mailServerController.GetMailDomains(packageId, recursive);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailDomains, RoleAccessType.View)]
        [AiExposed]
        public int GetMailDomainsCount([PackageId(false)] int packageId){
            return _mailServerController.GetMailDomainsCount(packageId);
        }

        /// <summary>
        /// This needs only View even though it takes a ServiceItemId. It returns DomainInfo records
        /// for one mail domain item rather than MailDomain objects.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ServerMailDomains, RoleAccessType.View)]
        [AiExposed]
        public List<DomainInfo> GetMailDomainPointers([ServiceItemId] int itemId){
            return _mailServerController.GetMailDomainPointers(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailDomains, RoleAccessType.View)]
        [AiExposed]
        public MailDomain GetMailDomain([ServiceItemId] int itemId){
            return _mailServerController.GetMailDomain(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailDomains, RoleAccessType.Add)]
        public int AddMailDomain(MailDomain item){
            return _mailServerController.AddMailDomain(item);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailDomains, RoleAccessType.Edit)]
        public int UpdateMailDomain(MailDomain item){
            return _mailServerController.UpdateMailDomain(item);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailDomains, RoleAccessType.Delete)]
        public int DeleteMailDomain([ServiceItemId] int itemId){
            return _mailServerController.DeleteMailDomain(itemId);
        }

        /// <summary>
        /// This needs Edit access rather than View, although its name suggests a read. It is the
        /// only Edit-level action here that is marked AiExposed. Its string? result may be null,
        /// unlike GenerateDKIMCert, whose string is declared non-null.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ServerMailDomains, RoleAccessType.Edit)]
        [AiExposed]
        public string? GetDKIMCert(MailDomain item){
            return _mailServerController.GetDKIMCert(item);
        }

        /// <summary>
        /// The DKIM actions take a whole MailDomain rather than an item id, so the caller sends the
        /// domain object, and the generated text is returned unchanged.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ServerMailDomains, RoleAccessType.Edit)]
        public string GenerateDKIMCert(MailDomain item){
            return _mailServerController.GenerateDKIMCert(item);
        }

        /// <summary>
        /// Enable and Disable return the implementation's bool unchanged, and both sit at Edit
        /// level like Generate.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ServerMailDomains, RoleAccessType.Edit)]
        public bool EnableDKIMSigning(MailDomain item){
            return _mailServerController.EnableDKIMSigning(item);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailDomains, RoleAccessType.Edit)]
        public bool DisableDKIMSigning(MailDomain item){
            return _mailServerController.DisableDKIMSigning(item);
        }

        // domain pointers
        [HttpPost]
        [Access(PeerPerm.ServerMailDomains, RoleAccessType.Edit)]
        public int AddMailDomainPointer([ServiceItemId] int itemId, int domainId){
            // Adding a pointer needs Edit rather than Add. itemId names the mail domain item
            // through ServiceItemId, while domainId is a plain int with no security marker.
            return _mailServerController.AddMailDomainPointer(itemId, domainId);
        }

        [HttpPost]
        [Access(PeerPerm.ServerMailDomains, RoleAccessType.Edit)]
        public int DeleteMailDomainPointer([ServiceItemId] int itemId, int domainId){
            // Removing a pointer likewise needs Edit rather than Delete, and both ids are
            // forwarded in the same order.
            return _mailServerController.DeleteMailDomainPointer(itemId, domainId);
        }
    }
    #nullable disable
}
