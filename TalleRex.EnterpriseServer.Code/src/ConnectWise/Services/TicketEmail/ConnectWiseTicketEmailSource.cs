/*
 * Supplies ticket-email data from ConnectWise and the organization store. It reports the company a
 * ticket is filed against and the ConnectWise company of an organization's owning user. It also
 * returns a ticket's document list and a document's bytes. Each ConnectWise call asks the
 * controller for the API client at the moment of the call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.TicketEmail
{
	/// <summary>
	/// <see cref="ITicketEmailSource"/> over the Data Provider and ConnectWise.
	/// </summary>
	public class ConnectWiseTicketEmailSource : ITicketEmailSource
	{
		private IConnectWiseController connectWiseController;
		private Defer<IOrganizationController> organizationController;
		private Defer<IUserController> userController;

		public ConnectWiseTicketEmailSource(
			IConnectWiseController connectWiseController,
			Defer<IOrganizationController> organizationController,
			Defer<IUserController> userController)
		{
			this.connectWiseController = connectWiseController;
			this.organizationController = organizationController;
			this.userController = userController;
		}

		public async Task<string> GetTicketCompanyIdentifierAsync(int ticketId)
		{
			var ticket = await connectWiseController
				.GetConnectWiseApiClient()
				.GetTicketAsync(ticketId, false);
			// A null ticket yields a null identifier.
			return ticket?.CompanyIdentifier;
		}

		public string GetOrganizationCompanyIdentifier(int itemId)
		{
			// The ConnectWise company is taken from the organization's owner.
			var organization = organizationController.Value.GetOrganization(itemId);
			// Null comes back when the organization or its owning user is not found.
			return organization == null
				? null
				: userController.Value.GetUser(organization.UserId)?.ConnectWiseCompanyId;
		}

		public async Task<IReadOnlyList<TicketDocument>> ListDocumentsAsync(int ticketId)
		{
			var documents = await connectWiseController
				.GetConnectWiseApiClient()
				.GetTicketDocumentsAsync(ticketId);

			// Each listed document keeps its id, file name and reported size, in the order the API
			// returned them.
			return documents
				.Select(d => new TicketDocument(d.Id, d.FileName, d.Length))
				.ToList();
		}

		public async Task<byte[]> DownloadDocumentAsync(int documentId)
		{
			var download = await connectWiseController
				.GetConnectWiseApiClient()
				.GetDocumentDownloadAsync(documentId);
			// Null content becomes an empty array, so callers get an array rather than null.
			return download.Bytes ?? global::System.Array.Empty<byte>();
		}
	}
}
