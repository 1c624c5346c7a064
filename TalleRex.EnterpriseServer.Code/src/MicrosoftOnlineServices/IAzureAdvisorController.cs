/*
 * Declares a two-step Advisor report contract. The first call builds an array of tuples, each
 * pairing a Recommendation array with its Organization. The second call sends messages from an
 * enumerable of tuples with the same element names and types. Because the shapes match, the first
 * call's output can be passed straight to the second. Both calls take an admin-mode flag, and
 * sending also takes an admin mail address and a customer-mode flag.
 */
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.EnterpriseServer.Base.RDS;
using TalleRex.EnterpriseServer.Base.ResourcesChart;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAdvisor;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzurePlanSubscriptions;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.Base.ResultObjects;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.Core.Server.Client;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    /// <summary>
    /// The tuple element names advisorReportData and org are part of both signatures, so changing
    /// them in one method means changing them in the other too.
    /// </summary>
    public interface IAzureAdvisorController
    {
        (Recommendation[] advisorReportData, Organization org)[] GetAdvisorRecommendationsReportData(bool adminModeOn);
        /// <summary>
        /// isAdminModeOn and isCustomerModeOn are separate flags, so a caller may set both, either
        /// or neither. The admin address is passed as a single adminMailTo string.
        /// </summary>
        void SendAdvisorRecommendationsMessages(IEnumerable<(Recommendation[] advisorReportData, Organization org)> reportData, string adminMailTo,
            bool isAdminModeOn, bool isCustomerModeOn);
    }
}
