/*
 * Drops the ConrolInheritance and ConrolBoolValue columns from dbo.WinAgentSettingsKeys, each only
 * while it still exists; the migration cannot be reversed.
 */
using System;
using FluentMigrator;
using TalleRex.EnterpriseServer.Database.Extensions;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	[Migration(11, "WinAgentSettingsKeys: fields deleted")]
	public class Migration0011 : Migration
	{
		public override void Up()
		{
			// Each column is checked on its own, so if one is already gone the other is still
			// dropped.
			if (this.ColumnExists("WinAgentSettingsKeys", "ConrolInheritance", "dbo"))
				this.Delete.Column("ConrolInheritance").FromTable("WinAgentSettingsKeys").InSchema("dbo");
			if (this.ColumnExists("WinAgentSettingsKeys", "ConrolBoolValue", "dbo"))
				this.Delete.Column("ConrolBoolValue").FromTable("WinAgentSettingsKeys").InSchema("dbo");
		}

		public override void Down()
		{
			throw new NotSupportedException();
		}
	}
}
