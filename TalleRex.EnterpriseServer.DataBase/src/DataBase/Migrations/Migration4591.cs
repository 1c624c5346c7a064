/*
 * Rewrites stored password-policy strings in UserSettings for seven settings/property pairs by
 * removing one ';'-separated field. All reads and updates share one connection and transaction.
 * For each pair, the distinct values are read first. Only a value that splits into 26 parts, with
 * a true/false part at index 17, is converted; that new string is then written back to the rows
 * still holding the old one. Values of any other shape stay unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4591, "#13578 [Password Policy] Replace \"Notification Days\" Field ")]
    public class Migration4591 : Migration
    {
        public override void Up()
        {
            Execute.WithConnection(
                (connection, transaction) =>
                {
                    // WebPolicy appears three times because rows are selected by settings name and
                    // property name together.
                    foreach (var item in new[]
                    {
                        new { Settings = "ExchangePolicy", Prop = "MailboxPasswordPolicy" },
                        new { Settings = "FtpPolicy", Prop = "UserPasswordPolicy" },
                        new { Settings = "TalleRexPolicy", Prop = "PasswordPolicy" },
                        new { Settings = "MsSqlPolicy", Prop = "UserPasswordPolicy" },
                        new { Settings = "WebPolicy", Prop = "DeployPublishingPasswordPolicy" },
                        new { Settings = "WebPolicy", Prop = "RemoteManagementPasswordPolicy" },
                        new { Settings = "WebPolicy", Prop = "SecuredUserPasswordPolicy" },
                    })
                    {
                        using (var cmd = connection.CreateCommand())
                        {
                            // Attaching the migration's transaction makes this read run inside the
                            // same transaction as the updates that follow.
                            cmd.Transaction = transaction;
                            cmd.CommandText = @"
                    SELECT PropertyValue
                    FROM dbo.UserSettings
                    WHERE SettingsName = @SettingsName
                      AND PropertyName = @PropertyName";

                            cmd.Parameters.Add(newParameter(cmd, "@SettingsName", item.Settings));
                            cmd.Parameters.Add(newParameter(cmd, "@PropertyName", item.Prop));

                            // The values are buffered so that the reader is closed before any
                            // UPDATE runs on the same connection.
                            var values = new List<string>();
                            using (var reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // A NULL PropertyValue comes back as DBNull, which the as-cast
                                    // turns into null, so such rows are skipped.
                                    var read = reader.GetValue(0) as string;
                                    if (read != null)
                                        values.Add(read);
                                }
                            }

                            // Distinct collapses identical strings stored for many users, so each
                            // string is converted once and its single UPDATE covers every row
                            // holding it.
                            foreach (var value in values.Distinct())
                            {

                            var list = value.Split(';').ToList();
                            // Exactly 26 parts are required, which means 25 separators. For
                            // example, 25 fields plus a trailing ';' split into 26 parts, the last
                            // one empty.
                            if (list.Count != 26)
                                continue;

                            // The field at index 17 must read true or false in any letter case. It
                            // acts as a shape check, and any other text leaves the value
                            // untouched.
                            if (!list[17].Equals("true", StringComparison.OrdinalIgnoreCase) && !list[17].Equals("false", StringComparison.OrdinalIgnoreCase))
                                continue;

                            // Index 16 is the field being dropped, and its text is kept before
                            // removal.
                            string zeroValue = list[16];

                            // Only for the mailbox pair, the dropped field's text overwrites the
                            // last part (index 25). After removal it becomes the final part (index
                            // 24) of the 25-part result.
                            if (item.Settings == "ExchangePolicy" && item.Prop == "MailboxPasswordPolicy")
                            {
                                list[list.Count - 1] = zeroValue;
                            }

                            // Removing index 16 shifts every later field down one place. For
                            // example, the true/false field moves from 17 to 16.
                            list.RemoveAt(16);

                            // The remaining 25 parts are joined with ';' and one more ';' is
                            // appended. For example, parts a..y become 'a;…;y;'.
                            var newValue = string.Join(";", list) + ";";

                            using (var cmd2 = connection.CreateCommand())
                            {
                                cmd2.Transaction = transaction;
                                // Updates only the rows with this settings/property pair whose
                                // stored value equals the one converted here.
                                cmd2.CommandText = @"
                            UPDATE dbo.UserSettings
                            SET PropertyValue = @PropertyValue
                            WHERE SettingsName = @SettingsName
                              AND PropertyName = @PropertyName
                              AND CAST(PropertyValue AS nvarchar(max)) = @OldValue";

                                cmd2.Parameters.Add(newParameter(cmd2, "@PropertyValue", newValue));
                                cmd2.Parameters.Add(newParameter(cmd2, "@SettingsName", item.Settings));
                                cmd2.Parameters.Add(newParameter(cmd2, "@PropertyName", item.Prop));
                                // OldValue is the exact string read above, and it is the one the
                                // WHERE clause compares against.
                                cmd2.Parameters.Add(newParameter(cmd2, "@OldValue", value));

                                cmd2.ExecuteNonQuery();
                            }
                            }
                        }
                    }
                });
        }

        /// <summary>
        /// Creates a parameter through the command itself, so it works with any ADO.NET provider. A
        /// null value becomes DBNull.Value because a parameter whose Value is null counts as not
        /// supplied.
        /// </summary>
        private IDataParameter newParameter(IDbCommand cmd, string name, object value)
        {
            var p = cmd.CreateParameter();
            p.ParameterName = name;
            p.Value = value ?? DBNull.Value;
            return p;
        }

        public override void Down()
        {
        }
    }
}
