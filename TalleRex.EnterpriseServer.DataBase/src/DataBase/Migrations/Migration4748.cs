/*
 * Creates the PbxTenantVoicePolicies table from Up in one raw SQL batch, which is skipped when the
 * table already exists. Down leaves the schema unchanged.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4748, "PbxTenantVoicePolicies - per-tenant linked Teams Direct Routing identities")]
    public class Migration4748 : Migration
    {
        public override void Up()
        {
            // PbxTenantId is both the primary key and a cascading foreign key to PbxTenants.Id. A
            // tenant therefore has zero or one policy row, and that row is deleted together with
            // the tenant. All three identity columns may be NULL. LinkedDateUtc falls back to
            // SYSUTCDATETIME() when an insert omits it.
            Execute.Sql(@"IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'PbxTenantVoicePolicies')
BEGIN
    CREATE TABLE [dbo].[PbxTenantVoicePolicies](
        [PbxTenantId]                [int]           NOT NULL,
        [PstnGatewayIdentity]        [nvarchar](256) NULL,
        [VoiceRouteIdentity]         [nvarchar](256) NULL,
        [VoiceRoutingPolicyIdentity] [nvarchar](256) NULL,
        [LinkedDateUtc]              [datetime2](7)  NOT NULL CONSTRAINT [DF_PbxTenantVoicePolicies_LinkedDateUtc] DEFAULT (SYSUTCDATETIME()),
        CONSTRAINT [PK_PbxTenantVoicePolicies] PRIMARY KEY CLUSTERED
        (
            [PbxTenantId] ASC
        )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
    ) ON [PRIMARY]

    ALTER TABLE [dbo].[PbxTenantVoicePolicies] WITH CHECK ADD CONSTRAINT [FK_PbxTenantVoicePolicies_PbxTenants] FOREIGN KEY([PbxTenantId])
    REFERENCES [dbo].[PbxTenants] ([Id])
    ON DELETE CASCADE

    ALTER TABLE [dbo].[PbxTenantVoicePolicies] CHECK CONSTRAINT [FK_PbxTenantVoicePolicies_PbxTenants]
END
GO");
        }

        public override void Down()
        {
        }
    }
}
