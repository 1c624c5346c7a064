/*
 * Declares Azure Information Protection calls. One protects and labels a document from bytes, and
 * another lists sensitivity labels per user. The rest manage the stored refresh token and client
 * secret: read, save, an async authorization from a code and redirect URI, and a token check.
 */
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.EnterpriseServer.Base.RDS;
using TalleRex.EnterpriseServer.Base.ResourcesChart;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzurePlanSubscriptions;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.EnterpriseServer.Base.Azure;
using System.Threading.Tasks;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code.Scheduling;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public interface IAzureInformationProtectionController
    {
        /// <summary>
        /// Takes the document bytes with custom permissions, extension and name. It returns the
        /// protected bytes and hands back the resulting file name through the out parameter, so
        /// callers must read both.
        /// </summary>
        byte[] ProtectDocumentAndAddLabel(byte[] document, CustomPermissions customPermissions, string fileExtension, string fileName, out string outputFileName);
        AipLabel[] GetSensitivityLabels(int userId);
        string GetAipRefreshToken();
        /// <summary>
        /// Saving pairs the refresh token with an account name, while GetAipRefreshToken returns
        /// only the token string.
        /// </summary>
        void SaveAipRefreshToken(string accountName, string refreshToken);
        /// <summary>
        /// The only asynchronous call here; it reports success as a bool inside the task.
        /// </summary>
        Task<bool> CompleteAipAuthorization(string authorizationCode, string redirectUri);
        bool CheckAipRefreshToken();
        /// <summary>
        /// Takes the secret first and the client id second, while GetAipClientSecret returns only
        /// the secret.
        /// </summary>
        void SaveAipClientSecret(string secret, string clientId);
        string GetAipClientSecret();
    }
}
