/*
 * Replaces a column on ExchangeAccounts: Up drops MigrationDestinationUpn and adds a nullable
 * Int32 MigrationDestinationAccountId. Each step checks the schema first, so running Up on a table
 * already partly or fully changed does not fail.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration( version: 4692,
		 description: "Replace MigrationDestinationUpn with MigrationDestinationAccountId in ExchangeAccounts" )]
	public class Migration4692 : Migration
	{
		public override void Up()
		{
			if ( this.Schema.Table( "ExchangeAccounts" ).Column( "MigrationDestinationUpn" ).Exists() )
			{
				// Dropping the column discards any stored values; they are not carried over to the
				// new column.
				this.Delete.Column( "MigrationDestinationUpn" ).FromTable( "ExchangeAccounts" );
			}	

			if ( !this.Schema.Table( "ExchangeAccounts" ).Column( "MigrationDestinationAccountId" ).Exists() )
			{
				// Nullable lets existing rows take the new column without a default; they hold
				// null.
				this.Alter.Table( "ExchangeAccounts" )
					.AddColumn( "MigrationDestinationAccountId" )
					.AsInt32().Nullable();
			}
		}

		public override void Down()
		{
		}
	}
}
