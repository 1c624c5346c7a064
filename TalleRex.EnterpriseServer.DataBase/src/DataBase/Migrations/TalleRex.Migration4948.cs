/*
 * Creates the DeviceDiagnosticFindingSignatures table, whose rows each reference a
 * DeviceDiagnosticBundles row, along with two indexes. It also adds a
 * FindingSignaturesWrittenAtUtc column to the bundles table.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4948, "#16848 Add DeviceDiagnosticFindingSignatures")]
	public class Migration4948 : Migration
	{
		public override void Up()
		{
			// ON DELETE CASCADE removes a bundle's signature rows when the bundle itself is
			// deleted. The indexes sit inside the table's BEGIN block, so they are created only
			// together with a new table. The INCLUDE columns let a lookup by Signature and time
			// read DeviceId, OrgItemId and Count from the index alone. The column addition has its
			// own COL_LENGTH guard in a later batch, so it still runs when the table already
			// existed.
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[DeviceDiagnosticFindingSignatures]') AND type = N'U')
BEGIN
    CREATE TABLE [dbo].[DeviceDiagnosticFindingSignatures]
    (
        [Id] INT IDENTITY(1,1) NOT NULL,
        [BundleId] INT NOT NULL,
        [DeviceId] INT NOT NULL,
        [OrgItemId] INT NULL,
        [CollectedAtUtc] DATETIME NOT NULL,
        [Category] NVARCHAR(100) NOT NULL,
        [Signature] NVARCHAR(400) NOT NULL,
        [Severity] NVARCHAR(16) NOT NULL,
        [Count] INT NOT NULL,
        [FirstSeenUtc] DATETIME NULL,
        [LastSeenUtc] DATETIME NULL,
        CONSTRAINT [PK_DeviceDiagnosticFindingSignatures] PRIMARY KEY CLUSTERED ([Id] ASC),
        CONSTRAINT [FK_DeviceDiagnosticFindingSignatures_Bundle] FOREIGN KEY ([BundleId])
            REFERENCES [dbo].[DeviceDiagnosticBundles] ([Id]) ON DELETE CASCADE
    )

    -- The fleet question: every device with this signature recently.
    CREATE NONCLUSTERED INDEX [IDX_DeviceDiagnosticFindingSignatures_Signature_CollectedAtUtc]
        ON [dbo].[DeviceDiagnosticFindingSignatures] ([Signature] ASC, [CollectedAtUtc] DESC)
        INCLUDE ([DeviceId], [OrgItemId], [Count])

    -- Rewriting one bundle replaces its rows.
    CREATE NONCLUSTERED INDEX [IDX_DeviceDiagnosticFindingSignatures_BundleId]
        ON [dbo].[DeviceDiagnosticFindingSignatures] ([BundleId] ASC)
END
GO
IF COL_LENGTH('dbo.DeviceDiagnosticBundles', 'FindingSignaturesWrittenAtUtc') IS NULL
BEGIN
    ALTER TABLE [dbo].[DeviceDiagnosticBundles] ADD [FindingSignaturesWrittenAtUtc] DATETIME NULL
END
GO
");
		}

		public override void Down() => throw new NotImplementedException();
	}
}
