/*
 * Gives the nested run state of ConnectWiseSyncTaskLogic one shared lookup that groups lists of
 * Ticket objects under string keys, compared without regard to letter case.
 */
using System.Collections;
using System.Net.Mail;
using System.Net.Security;
using System.Net.Sockets;
using ConnectWiseProxy.GeneratedProxy;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.Base;
using TalleRex.Base.Access;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Azure.AzureSecurity;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Reports;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.EmsComplianceReport;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.SharePointOnline.StorageMonitor;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi;
using NodaTime;
using NodaTime.Extensions;
using OpenAI.Chat;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services;

public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
{
    private sealed partial class SharePointOnlineStorageTicketRun
    {
        /// <summary>
        /// The property is get-only, so this one dictionary lasts as long as the run object, and
        /// callers can change only its entries. With OrdinalIgnoreCase, keys that differ only in
        /// case, such as "abc" and "ABC", share one entry. Calling Add with both throws
        /// ArgumentException, while the indexer overwrites the first value. Each value is an IList,
        /// so one key can hold many tickets.
        /// </summary>
        public Dictionary<string, IList<Ticket>> TicketsByCompany { get; } =
            new(StringComparer.OrdinalIgnoreCase);
    }
}
