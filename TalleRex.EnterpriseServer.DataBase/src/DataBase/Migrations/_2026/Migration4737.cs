using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations._2026
{
    [Migration(
        4737L,
        "Add PbxUserExtensions link table for Active User ↔ Renvedor extension links")]
    public class Migration4737 : FluentMigrator.Migration
    {
        #region Members

        public override void Up()
        {
            // Both foreign keys cascade, so deleting the PBX tenant or the ExchangeAccount removes
            // its links. The same RenvedorExtensionId may appear under different tenants. Within one
            // tenant, linking an already linked extension to another user fails on
            // UQ_PbxUserExtensions_TenantExtension until the old row is deleted. CreatedDateUtc
            // defaults to the UTC insert time.
            Execute.Sql(@"
-- ── PbxUserExtensions: links an TalleRex Active User (ExchangeAccount)
-- to one or more Renvedor extensions inside a single PBX tenant.
--
-- Cardinality:
--   - One user → many extensions (UNIQUE on PbxTenantId, RenvedorExtensionId only).
--   - One extension → exactly one user inside the tenant (UNIQUE constraint).
--
-- The Renvedor extension itself is never modified by TalleRex — only the
-- association (ex_id) is stored. Display fields (number, name) plus
-- Teams/SIP classification are looked up live from Renvedor on every read.
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'PbxUserExtensions')
BEGIN
    CREATE TABLE [dbo].[PbxUserExtensions]
    (
        [Id]               INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
        [PbxTenantId]      INT       NOT NULL,
        [AccountId]        INT       NOT NULL,
        [RenvedorExtensionId] INT       NOT NULL,
        [CreatedDateUtc]   DATETIME2 NOT NULL DEFAULT SYSUTCDATETIME(),

        CONSTRAINT [FK_PbxUserExtensions_PbxTenants]
            FOREIGN KEY ([PbxTenantId]) REFERENCES [dbo].[PbxTenants]([Id]) ON DELETE CASCADE,
        CONSTRAINT [FK_PbxUserExtensions_ExchangeAccounts]
            FOREIGN KEY ([AccountId])   REFERENCES [dbo].[ExchangeAccounts]([AccountID]) ON DELETE CASCADE,
        CONSTRAINT [UQ_PbxUserExtensions_TenantExtension]
            UNIQUE ([PbxTenantId], [RenvedorExtensionId])
    )
END
GO
");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }

        #endregion Members
    }
}
