/*
 * Migration 19 deletes stored Windows agent setting values that only repeat their key's default.
 * It runs one parameterized DELETE for each key that has a default. Each DELETE runs on the
 * migration's own connection and transaction.
 */
using System.Data;
using System.Linq;
using FluentMigrator;
using TalleRex.EnterpriseServer.Base.WindowsAgent;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(19, "WinAgentSettings: fix")]
    public class Migration0019 : Migration
    {
        public override void Up()
        {
            // Keys with a null or empty DefaultValue are skipped, so every value stored for them
            // is kept.
            foreach (var key in WinAgentSettingsKey.Keys.Where(o => !string.IsNullOrEmpty(o.DefaultValue)))
            {
                Execute.WithConnection((conn, trans) =>
                {
                    var cmd = conn.CreateCommand();
                    // SqlClient rejects a command on a connection with a pending transaction
                    // unless the command is enlisted in it.
                    cmd.Transaction = trans;
                    // The key must be opened before CYNEDEXDecryptBigString can compare the decrypted
                    // value, and is closed afterwards.
                    cmd.CommandText =
                        @"exec dbo.OpenCYNEDEXKey;
DELETE FROM val
FROM WinAgentSettingsValues val
JOIN WinAgentSettingsKeys k ON k.Id=val.KeyId
WHERE 
	k.Name=@name
	AND dbo.CYNEDEXDecryptBigString(val.Value)=@defaultValue
    AND val.AllowUserControl IS NULL
exec dbo.CloseCYNEDEXKey;";
                    // Rows are matched on the decrypted value. Rows where AllowUserControl is set
                    // are kept even when they equal the default.
                    cmd.Parameters.Add(
                        new Microsoft.Data.SqlClient.SqlParameter {ParameterName = "@name", Value = key.Name});
                    cmd.Parameters.Add(
                        new Microsoft.Data.SqlClient.SqlParameter
                            {ParameterName = "@defaultValue", Value = key.DefaultValue});
                    cmd.ExecuteNonQuery();
                });
            }
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
