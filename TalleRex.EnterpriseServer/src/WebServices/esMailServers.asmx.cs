/*
 * Exposes the mail accounts, forwardings, groups, lists and domains of a package as web
 * operations. Each operation is declared both as an ASMX WebMethod and as a WCF OperationContract
 * with an HTTP verb. Every method is one call to the same-named static method of
 * MailServerController, with its arguments in the same order, and returns that result as is. The
 * class therefore holds no state and needs no order of calls. Each region repeats one pattern: a
 * raw paged DataSet, a list by package with a recursive flag, one item by itemId, then add, update
 * and delete.
 */
using System.Collections.Generic;
using System.Web.Services;
using System.ComponentModel;
using System.Data;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using TalleRex.Providers.Mail;

namespace TalleRex.EnterpriseServer.WebServices
{
	/// <summary>
	/// Keep this namespace equal to the ServiceContract namespace below. SOAP and WCF clients bind
	/// to it, so changing it breaks proxies that were already generated.
	/// </summary>
	[WebService(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
	[ToolboxItem(false)]
	[AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
	[Microsoft.Web.Services3.Policy("ServerPolicy")]
	[ServiceContract(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
	public class esMailServers : WebService
	{
		#region Mailboxes
		/// <summary>
		/// startRow, maximumRows and the filter and sort column names reach the controller
		/// untouched, and this layer applies no range check. The same holds for every Raw...Paged
		/// method.
		/// </summary>
		[WebMethod, OperationContract, WebGet]
		public DataSet GetRawMailAccountsPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			// The result is a DataSet, not typed objects, so its tables and columns are whatever
			// the controller builds, and a client that reads columns by name depends on that
			// layout.
			return MailServerController.GetRawMailAccountsPaged(packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
		}

		/// <summary>
		/// Like the paged method above, this list method has no MethodAccess attribute, unlike the
		/// single-item and write methods of this region.
		/// </summary>
		[WebMethod, OperationContract, WebGet]
		public List<MailAccount> GetMailAccounts(int packageId, bool recursive)
		{
			// The recursive flag is passed through unchanged, and this layer does not widen or
			// narrow the set of packages for either value.
			return MailServerController.GetMailAccounts(packageId, recursive);
		}

		/// <summary>
		/// All four single-item methods in this region use the SpaceMailAccounts key. Only
		/// RoleAccessType changes with the operation: Read here, Administrator for add, Self for
		/// update and User for delete.
		/// </summary>
		[WebMethod, OperationContract, WebGet]
		[MethodAccess("SpaceMailAccounts", RoleAccessType.Read)]
		public MailAccount GetMailAccount(int itemId)
		{
			// Whatever the controller returns for an unknown itemId reaches the client unchanged,
			// because this method adds no check of its own.
			return MailServerController.GetMailAccount(itemId);
		}

		/// <summary>
		/// The controller's int is returned unchanged, and this layer gives it no further meaning.
		/// </summary>
		[WebMethod, OperationContract, WebInvoke(Method = "POST")]
		[MethodAccess("SpaceMailAccounts", RoleAccessType.Administrator)]
		public int AddMailAccount(MailAccount item)
		{
			// WebInvoke POST maps this call to an HTTP POST on the WCF web endpoint, and the
			// MailAccount body is deserialized before the controller receives it.
			return MailServerController.AddMailAccount(item);
		}

		/// <summary>
		/// The verb set here only matters on the WCF web endpoint. SOAP callers reach the method by
		/// its WebMethod name whatever the verb.
		/// </summary>
		[WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
		[MethodAccess("SpaceMailAccounts", RoleAccessType.Self)]
		public int UpdateMailAccount(MailAccount item)
		{
			return MailServerController.UpdateMailAccount(item);
		}

		/// <summary>
		/// DELETE takes a bare int itemId, and as with add and update, the int result comes
		/// straight from the controller.
		/// </summary>
		[WebMethod, OperationContract, WebInvoke(Method = "DELETE")]
		[MethodAccess("SpaceMailAccounts", RoleAccessType.User)]
		public int DeleteMailAccount(int itemId)
		{
			return MailServerController.DeleteMailAccount(itemId);
		}
		#endregion

		#region Mail Forwardings
		/// <summary>
		/// Forwardings are carried as MailAlias objects, so every method in this region takes or
		/// returns MailAlias.
		/// </summary>
		[WebMethod, OperationContract, WebGet]
		public DataSet GetRawMailForwardingsPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			return MailServerController.GetRawMailForwardingsPaged(packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
		}

		[WebMethod, OperationContract, WebGet]
		public List<MailAlias> GetMailForwardings(int packageId, bool recursive)
		{
			return MailServerController.GetMailForwardings(packageId, recursive);
		}

		/// <summary>
		/// The access key becomes SpaceMailForwardings, and the roles per operation follow the same
		/// Read, Administrator, Self, User pattern as mailboxes.
		/// </summary>
		[WebMethod, OperationContract, WebGet]
		[MethodAccess("SpaceMailForwardings", RoleAccessType.Read)]
		public MailAlias GetMailForwarding(int itemId)
		{
			return MailServerController.GetMailForwarding(itemId);
		}

		[WebMethod, OperationContract, WebInvoke(Method = "POST")]
		[MethodAccess("SpaceMailForwardings", RoleAccessType.Administrator)]
		public int AddMailForwarding(MailAlias item)
		{
			return MailServerController.AddMailForwarding(item);
		}

		[WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
		[MethodAccess("SpaceMailForwardings", RoleAccessType.Self)]
		public int UpdateMailForwarding(MailAlias item)
		{
			return MailServerController.UpdateMailForwarding(item);
		}

		[WebMethod, OperationContract, WebInvoke(Method = "DELETE")]
		[MethodAccess("SpaceMailForwardings", RoleAccessType.User)]
		public int DeleteMailForwarding(int itemId)
		{
			return MailServerController.DeleteMailForwarding(itemId);
		}
		#endregion

		#region Mail Groups
		/// <summary>
		/// Groups repeat the mailbox pattern with MailGroup and the SpaceMailGroups key, and again
		/// only the paged and list methods lack MethodAccess.
		/// </summary>
		[WebMethod, OperationContract, WebGet]
		public DataSet GetRawMailGroupsPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			return MailServerController.GetRawMailGroupsPaged(packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
		}

		[WebMethod, OperationContract, WebGet]
		public List<MailGroup> GetMailGroups(int packageId, bool recursive)
		{
			return MailServerController.GetMailGroups(packageId, recursive);
		}

		[WebMethod, OperationContract, WebGet]
		[MethodAccess("SpaceMailGroups", RoleAccessType.Read)]
		public MailGroup GetMailGroup(int itemId)
		{
			return MailServerController.GetMailGroup(itemId);
		}

		[WebMethod, OperationContract, WebInvoke(Method = "POST")]
		[MethodAccess("SpaceMailGroups", RoleAccessType.Administrator)]
		public int AddMailGroup(MailGroup item)
		{
			return MailServerController.AddMailGroup(item);
		}

		[WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
		[MethodAccess("SpaceMailGroups", RoleAccessType.Self)]
		public int UpdateMailGroup(MailGroup item)
		{
			return MailServerController.UpdateMailGroup(item);
		}

		[WebMethod, OperationContract, WebInvoke(Method = "DELETE")]
		[MethodAccess("SpaceMailGroups", RoleAccessType.User)]
		public int DeleteMailGroup(int itemId)
		{
			return MailServerController.DeleteMailGroup(itemId);
		}
		#endregion

		#region Mail Lists
		/// <summary>
		/// Lists follow the same shape with MailList and the SpaceMailLists key.
		/// </summary>
		[WebMethod, OperationContract, WebGet]
		public DataSet GetRawMailListsPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			return MailServerController.GetRawMailListsPaged(packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
		}

		[WebMethod, OperationContract, WebGet]
		public List<MailList> GetMailLists(int packageId, bool recursive)
		{
			return MailServerController.GetMailLists(packageId, recursive);
		}

		[WebMethod, OperationContract, WebGet]
		[MethodAccess("SpaceMailLists", RoleAccessType.Read)]
		public MailList GetMailList(int itemId)
		{
			return MailServerController.GetMailList(itemId);
		}

		[WebMethod, OperationContract, WebInvoke(Method = "POST")]
		[MethodAccess("SpaceMailLists", RoleAccessType.Administrator)]
		public int AddMailList(MailList item)
		{
			return MailServerController.AddMailList(item);
		}

		[WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
		[MethodAccess("SpaceMailLists", RoleAccessType.Self)]
		public int UpdateMailList(MailList item)
		{
			return MailServerController.UpdateMailList(item);
		}

		[WebMethod, OperationContract, WebInvoke(Method = "DELETE")]
		[MethodAccess("SpaceMailLists", RoleAccessType.User)]
		public int DeleteMailList(int itemId)
		{
			return MailServerController.DeleteMailList(itemId);
		}
		#endregion

		#region Domains
		/// <summary>
		/// Besides the usual six operations, the domain region adds pointer and DKIM methods, and
		/// every MethodAccess attribute in it uses the SpaceMailDomains key.
		/// </summary>
		[WebMethod, OperationContract, WebGet]
		public DataSet GetRawMailDomainsPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			return MailServerController.GetRawMailDomainsPaged(packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
		}

		[WebMethod, OperationContract, WebGet]
		public List<MailDomain> GetMailDomains(int packageId, bool recursive)
		{
			return MailServerController.GetMailDomains(packageId, recursive);
		}

		/// <summary>
		/// Takes the same itemId as GetMailDomain but returns DomainInfo entries, not MailDomain.
		/// </summary>
		[WebMethod, OperationContract, WebGet]
		public List<DomainInfo> GetMailDomainPointers(int itemId)
		{
			// This method has no MethodAccess attribute, unlike GetMailDomain, even though both
			// take a single itemId.
			return MailServerController.GetMailDomainPointers(itemId);
		}

		[WebMethod, OperationContract, WebGet]
		[MethodAccess("SpaceMailDomains", RoleAccessType.Read)]
		public MailDomain GetMailDomain(int itemId)
		{
			return MailServerController.GetMailDomain(itemId);
		}

		[WebMethod, OperationContract, WebInvoke(Method = "POST")]
		[MethodAccess("SpaceMailDomains", RoleAccessType.Administrator)]
		public int AddMailDomain(MailDomain item)
		{
			return MailServerController.AddMailDomain(item);
		}

		[WebMethod, OperationContract, WebInvoke(Method = "PATCH")]
		[MethodAccess("SpaceMailDomains", RoleAccessType.Self)]
		public int UpdateMailDomain(MailDomain item)
		{
			// Domain updates use RoleAccessType.Self, the same role that the DKIM and pointer
			// methods below use.
			return MailServerController.UpdateMailDomain(item);
		}

		[WebMethod, OperationContract, WebInvoke(Method = "DELETE")]
		[MethodAccess("SpaceMailDomains", RoleAccessType.User)]
		public int DeleteMailDomain(int itemId)
		{
			return MailServerController.DeleteMailDomain(itemId);
		}

		/// <summary>
		/// The DKIM methods receive a whole MailDomain rather than an itemId and hand it straight
		/// to the controller.
		/// </summary>
		[WebMethod, OperationContract, WebInvoke(Method = "POST")]
		[MethodAccess("SpaceMailDomains", RoleAccessType.Self)]
		public string GetDKIMCert(MailDomain item)
		{
			// A WebGet operation takes its parameters from the query string, which cannot carry a
			// MailDomain. This read is therefore declared with WebInvoke POST so the domain
			// travels in the body.
			return MailServerController.GetDKIMCert(item);
		}

		[WebMethod, OperationContract, WebInvoke(Method = "POST")]
		[MethodAccess("SpaceMailDomains", RoleAccessType.Self)]
		public string GenerateDKIMCert(MailDomain item)
		{
			// The string is returned exactly as the controller produces it, and this layer neither
			// parses nor formats it.
			return MailServerController.GenerateDKIMCert(item);
		}

		[WebMethod, OperationContract, WebInvoke(Method = "POST")]
		[MethodAccess("SpaceMailDomains", RoleAccessType.Self)]
		public bool EnableDKIMSigning(MailDomain item)
		{
			// The bool comes from the controller unchanged, so a false reaches the client with no
			// further detail from this layer.
			return MailServerController.EnableDKIMSigning(item);
		}

		/// <summary>
		/// Both arguments are int and are forwarded in itemId, domainId order, so swapping them at
		/// a call site still compiles but targets different records.
		/// </summary>
		[WebMethod, OperationContract, WebInvoke(Method = "POST")]
		[MethodAccess("SpaceMailDomains", RoleAccessType.Self)]
		public int AddMailDomainPointer(int itemId, int domainId)
		{
			// Adding a pointer needs only RoleAccessType.Self, while AddMailDomain needs
			// Administrator. The pointer is gated like a domain update, not like a domain
			// creation.
			return MailServerController.AddMailDomainPointer(itemId, domainId);
		}

		/// <summary>
		/// Takes the same argument order as AddMailDomainPointer.
		/// </summary>
		[WebMethod, OperationContract, WebInvoke(Method = "DELETE")]
		[MethodAccess("SpaceMailDomains", RoleAccessType.Self)]
		public int DeleteMailDomainPointer(int itemId, int domainId)
		{
			// On the web endpoint, the DELETE call must supply both ints. For example, a pointer
			// added with itemId 12 and domainId 40 is removed by passing 12 and then 40, in that
			// order.
			return MailServerController.DeleteMailDomainPointer(itemId, domainId);
		}
		#endregion
	}
}
