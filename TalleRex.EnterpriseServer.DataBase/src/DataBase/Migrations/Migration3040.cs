using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// Adds RestorePointsCount to AzureBackupsProtectedItems, guarded so a rerun skips it.
	/// </summary>
	[Migration(3040, "#1903: Azure Backups - fixes")]
	public class Migration3040 : Migration
	{
		/// <summary>
		/// The column is NOT NULL with a default of 0, so existing rows are filled when it is
		/// added.
		/// </summary>
		public override void Up()
		{
			Execute.Sql(
@"IF NOT EXISTS(SELECT * FROM sys.columns 
        WHERE [name] = N'RestorePointsCount' AND [object_id] = OBJECT_ID(N'AzureBackupsProtectedItems'))
BEGIN
	ALTER TABLE [dbo].[AzureBackupsProtectedItems] ADD [RestorePointsCount] int NOT NULL DEFAULT 0;
END
GO
");
		}
		/// <summary>
		/// Left empty, so a rollback keeps the column.
		/// </summary>
		public override void Down()
		{
		}
	}
}
