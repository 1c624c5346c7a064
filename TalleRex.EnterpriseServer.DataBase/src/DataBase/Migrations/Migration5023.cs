/*
 * Removes the listed providers that only the legacy server supports, together with their default
 * properties and every UseLegacyServer property. It then redefines GetProvider without
 * UseLegacyServerByDefault and drops that column. When any service still uses a listed provider,
 * the script throws before deleting anything and names each such service.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(5023, "#17496: Retire legacy-only providers, drop Providers.UseLegacyServerByDefault")]
    public class Migration5023 : Migration
    {
        /// <summary>
        /// SQL Server will not drop a column while a default constraint is bound to it. The
        /// constraint's name is therefore looked up and dropped first through dynamic SQL with
        /// QUOTENAME, and the IF EXISTS check makes this batch do nothing on a rerun.
        /// </summary>
        public override void Up()
        {
            // FOR XML PATH joins the in-use entries, and STUFF(..., 1, 2, N'') removes the leading
            // separator. For example, ', A (ProviderID 11, ServiceID 5), B (...)' becomes 'A
            // (ProviderID 11, ServiceID 5), B (...)'. The table variable lives only in the first
            // batch, so all its uses come before the first GO. GetProvider is altered before the
            // column drop so it no longer selects that column.
            Execute.Sql(@"
DECLARE @LegacyProviders TABLE (ProviderID int PRIMARY KEY);
INSERT INTO @LegacyProviders (ProviderID) VALUES
(170),                                                      -- OS: Unix
(11), (14), (29), (60), (64), (65), (66), (67), (2301),     -- Mail: SmarterMail 2-15
(13), (61),                                                 -- Mail: Merak
(18),                                                       -- Mail: MDaemon
(19),                                                       -- Mail: ArgoMail
(20), (22), (63),                                           -- Mail: hMailServer
(21),                                                       -- Mail: AbilityMailServer
(160),                                                      -- Mail: IceWarp
(9), (28),                                                  -- DNS: SimpleDNS 4/5
(24), (370),                                                -- DNS: Bind
(55),                                                       -- DNS: Nettica
(91), (92),                                                 -- Exchange 2013/2016
(200), (1301), (1503), (1504);                              -- SharePoint

IF EXISTS (SELECT 1 FROM [dbo].[Services] s JOIN @LegacyProviders lp ON lp.ProviderID = s.ProviderID)
BEGIN
    DECLARE @inUse nvarchar(max);
    SELECT @inUse = STUFF((
        SELECT N', ' + p.ProviderName + N' (ProviderID ' + CAST(p.ProviderID AS nvarchar(10))
             + N', ServiceID ' + CAST(s.ServiceID AS nvarchar(10)) + N')'
        FROM [dbo].[Services] s
        JOIN @LegacyProviders lp ON lp.ProviderID = s.ProviderID
        JOIN [dbo].[Providers] p ON p.ProviderID = s.ProviderID
        FOR XML PATH(''), TYPE).value('.', 'nvarchar(max)'), 1, 2, N'');

    DECLARE @message nvarchar(2048) = LEFT(N'Services still use providers that exist only on the legacy server: ' + @inUse
        + N'. Move these services to a Core provider before upgrading.', 2048);
    THROW 50000, @message, 1;
END

DELETE d FROM [dbo].[ServiceDefaultProperties] d JOIN @LegacyProviders lp ON lp.ProviderID = d.ProviderID;
DELETE p FROM [dbo].[Providers] p JOIN @LegacyProviders lp ON lp.ProviderID = p.ProviderID;

DELETE FROM [dbo].[ServiceProperties] WHERE [PropertyName] = N'UseLegacyServer';
DELETE FROM [dbo].[ServiceDefaultProperties] WHERE [PropertyName] = N'UseLegacyServer';
GO

ALTER PROCEDURE [dbo].[GetProvider]
(
	@ProviderID int
)
AS
SELECT
	ProviderID,
	GroupID,
	ProviderName,
	EditorControl,
	DisplayName,
	ProviderType
FROM Providers
WHERE
	ProviderID = @ProviderID

RETURN
GO

IF EXISTS (SELECT 1 FROM sys.columns
           WHERE [name] = N'UseLegacyServerByDefault' AND [object_id] = OBJECT_ID(N'dbo.Providers'))
BEGIN
    DECLARE @constraintName sysname;
    DECLARE @sql nvarchar(max);

    SELECT @constraintName = dc.[name]
    FROM sys.default_constraints dc
    JOIN sys.columns c ON c.[object_id] = dc.parent_object_id AND c.column_id = dc.parent_column_id
    WHERE dc.parent_object_id = OBJECT_ID(N'dbo.Providers') AND c.[name] = N'UseLegacyServerByDefault';

    IF @constraintName IS NOT NULL
    BEGIN
        SET @sql = N'ALTER TABLE [dbo].[Providers] DROP CONSTRAINT ' + QUOTENAME(@constraintName);
        EXEC sp_executesql @sql;
    END

    ALTER TABLE [dbo].[Providers] DROP COLUMN [UseLegacyServerByDefault];
END
");
        }

        /// <summary>
        /// Rolling back is refused; the deleted provider rows and the dropped column are not
        /// restored.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
