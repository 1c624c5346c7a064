/*
 * Risk event kinds with explicit values 1 to 22, so each number keeps its meaning wherever a
 * member sits in the list.
 */
namespace TalleRex.EnterpriseServer.Base.Azure.AzureSecurity
{
    public enum RiskEventType
    {
        /// <summary>
        /// 0 has no name here either, so a default field holds none of the listed kinds.
        /// </summary>
        AdminConfirmedUserCompromised = 1,
        AnomalousToken = 2,
        AnomalousUserActivity = 3,
        AnonymizedIPAddress = 4,
        Generic = 5,
        ImpossibleTravel = 6,
        InvestigationsThreatIntelligence = 7,
        SuspiciousSendingPatterns = 8,
        LeakedCredentials = 9,
        MaliciousIPAddress = 10,
        MalwareInfectedIPAddress = 11,
        McasSuspiciousInboxManipulationRules = 12,
        NewCountry = 13,
        PasswordSpray = 14,
        RiskyIPAddress = 15,
        SuspiciousAPITraffic = 16,
        SuspiciousBrowser = 17,
        SuspiciousInboxForwarding = 18,
        SuspiciousIPAddress = 19,
        TokenIssuerAnomaly = 20,
        UnfamiliarFeatures = 21,
        UnlikelyTravel = 22
    }
}
