/*
 * Creates ConnectorSsoState, holding each connector connection's single sign-on health, identity
 * provider details and signing certificate facts; its rows are removed with the connection by
 * cascading delete.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4889, "#15317: SaaS connector SSO state — health, identity provider, certificate expiry")]
    public class Migration4889 : Migration
    {
        public override void Up()
        {
            // ConnectionId is the primary key, so each connection has at most one state row, and a
            // refresh must update that row instead of inserting another. Health is required, while
            // every provider, certificate and check column is nullable for when it is unknown. The
            // index on CertificateExpiresAt serves range lookups by expiry.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'ConnectorSsoState')
BEGIN
    CREATE TABLE [dbo].[ConnectorSsoState](
        [ConnectionId] [int] NOT NULL PRIMARY KEY,
        [Health] [int] NOT NULL,
        [Protocol] [nvarchar](64) NULL,
        [DisplayName] [nvarchar](256) NULL,
        [IdentityProviderEntityId] [nvarchar](512) NULL,
        [SignInUrl] [nvarchar](1024) NULL,
        [CertificateSubject] [nvarchar](512) NULL,
        [CertificateThumbprint] [nvarchar](128) NULL,
        [CertificateExpiresAt] [datetime2](7) NULL,
        [AppliesTo] [nvarchar](2000) NULL,
        [BypassedBy] [nvarchar](2000) NULL,
        [Findings] [nvarchar](4000) NULL,
        [LastCheckedAt] [datetimeoffset] NULL,
        [ErrorMessage] [nvarchar](2000) NULL,
        [UpdatedAt] [datetimeoffset] NOT NULL,
        CONSTRAINT [FK_ConnectorSsoState_ConnectorConnections] FOREIGN KEY ([ConnectionId])
            REFERENCES [dbo].[ConnectorConnections]([Id]) ON DELETE CASCADE
    )

    -- Expiry is what this table is queried by: 'which connections are about to lock everybody out'.
    CREATE NONCLUSTERED INDEX [ConnectorSsoState_CertificateExpiresAt_IX] ON [dbo].[ConnectorSsoState]
    (
        [CertificateExpiresAt] ASC
    )
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
