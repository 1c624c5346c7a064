/*
 * Removes stored Windows agent setting values that only repeat their key's default. Up walks each
 * key in WinAgentSettingsKey.Keys with a non-empty DefaultValue and runs one parameterised DELETE
 * per key on the migration's connection and transaction. A row is removed only when its decrypted
 * Value equals the key's default and AllowUserControl is NULL. The SQL opens the CYNEDEX key
 * before decrypting and closes it afterwards.
 */
using System.Data;
using System.Linq;
using FluentMigrator;
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Base.WindowsAgent;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(19, "WinAgentSettings: fix")]
    public class Migration0019 : Migration
    {
        public override void Up()
        {
            // This script deletes WinAgentSettingsValues entries
            // that have AllowUserControl=NULL and Value equal to the key's DefaultValue.
            foreach (var key in WinAgentSettingsKey.Keys.Where(o=>!string.IsNullOrEmpty(o.DefaultValue)))
            {
                Execute.WithConnection((conn, trans) =>
                {
                    IDbCommand cmd = conn.CreateCommand();
                    // The command must join the migration's transaction, because SqlClient rejects
                    // a command without one on a connection that has a pending local transaction.
                    cmd.Transaction = trans;
                    cmd.CommandText = @"exec dbo.OpenCYNEDEXKey;
DELETE FROM val
FROM WinAgentSettingsValues val
JOIN WinAgentSettingsKeys k ON k.Id=val.KeyId
WHERE 
	k.Name=@name
	AND dbo.CYNEDEXDecryptBigString(val.Value)=@defaultValue
    AND val.AllowUserControl IS NULL
exec dbo.CloseCYNEDEXKey;";
                    cmd.Parameters.Add(new SqlParameter { ParameterName = "@name", Value = key.Name });
                    cmd.Parameters.Add(new SqlParameter { ParameterName = "@defaultValue", Value = key.DefaultValue });
                    cmd.ExecuteNonQuery();
                });

            }
        }

        public override void Down()
        {
        }
    }
}
