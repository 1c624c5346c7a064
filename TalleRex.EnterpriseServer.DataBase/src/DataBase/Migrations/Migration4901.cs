using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// 16223: the enable/disable gate for the Microsoft 365 Backup subsystem as a whole,
    /// a boolean quota in the Microsoft Online Services resource group.
    /// Re-run safe: the quota is added only when missing.
    /// </summary>
    [Migration(4901, "#16223: Mos.M365BackupEnabled quota for the Microsoft 365 Backup subsystem")]
    public class Migration4901 : Migration
    {
        /// <summary>
        /// Applies the migration
        /// </summary>
        public override void Up()
        {
            // The quota is inserted only when its name is missing, so a rerun never creates a
            // second row. The id is fixed rather than generated, so it has to stay free in every
            // database this runs on. QuotaOrder is one past the highest order among quotas whose
            // name starts with Mos, which places it last in that group; if no such quota exists,
            // MAX returns NULL and so does the order. If the resource group name is not found,
            // GroupId is NULL.
            this.Execute.Sql(@"
DECLARE @QuotaName nvarchar(100) = N'Mos.M365BackupEnabled'

IF NOT EXISTS (SELECT TOP 1 1 FROM [dbo].[Quotas] WHERE [QuotaName] = @QuotaName)
BEGIN
    DECLARE @QuotaId int = 102681
    DECLARE @QuotaTypeId int = 1  -- Boolean: the subsystem is on or off for the customer
    DECLARE @QuotaOrder int = (SELECT MAX([QuotaOrder]) + 1 FROM [dbo].[Quotas] WHERE [QuotaName] LIKE 'Mos%')
    DECLARE @GroupId int = (SELECT [GroupId] FROM [dbo].[ResourceGroups] WHERE [GroupName] = 'MicrosoftOnlineServices')

    INSERT INTO [dbo].[Quotas]
        ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription],
         [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota])
    VALUES
        (@QuotaId, @GroupId, @QuotaOrder, @QuotaName, N'Microsoft 365 Backup',
         @QuotaTypeId, 0, NULL, NULL)
END
");
        }

        /// <summary>
        /// Reverts the migration
        /// </summary>
        public override void Down()
        {
            // Deleting by name rather than by id also removes the row if another path added it
            // under a different id.
            this.Execute.Sql(@"
DELETE FROM [dbo].[Quotas] WHERE [QuotaName] = N'Mos.M365BackupEnabled'
");
        }
    }
}
