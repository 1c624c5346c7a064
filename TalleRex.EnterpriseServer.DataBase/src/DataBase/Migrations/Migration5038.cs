/*
 * Up creates the signature-to-account link table when it is absent, then copies in the pairs that
 * accounts already use as New or Reply defaults. Down drops the table with all its rows. Deleting
 * either the signature or the account cascades to its links. The AccountId index serves lookups by
 * account, which the key, led by EmailSignatureId, does not.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The EmailSignatureAccounts table lists the accounts of a
    /// signature. It is filled from the New/Reply defaults in ExchangeAccounts
    /// that point at signatures without an owning account.
    /// </summary>
    [Migration(5038, "#18389: Signature Users list (EmailSignatureAccounts) filled from the current New/Reply defaults")]
    public class Migration5038 : Migration
    {
        public override void Up()
        {
            // The insert runs on every Up, even when the table already existed, and NOT EXISTS
            // skips pairs already present. Example: account 7 with New 3 and Reply 3 gives one
            // pair (3, 7) after UNION, kept only if signature 3 has AccountId NULL or 0. Signature
            // ids of 0 or less are ignored.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'EmailSignatureAccounts')
BEGIN
    CREATE TABLE [dbo].[EmailSignatureAccounts] (
        [EmailSignatureId] INT NOT NULL,
        [AccountId] INT NOT NULL,
        CONSTRAINT [PK_EmailSignatureAccounts] PRIMARY KEY CLUSTERED
        (
            [EmailSignatureId] ASC,
            [AccountId] ASC
        ),
        CONSTRAINT [FK_EmailSignatureAccounts_EmailSignatures] FOREIGN KEY([EmailSignatureId]) REFERENCES [dbo].[EmailSignatures] ([Id]) ON DELETE CASCADE,
        CONSTRAINT [FK_EmailSignatureAccounts_ExchangeAccounts] FOREIGN KEY([AccountId]) REFERENCES [dbo].[ExchangeAccounts] ([AccountId]) ON DELETE CASCADE
    );

    CREATE NONCLUSTERED INDEX [IX_EmailSignatureAccounts_AccountId] ON [dbo].[EmailSignatureAccounts] ([AccountId]);
END
GO

INSERT INTO [dbo].[EmailSignatureAccounts] ([EmailSignatureId], [AccountId])
SELECT DISTINCT d.[EmailSignatureId], d.[AccountId]
FROM (
    SELECT ea.[EmailSignatureId] AS [EmailSignatureId], ea.[AccountId]
    FROM [dbo].[ExchangeAccounts] AS ea
    WHERE ea.[EmailSignatureId] > 0
    UNION
    SELECT ea.[EmailReplySignatureId], ea.[AccountId]
    FROM [dbo].[ExchangeAccounts] AS ea
    WHERE ea.[EmailReplySignatureId] > 0
) AS d
INNER JOIN [dbo].[EmailSignatures] AS s ON s.[Id] = d.[EmailSignatureId] AND (s.[AccountId] IS NULL OR s.[AccountId] = 0)
WHERE NOT EXISTS (SELECT 1 FROM [dbo].[EmailSignatureAccounts] AS x
                  WHERE x.[EmailSignatureId] = d.[EmailSignatureId] AND x.[AccountId] = d.[AccountId]);
");
        }

        public override void Down()
        {
            Execute.Sql(@"
IF EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'EmailSignatureAccounts')
    DROP TABLE [dbo].[EmailSignatureAccounts];
");
        }
    }
}
