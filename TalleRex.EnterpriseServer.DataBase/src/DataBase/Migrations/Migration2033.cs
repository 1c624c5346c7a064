/*
 * Widens Versions.DatabaseVersion to nullable nvarchar(1024) and makes sure a nullable BuildDate
 * datetime column exists. It does nothing when the Versions table is absent.
 */
using System;
using FluentMigrator;
using Migration = FluentMigrator.Migration;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2033, "Versions. Extend DatabaseVersion field")]
    public class Migration2033 : Migration
    {
        public override void Up()
        {
            // COL_LENGTH returns NULL for a missing column, which chooses ADD. Otherwise ALTER
            // COLUMN only relaxes the existing column to allow NULL.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.tables WHERE name = 'Versions')
BEGIN
	-- Ensure DatabaseVersion is NVARCHAR(1024) NULL (legacy was VARCHAR / NOT NULL)
	ALTER TABLE Versions
	ALTER COLUMN [DatabaseVersion] [nvarchar](1024) NULL
	
	-- Ensure BuildDate exists and remains NULLABLE
	IF COL_LENGTH('Versions', 'BuildDate') IS NULL
		ALTER TABLE Versions ADD [BuildDate] [datetime] NULL
	ELSE
		ALTER TABLE Versions ALTER COLUMN [BuildDate] [datetime] NULL

	-- Do not touch the primary key - it should already be on Version column from Migration 0005
END
 ");
        }

        public override void Down()
        {
        }
    }
}
