/*
 * Deletes the WidgetSettings entry from UserSettings for every user at once; the removed rows
 * can't be restored, so Down refuses to run.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration( 4386, "[#12754] [Account Dashboard] Layout by default has mess" )]
public class Migration4386 : Migration
{
	public override void Up()
	{
		Execute.Sql( @"
DELETE FROM [dbo].[UserSettings]
WHERE [SettingsName] = 'WidgetSettings'
" );
	}

	public override void Down()
	{
		throw new NotSupportedException();
	}
}
