/*
 * Creates the PasswordsShareHistory table through FluentMigrator's builder. Each row links a
 * Passwords ID and a Users UserID with two required dates and a required email address.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4518, "#11759: [Documentation > Passwords] Create a 'Share History' tab")]
	public class Migration4518 : Migration
	{
		public override void Up()
		{
			// The Exists check lets the migration pass over a database that already has this
			// table, whatever its columns are.
			if (!Schema.Table("PasswordsShareHistory").Exists())
			{
				Create.Table("PasswordsShareHistory")
					.WithColumn("Id").AsInt32().PrimaryKey().Identity()
					.WithColumn("PasswordId").AsInt32().NotNullable().ForeignKey("Passwords", "ID")
					.WithColumn("UserId").AsInt32().NotNullable().ForeignKey("Users", "UserID")
					.WithColumn("Date").AsDateTime().NotNullable()
					.WithColumn("ExpirationDate").AsDateTime().NotNullable()
					.WithColumn("SentToEmail").AsString().NotNullable();
			}
		}

		public override void Down()
		{
		}
	}
}
