/*
 * Moves the primary key of the Versions table onto its Version column. Up runs its steps in order:
 * renumber the rows whose Version is 0 so their values are distinct, drop PK_Versions and the
 * UC_Version index where they exist, then add the Version column if it is missing and put a
 * clustered PK_Versions on it unless the current key is already on Version.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(5, "Change Index for Migration table")]
	public class Migration0005 : FluentMigrator.Migration
	{
		public override void Up()
		{
			// Renumbers rows whose Version is 0 (the rows of an older schema) to -1, -2, … newest
			// BuildDate first, so three such rows become -1, -2 and -3 and the key below can be put
			// on Version.
			Execute.Sql(@"	DECLARE @CNT INT

            DECLARE @VAL VARCHAR(50)

            DECLARE @SQL VARCHAR(500)

            DECLARE @CURSOR CURSOR


            SET @CNT = -1

            SET @CURSOR = CURSOR SCROLL

                FOR

            SELECT [DatabaseVersion] FROM [Versions] WHERE [Version] = 0 ORDER BY [BuildDate] DESC

                OPEN @CURSOR

                FETCH NEXT FROM @CURSOR INTO @VAL

                WHILE @@FETCH_STATUS = 0

            BEGIN

            UPDATE [Versions] SET [Version] = @CNT WHERE [DatabaseVersion] = @VAL

            SET @CNT = @CNT - 1

            FETCH NEXT FROM @CURSOR INTO @VAL

            END

                CLOSE @CURSOR");
			// KeyExists looks in the dbo schema first, so the drop is tried only when PK_Versions
			// is there; the last batch then builds the key again.
			if (Extensions.MigrationsExtension.KeyExists(this, "Versions", "PK_Versions", "dbo"))
			{
				Delete.PrimaryKey("PK_Versions").FromTable("Versions");
			}
			Execute.Sql(@"IF EXISTS(SELECT * 
FROM sys.indexes 
WHERE name='UC_Version' AND object_id = OBJECT_ID('Versions'))
DROP INDEX UC_Version ON Versions;");

			// Nothing here runs without a Versions table. A missing column is added as nullable,
			// set to 0 and then made NOT NULL, because existing rows need a value first. A key on
			// another column is dropped through sp_executesql, since ALTER TABLE cannot take a
			// constraint name from a variable. @pkName is then cleared so the add step that
			// follows runs.
			Execute.Sql(@"IF EXISTS (SELECT * FROM sys.tables WHERE name = 'Versions')
            BEGIN
                -- Ensure [Version] column exists and is NOT NULL
                IF COL_LENGTH('Versions', 'Version') IS NULL
                BEGIN
                    ALTER TABLE [dbo].[Versions] ADD [Version] BIGINT NULL;
                    UPDATE [dbo].[Versions] SET [Version] = 0 WHERE [Version] IS NULL; -- seed legacy rows
                    ALTER TABLE [dbo].[Versions] ALTER COLUMN [Version] BIGINT NOT NULL;
                END

                -- Drop existing PK if it's not on [Version]
                DECLARE @pkName sysname,
                        @pkCol  sysname;
                SELECT TOP 1 @pkName = kc.CONSTRAINT_NAME,
                            @pkCol  = kcu.COLUMN_NAME
                FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS kc
                JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE kcu
                ON kc.CONSTRAINT_NAME = kcu.CONSTRAINT_NAME
                WHERE kc.TABLE_NAME = 'Versions' AND kc.CONSTRAINT_TYPE = 'PRIMARY KEY';

                IF @pkName IS NOT NULL AND @pkCol <> 'Version'
                BEGIN
                    DECLARE @sql nvarchar(4000) = N'ALTER TABLE [dbo].[Versions] DROP CONSTRAINT ' + QUOTENAME(@pkName) + N';';
                    EXEC sp_executesql @sql;
                    SET @pkName = NULL;
                END

                -- If PK is missing, add it on [Version]
                IF @pkName IS NULL
                BEGIN
                    ALTER TABLE [dbo].[Versions] ADD CONSTRAINT [PK_Versions] PRIMARY KEY CLUSTERED ([Version] ASC);
                END
            END");
		}

		public override void Down()
		{
		}
	}
}
