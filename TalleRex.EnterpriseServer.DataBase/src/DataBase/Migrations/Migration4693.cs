/*
 * Adds a non-nullable boolean IsTicketClosed column to the target table if it is absent.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration( version: 4693, 
		description: "#12507  - [Connect Wise] Add IsTicketClosed to ConnectWiseTickets" )]
	public class Migration4693 : Migration
	{
		public override void Up()
		{	
			if( !this.Schema.Table("ConnectWiseTickets").Column( "IsTicketClosed" ).Exists())
			{
				// The default of false gives existing rows a value, so the NOT NULL column can be
				// added to a populated table.
				this.Alter.Table("ConnectWiseTickets")
					.AddColumn( "IsTicketClosed" )
					.AsBoolean().NotNullable().WithDefaultValue(false);
			}	
		}

		public override void Down()
		{
		}
	}
}
