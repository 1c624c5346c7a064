/*
 * Creates the PbxTenantTeamsApps table, which holds at most one app registration per PBX tenant
 * because PbxTenantId is both its primary key and its foreign key to PbxTenants. The table is
 * created only when no table of that name exists.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations._2026
{
    [Migration(
        4735L,
        "Add PbxTenantTeamsApps link table for PBX↔Teams Azure App Registrations")]
    public class Migration4735 : FluentMigrator.Migration
    {
        #region Members

        public override void Up()
        {
            // Deleting a PbxTenants row also deletes its app row through ON DELETE CASCADE. A
            // second insert for the same tenant fails on the primary key. CreatedDateUtc gets the
            // UTC insert time when it is left out.
            Execute.Sql(@"
-- ── PbxTenantTeamsApps: links a PBX tenant to an Entra App Registration
-- used for Microsoft Teams presence (and later Direct Routing credentials).
-- The client secret is stored in Azure Key Vault via IPasswordsController
-- (not in this table) — same pattern as the TalleRex-Application.
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'PbxTenantTeamsApps')
BEGIN
    CREATE TABLE [dbo].[PbxTenantTeamsApps]
    (
        [PbxTenantId]         INT              NOT NULL PRIMARY KEY,
        [AzureTenantId]       UNIQUEIDENTIFIER NOT NULL,
        [ApplicationClientId] NVARCHAR(64)     NOT NULL,
        [DisplayName]         NVARCHAR(256)    NULL,
        [SecretExpirationUtc] DATETIME2        NULL,
        [CreatedDateUtc]      DATETIME2        NOT NULL DEFAULT SYSUTCDATETIME(),

        CONSTRAINT [FK_PbxTenantTeamsApps_PbxTenants]
            FOREIGN KEY ([PbxTenantId]) REFERENCES [dbo].[PbxTenants]([Id]) ON DELETE CASCADE
    )
END
GO
");
        }

        /// <summary>
        /// Throws NotSupportedException, so the table is not dropped on rollback.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }

        #endregion Members
    }
}
