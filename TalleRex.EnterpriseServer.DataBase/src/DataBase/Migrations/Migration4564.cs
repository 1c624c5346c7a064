/*
 * Rewrites stored password-policy settings by inserting one empty field into their
 * semicolon-separated value. For each block and property pair in a fixed list, Up reads
 * PropertyValue from UserSettings and splits it on ';'. When the value has more than 16 and fewer
 * than 26 fields, it inserts an empty field at index 16 and writes the joined string back. All
 * reads and writes share the connection and transaction that FluentMigrator passes to the
 * WithConnection callback.
 */
using FluentMigrator;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4564, "#13578 [Password Policy] Rename \"Notification Days\" Field and Add Setting for Post-Expiration Password Notifications")]
    public class Migration4564 : Migration
    {
        public override void Up()
        {
            // Each command is given this transaction, so every update commits or rolls back
            // together with the migration.
            Execute.WithConnection((connection, transaction) =>
            {
                // WebPolicy appears three times, once for each of its password-policy properties.
                var policies = new List<(string blockName, string propertyName)>
                {
                    ("ExchangePolicy", "MailboxPasswordPolicy"),
                    ("FtpPolicy", "UserPasswordPolicy"),
                    ("TalleRexPolicy", "PasswordPolicy"),
                    ("MsSqlPolicy", "UserPasswordPolicy"),
                    ("WebPolicy", "DeployPublishingPasswordPolicy"),
                    ("WebPolicy", "RemoteManagementPasswordPolicy"),
                    ("WebPolicy", "SecuredUserPasswordPolicy")
                };

                foreach (var (blockName, propertyName) in policies)
                {
                    using (IDbCommand selectCmd = connection.CreateCommand())
                    {
                        selectCmd.Transaction = transaction;
                        selectCmd.CommandText = @"
                        SELECT PropertyValue
                        FROM dbo.UserSettings
                        WHERE SettingsName = @SettingsName
                          AND PropertyName = @PropertyName";
                        selectCmd.Parameters.Add(newParameter(selectCmd, "@SettingsName", blockName));
                        selectCmd.Parameters.Add(newParameter(selectCmd, "@PropertyName", propertyName));

                        // ExecuteScalar returns the first column of the first row. When there is
                        // no row, or the value is NULL (DBNull) or not a string, the pattern fails
                        // and that pair is skipped.
                        if (!(selectCmd.ExecuteScalar() is string rawValue)) continue;

                        var parts = rawValue.Split(';').ToList();

                        
                        // Values with 26 or more fields are left unchanged and are never written
                        // back.
                        if (parts.Count < 26)
                        {
                            // With 16 or fewer fields nothing is inserted, but the value is still
                            // joined and written back unchanged. Example: with 17 fields, an empty
                            // field goes in at index 16, the old 17th field moves to index 17, and
                            // the value grows to 18 fields.
                            if (parts.Count > 16)
                            {
                                parts.Insert(16, "");
                            }

                            // Joining with ';' rebuilds the string. The new empty field shows up
                            // as two adjacent separators.
                            string newValue = string.Join(";", parts);

                            using (IDbCommand updateCmd = connection.CreateCommand())
                            {
                                updateCmd.Transaction = transaction;
                                updateCmd.CommandText = @"
                            UPDATE dbo.UserSettings
                            SET PropertyValue = @PropertyValue
                            WHERE SettingsName = @SettingsName
                              AND PropertyName = @PropertyName";
                                updateCmd.Parameters.Add(newParameter(updateCmd, "@PropertyValue", newValue));
                                updateCmd.Parameters.Add(newParameter(updateCmd, "@SettingsName", blockName));
                                updateCmd.Parameters.Add(newParameter(updateCmd, "@PropertyName", propertyName));
                                updateCmd.ExecuteNonQuery();
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Creates a parameter that belongs to the given command. A null value is stored as
        /// DBNull.Value, because ADO.NET parameters do not accept null as a database NULL.
        /// </summary>
        private IDataParameter newParameter(IDbCommand cmd, string name, object value)
        {
            var param = cmd.CreateParameter();
            param.ParameterName = name;
            param.Value = value ?? DBNull.Value;
            return param;
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
