/*
 * Creates the PeerRoleReshares link table from Up in one raw SQL batch, guarded so that nothing
 * runs when the table already exists. Down is empty, so rolling this migration back keeps the
 * table and its rows.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Reseller-level re-inheritance of peer roles. A row in PeerRoleReshares links a
    /// peer role to a reseller that re-shares it; each pair is unique and the row is deleted
    /// together with its peer role or reseller.
    /// </summary>
    [Migration(4747, "#13154: Reseller-level re-inheritance of peer roles - PeerRoleReshares table")]
    public class Migration4747 : Migration
    {
        public override void Up()
        {
            // The INFORMATION_SCHEMA check makes the batch repeatable: if dbo.PeerRoleReshares
            // already exists, none of its keys, constraints or indexes are created or compared
            // with this definition. ResellerId must match an existing Users.UserID. Because
            // IGNORE_DUP_KEY is OFF, inserting the same (PeerRoleId, ResellerId) pair twice fails
            // on UQ_PeerRoleReshares_Pair instead of being skipped.
            Execute.Sql(@"IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'PeerRoleReshares')
BEGIN
	CREATE TABLE [dbo].[PeerRoleReshares](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[PeerRoleId] [int] NOT NULL,
		[ResellerId] [int] NOT NULL,
	 CONSTRAINT [PK_PeerRoleReshares] PRIMARY KEY CLUSTERED
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[PeerRoleReshares] WITH CHECK ADD CONSTRAINT [FK_PeerRoleReshares_PeerRoles] FOREIGN KEY([PeerRoleId])
	REFERENCES [dbo].[PeerRoles] ([ID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[PeerRoleReshares] CHECK CONSTRAINT [FK_PeerRoleReshares_PeerRoles]

	ALTER TABLE [dbo].[PeerRoleReshares] WITH CHECK ADD CONSTRAINT [FK_PeerRoleReshares_Users_Reseller] FOREIGN KEY([ResellerId])
	REFERENCES [dbo].[Users] ([UserID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[PeerRoleReshares] CHECK CONSTRAINT [FK_PeerRoleReshares_Users_Reseller]

	ALTER TABLE [dbo].[PeerRoleReshares] ADD CONSTRAINT [UQ_PeerRoleReshares_Pair] UNIQUE NONCLUSTERED
	(
		[PeerRoleId] ASC,
		[ResellerId] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]

	CREATE NONCLUSTERED INDEX [IX_PeerRoleReshares_ResellerId] ON [dbo].[PeerRoleReshares]
	(
		[ResellerId] ASC
	) ON [PRIMARY]

	CREATE NONCLUSTERED INDEX [IX_PeerRoleReshares_PeerRoleId] ON [dbo].[PeerRoleReshares]
	(
		[PeerRoleId] ASC
	) ON [PRIMARY]
END
GO");
        }

        /// <summary>
        /// Nothing is dropped here, so a rollback past 4747 leaves PeerRoleReshares in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
