using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

/// <summary>
/// Redefines OpenCYNEDEXKey so that, when the symmetric key exists, it is opened
/// through EXEC instead of inline.
/// </summary>
[Migration(5014, "#18006 OpenCYNEDEXKey: run OPEN SYMMETRIC KEY through EXEC so the procedure is plan-cached")]
public class Migration5014 : Migration
{
	/// <summary>
	/// CREATE OR ALTER replaces the procedure whether or not it exists. When the key is absent the
	/// procedure does nothing and raises no error.
	/// </summary>
	public override void Up()
	{
		Execute.Sql(
			"SET ANSI_NULLS ON\r\n" +
			"GO\r\n" +
			"SET QUOTED_IDENTIFIER ON\r\n" +
			"GO\r\n" +
			"\r\n" +
			"CREATE OR ALTER PROCEDURE [dbo].[OpenCYNEDEXKey]\r\n" +
			"AS\r\n" +
			"\tIF EXISTS (SELECT * FROM sys.symmetric_keys WHERE name = 'CYNEDEXSymmetricKey')\r\n" +
			"\t\tEXEC ('OPEN SYMMETRIC KEY CYNEDEXSymmetricKey DECRYPTION BY CERTIFICATE CYNEDEXEncryptCert');\r\n" +
			"GO\r\n");
	}

	/// <summary>
	/// Down throws, so this migration cannot be rolled back through the runner.
	/// </summary>
	public override void Down() => throw new System.NotSupportedException();
}
