using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    // ConnectWise sets ConnectWiseController and DevicesReportTask read.
    public partial class EnterpriseServerContext
    {
        public DbSet<ConnectWiseTicketsEntity> ConnectWiseTickets { get; set; }
        public DbSet<ConnectWiseIncidentEntity> ConnectWiseIncident { get; set; }
        public DbSet<ConnectWiseOrganizationLocationEntity> ConnectWiseOrganizationLocation { get; set; }
        public DbSet<ConnectWiseEmailSecurityAlertEntity> ConnectWiseEmailSecurityAlert { get; set; }
        public DbSet<ConnectWiseDomainNonCompliantDmarcRecordsEntity> ConnectWiseDomainNonCompliantDmarcRecords { get; set; }
        public DbSet<ConnectWiseDomainRecordsDoesNotExistEntity> ConnectWiseDomainRecordsDoesNotExist { get; set; }
        public DbSet<ConnectWiseDomainIncorrectDnsServersEntity> ConnectWiseDomainIncorrectDnsServers { get; set; }
        public DbSet<ConnectWiseDomainEmailSecurityConfigurationEntity> ConnectWiseDomainEmailSecurityConfiguration { get; set; }
        public DbSet<ConnectWiseDomainDkimSignatureEntity> ConnectWiseDomainDkimSignature { get; set; }
        public DbSet<ConnectWiseExpiringAppleCertificateEntity> ConnectWiseExpiringAppleCertificate { get; set; }
        public DbSet<ConnectWiseExpiringAppleVppTokenEntity> ConnectWiseExpiringAppleVppToken { get; set; }
        public DbSet<ConnectWiseGlobalAdminWithoutMfaEntity> ConnectWiseGlobalAdminWithoutMfa { get; set; }
        public DbSet<ConnectWiseRiskySignInEntity> ConnectWiseRiskySignIn { get; set; }
        public DbSet<ConnectWiseRiskyUserEntity> ConnectWiseRiskyUser { get; set; }
        public DbSet<ConnectWiseSecurityComplianceBaselinePolicyTicketEntity> ConnectWiseSecurityComplianceBaselinePolicyTicket { get; set; }
        public DbSet<UsersDecryptedEntity> UsersDecrypted { get; set; }
        public DbSet<ConnectWiseMissingO365UserTicketEntity> ConnectWiseMissingO365UserTicket { get; set; }
    }
}
