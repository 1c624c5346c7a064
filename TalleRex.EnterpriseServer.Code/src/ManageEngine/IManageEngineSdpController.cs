/*
 * Declares the contract for the Service Desk Plus integration. It covers an enabled check, a
 * policy settings read, authorization from a code and redirect URI, and refresh-token verification
 * per item. It also covers storage of ticket, mapping and note records that tie requests to
 * ConnectWise. Ticket record methods are synchronous. Mapping and note methods return tasks, so
 * callers must await them before relying on the stored state.
 */
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.ManageEngine;
using TalleRex.EnterpriseServer.Base.RDS;
using TalleRex.EnterpriseServer.Base.ResourcesChart;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.ManageEngine.Api;
using TalleRex.EnterpriseServer.Code.ManageEngine.Models;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.ManageEngine
{
    public interface IManageEngineSdpController
    {
        bool IsManageEngineSdpIntegrationEnabled();
        ManageEngineSdpPolicySettingsModel GetManageEngineSdpPolicySettingsInternal();
        /// <summary>
        /// Takes only the item id, code and redirect URI and reports the outcome as a bool.
        /// RetrieveManageEngineSdpApiAccessAndRefreshToken instead receives the accounts server URL
        /// and client credentials as arguments and returns a ManageEngineSdpAccessToken.
        /// </summary>
        bool CompleteAuthorization(int itemId, string authorizationCode, string redirectUri);
        ManageEngineSdpAccessToken RetrieveManageEngineSdpApiAccessAndRefreshToken(string accountsServerUrl, string authorizationCode, string clientId, string clientSecret, string redirectUri);
        /// <summary>
        /// The logAsWarning flag is optional and defaults to false when callers leave it out.
        /// </summary>
        bool VerifyManageEngineSdpClientRefreshToken(int itemId, bool logAsWarning = false);
        int AddManageEngineSdpConnectWiseTicket(ManageEngineSdpConnectWiseTicket manageEngineSdpConnectWiseTicket);
        void UpdateManageEngineSdpConnectWiseTicket(ManageEngineSdpConnectWiseTicket manageEngineSdpConnectWiseTicket);
        /// <summary>
        /// The three filters are nullable. The caller must pass itemId, though it may be null,
        /// while requestId and isTicketClosed default to null when omitted.
        /// </summary>
        IEnumerable<ManageEngineSdpConnectWiseTicket> GetManageEngineSdpConnectWiseTickets(int? itemId, long? requestId = null, bool? isTicketClosed = null);
        Task<IEnumerable<ManageEngineSdpConnectWiseMapping>> GetManageEngineSdpConnectWiseMapping(int itemId);
        Task<int> AddManageEngineSdpConnectWiseMapping(ManageEngineSdpConnectWiseMapping manageEngineSdpConnectWiseMapping);
        Task UpdateManageEngineSdpConnectWiseMapping(ManageEngineSdpConnectWiseMapping manageEngineSdpConnectWiseMapping);
        /// <summary>
        /// Removal needs both the owning item id and the mapping id, not the mapping id alone.
        /// </summary>
        Task RemoveManageEngineSdpConnectWiseMapping(int itemId, int mappingId);
        /// <summary>
        /// The isTimeEntryNote flag is a plain bool, not nullable, so each call names one kind of
        /// note for the given ticket id.
        /// </summary>
        Task<IEnumerable<ManageEngineSdpConnectWiseTicketNote>> GetManageEngineSdpConnectWiseTicketNotes(int manageEngineSdpConnectWiseTicketId, bool isTimeEntryNote);
        Task<int> AddManageEngineSdpConnectWiseTicketNote(ManageEngineSdpConnectWiseTicketNote manageEngineSdpConnectWiseTicketNote);
        Task UpdateManageEngineSdpConnectWiseTicketNote(ManageEngineSdpConnectWiseTicketNote manageEngineSdpConnectWiseTicketNote);
        /// <summary>
        /// As with mapping removal, the parent ticket id is passed together with the note id.
        /// </summary>
        Task RemoveManageEngineSdpConnectWiseTicketNote(int manageEngineSdpConnectWiseTicketId, int id);
    }
}
