using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(5012, "#13794 Re-apply Requires Authorization to tenant admin passwords cleared by password renewal")]
public class Migration5012 : Migration
{
	/// <summary>
	/// The key must be open for CYNEDEXDecryptString; ISNULL falls back to the raw Description when
	/// decryption gives NULL. The key is closed afterwards.
	/// </summary>
	public override void Up()
	{
		Execute.Sql("EXEC OpenCYNEDEXKey;\r\n" +
			"\r\n" +
			"UPDATE [Passwords]\r\n" +
			"SET [IsPrivate] = 1\r\n" +
			"WHERE [DeletedAt] IS NULL\r\n" +
			"    AND ISNULL(dbo.CYNEDEXDecryptString([Description]), [Description]) LIKE 'admin@%.onmicrosoft.com'\r\n" +
			"    AND ([IsPrivate] = 0 OR [IsPrivate] IS NULL);\r\n" +
			"\r\n" +
			"EXEC CloseCYNEDEXKey;");
	}

	/// <summary>
	/// Down throws, so this migration cannot be rolled back through the runner.
	/// </summary>
	public override void Down() => throw new System.NotSupportedException();
}
