/*
 * Adds a nullable CheckInDate datetime column to CheckInHistory through the fluent API, skipping
 * the change when the column already exists so reruns don't fail; rolling back is refused.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration( 4388, "[#12577] Tracking History of CheckIn changes Add CheckInDate column" )]
public class Migration4388 : Migration
{
	public override void Up()
	{
		if ( !Schema.Table( "CheckInHistory" ).Column( "CheckInDate" ).Exists() )
		{
			Alter.Table( "CheckInHistory" )
				.AddColumn( "CheckInDate" )
				.AsDateTime()
				.Nullable();
		}
	}

	public override void Down()
	{
		throw new NotSupportedException();
	}
}
