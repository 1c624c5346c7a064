/*
 * Drops the stored procedure GetPrivilegedAccessManagementRequestByAccessUserId only when it
 * exists, so a rerun or a database without it still succeeds; rolling back is refused.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration( 4381, "[#12240] Reorganize PIM section. Remove procedure" )]
public class Migration4381 : Migration
{
	public override void Up()
	{
		Execute.Sql( @"
IF OBJECT_ID('[dbo].[GetPrivilegedAccessManagementRequestByAccessUserId]', 'P') IS NOT NULL
BEGIN
    DROP PROCEDURE [dbo].[GetPrivilegedAccessManagementRequestByAccessUserId]
END
" );
	}

	public override void Down()
	{
		throw new NotSupportedException();
	}
}
