/*
 * Marks stored passwords as private when their description, decrypted when possible, has the form
 * admin@<tenant>.onmicrosoft.com. A UserSettings marker row makes this happen only once.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations._2026
{
    /// <summary>
    /// Down throws, so rolling back past this migration fails.
    /// </summary>
    [Migration(4702, "#14153 [Space Add-ons] Consolidate duplicate Peer Role permissions for Space Add-ons")]
    public class Migration4702 : Migration
    {
        public override void Up()
        {
            // The key must be opened before CYNEDEXDecryptString is called. ISNULL falls back to
            // the raw Description when decryption returns NULL, so plain-text descriptions still
            // match the pattern.
            Execute.Sql(@"
                EXEC OpenCYNEDEXKey;

                IF NOT EXISTS (
                    SELECT 1 
                    FROM [dbo].[UserSettings] 
                    WHERE [SettingsName] = 'AzureKeyVaultPolicy' 
                      AND [PropertyName] = 'RequireAuthorizationForNewTenantAdminPasswords'
                )
                BEGIN
                    UPDATE [Passwords]
                    SET [IsPrivate] = 1
                    WHERE 
                        ISNULL(dbo.CYNEDEXDecryptString([Description]), [Description]) LIKE 'admin@%.onmicrosoft.com'
                        AND ([IsPrivate] = 0 OR [IsPrivate] IS NULL);

                    INSERT INTO [dbo].[UserSettings] 
                    (
                        [UserID], 
                        [SettingsName], 
                        [PropertyName], 
                        [PropertyValue]
                    )
                    VALUES 
                    (
                        1, 
                        'AzureKeyVaultPolicy', 
                        'RequireAuthorizationForNewTenantAdminPasswords', 
                        'true'
                    );
                    
                END

                EXEC CloseCYNEDEXKey;
            ");
        }

        /// <summary>
        /// There is no reverse step, because the marker row and the changed IsPrivate values are
        /// not tracked.
        /// </summary>
        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
