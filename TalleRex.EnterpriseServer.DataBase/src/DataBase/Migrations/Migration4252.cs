/*
 * Creates GetDateTimeString, which formats a datetime as text with CONVERT style 22; a null input
 * is replaced by a fixed date first, so the result is never null.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4252, "#11501: Filtering by DateTime column in Deleted Users page")]
    public class Migration4252 : FluentMigrator.Migration
    {
		public override void Up()
        {
			Execute.Sql(@"
CREATE FUNCTION [dbo].[GetDateTimeString](@dateTime datetime)
RETURNS NVARCHAR(32)
AS
BEGIN
	IF @dateTime IS NULL 
	BEGIN
		SET @dateTime = cast(-53690 as datetime);
	END
	RETURN CONVERT(NVARCHAR(32), @dateTime, 22)
END
GO
");
		}

        public override void Down()
        {
            throw new NotSupportedException();
        }
	}
}
