/*
 * Creates the table ManageEngineSdpConnectWiseMapping, whose rows pair a FromValue with a ToValue
 * for an ItemId, MappingType and FieldType, with an identity Id as the clustered primary key.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4219, "#10907: ConnectWise Integration of Service Desk Plus Cloud and ConnectWise Manage. Part 3.")]
	public class Migration4219 : Migration
	{
		public override void Up()
		{
			// The INFORMATION_SCHEMA check turns the script into a no-op when the dbo table
			// already exists, so a rerun neither fails nor changes it; both value columns are
			// required and hold at most 255 characters.
			Execute.Sql("IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'ManageEngineSdpConnectWiseMapping')\r\n" +
				"BEGIN\r\n" +
				"	CREATE TABLE [dbo].[ManageEngineSdpConnectWiseMapping](\r\n" +
				"		[Id] [int] IDENTITY(1,1) NOT NULL,\r\n" +
				"		[ItemId] [int] NOT NULL,\r\n" +
				"		[MappingType] [smallint] NOT NULL,\r\n" +
				"		[FieldType] [smallint] NOT NULL,\r\n" +
				"		[FromValue] [nvarchar](255) NOT NULL,\r\n" +
				"		[ToValue] [nvarchar](255) NOT NULL,\r\n" +
				"	 CONSTRAINT [PK_ManageEngineSdpConnectWiseMapping] PRIMARY KEY CLUSTERED \r\n" +
				"	(\r\n" +
				"		[Id] ASC\r\n" +
				"	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]\r\n" +
				"	) ON [PRIMARY]\r\n" +
				"END\r\n" +
				"GO");
		}

		public override void Down()
		{
		}
	}
}
