using Riok.Mapperly.Abstractions;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Mapper;

// ConnectWise model <-> entity maps ConnectWiseController calls and no EsMapper part declares
// (Mapperly writes the bodies).
public static partial class EsMapper
{
    public static partial ConnectWiseRiskyUserEntity? ToConnectWiseRiskyUserEntity(this ConnectWiseRiskyUser? source);
    public static partial ConnectWiseRiskyUser? ToConnectWiseRiskyUser(this ConnectWiseRiskyUserEntity? source);
    public static partial ConnectWiseRiskySignInEntity? ToConnectWiseRiskySignInEntity(this ConnectWiseRiskySignIn? source);
    public static partial ConnectWiseRiskySignIn? ToConnectWiseRiskySignIn(this ConnectWiseRiskySignInEntity? source);
    public static partial ConnectWiseExpiringAppleCertificateEntity? ToConnectWiseExpiringAppleCertificateEntity(this ConnectWiseExpiringAppleCertificate? source);
    public static partial ConnectWiseExpiringAppleCertificate? ToConnectWiseExpiringAppleCertificate(this ConnectWiseExpiringAppleCertificateEntity? source);
    public static partial ConnectWiseExpiringAppleVppTokenEntity? ToConnectWiseExpiringAppleVppTokenEntity(this ConnectWiseExpiringAppleVppToken? source);
    public static partial ConnectWiseExpiringAppleVppToken? ToConnectWiseExpiringAppleVppToken(this ConnectWiseExpiringAppleVppTokenEntity? source);
    public static partial ConnectWiseGlobalAdminWithoutMfaEntity? ToConnectWiseGlobalAdminWithoutMfaEntity(this ConnectWiseGlobalAdminWithoutMfa? source);
    public static partial ConnectWiseGlobalAdminWithoutMfa? ToConnectWiseGlobalAdminWithoutMfa(this ConnectWiseGlobalAdminWithoutMfaEntity? source);
    public static partial ConnectWiseIncidentEntity? ToConnectWiseIncidentEntity(this ConnectWiseIncident? source);
    // EsMapper.5 (pending) declares these two without `this`; drop them there when it is taken in.
    public static partial ConnectWiseIncident? ToConnectWiseIncident(this ConnectWiseIncidentEntity? source);
    public static partial ConnectWiseMissingO365UserTicket? ToConnectWiseMissingO365UserTicket(this ConnectWiseMissingO365UserTicketEntity? source);
    public static partial ConnectWiseMissingO365UserTicketEntity? ToConnectWiseMissingO365UserTicketEntity(this ConnectWiseMissingO365UserTicket? source);
}
