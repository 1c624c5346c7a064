/*
 * Widens DeviceDiagnosticBundles.DownloadPincode to nvarchar(512), still nullable, when the column
 * is shorter, so an encrypted pincode fits.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(5019, "#18056: DeviceDiagnosticBundles.DownloadPincode holds the encrypted pincode (nvarchar(512))")]
    public class Migration5019 : Migration
    {
        public override void Up()
        {
            // Columns of 512 or more, and nvarchar(max), whose length reads as -1, fail the
            // BETWEEN test and stay unchanged, so a rerun does nothing.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM information_schema.columns
           WHERE TABLE_NAME = 'DeviceDiagnosticBundles' AND COLUMN_NAME = 'DownloadPincode'
             AND CHARACTER_MAXIMUM_LENGTH BETWEEN 0 AND 511)
BEGIN
    ALTER TABLE [dbo].[DeviceDiagnosticBundles] ALTER COLUMN [DownloadPincode] [nvarchar](512) NULL
END
");
        }
        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
