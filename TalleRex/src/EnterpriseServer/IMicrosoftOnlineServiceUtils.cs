/*
 * Declares helpers for online-service settings and organizations. They cover settings lookups by
 * service, item or package, user lookup, iteration over organizations with callbacks, and a retry
 * helper.
 */
using System;
using System.Collections.Specialized;
using TalleRex.Core.Common;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEsToServerProxy.Proxy;

namespace TalleRex.EnterpriseServer
{
    public interface IMicrosoftOnlineServiceUtils
    {
        /// <summary>
        /// Both ids default to 0, so callers can pass either one, or neither.
        /// </summary>
        StringDictionary GetMsolServiceAdditionalSettings(int serviceId = 0, int itemId = 0);
        OrganizationO365Settings GetO365SettingsWithDecryptedPassword(int itemId);
        UserSettings GetAzurePolicySettings(int packageId);
        string GetPartnerId(int packageId);
        string GetMosSettingValue(string settingName, int packageId);
        int GetFirstMsolServiceId(int userId);
        /// <summary>
        /// The callback receives two ints. ProcessActionForAllO365Organizations instead passes the
        /// organization, an int, its settings and a service object.
        /// </summary>
        void ProcessActionForAllOrganizations(int userId, Action<int, int> action);
        void ProcessActionForAllO365Organizations(int rootPackageId, Action<Organization, int, OrganizationO365Settings, MicrosoftOnlineServices> action);
        UserInfoInternal GetUser(int userId);
        /// <summary>
        /// Takes an attempt limit and a delay in milliseconds between attempts, and runs the given
        /// action.
        /// </summary>
        void RepeatingRunAttempts(int maxAttempts, int delayBetweenAttemptsInMs, Action action);
        /// <summary>
        /// Returns the service and also hands back the organization's settings through the out
        /// parameter, so callers get both from one call.
        /// </summary>
        MicrosoftOnlineServices GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, int itemId);
    }
}
