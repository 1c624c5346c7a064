/*
 * Moves a fixed set of permission rows in PeerRoleModules from AccessType 1 to AccessType 50 by
 * running one UPDATE, held in a constant, when the migration goes up. Each row is picked by its
 * Page and Control pair. Rows with any other AccessType, and pairs not named, stay as they are.
 * Updated rows no longer hold 1, so running the statement again changes nothing.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4439, "#13049: [ES Security] Bool permission should assume View+Edit+Add+Delete")]
    public class Migration4439 : Migration
    {
        /// <summary>
        /// The parentheses around the OR chain matter: AND binds tighter than OR, so without them
        /// AccessType = 1 would restrict only the first pair, and every other listed pair would be
        /// set to 50 whatever its value. For example, a Devices/reboot_machines row holding 1
        /// becomes 50, while the same row holding 0 is left alone. AccountSuspension and WebDav are
        /// page-level entries that match a Control of NULL or an empty string, since NULL never
        /// equals N''. Every other entry needs its exact Control text. The -- lines are SQL
        /// comments and go to the server with the statement.
        /// </summary>
        private const string Sql = @"UPDATE [dbo].[PeerRoleModules]
SET [AccessType] = 50
WHERE [AccessType] = 1 AND
(
    -- AccountSuspension
    ([Page] = N'AccountSuspension' AND ([Control] IS NULL OR [Control] = N''))
    OR
    -- EditPeerReinvitePeer
    ([Page] = N'edit_peer' AND [Control] = N'reinvite_peer')
    OR
    -- DocumentationCertificatesAllowShowPassword
    ([Page] = N'DocumentationCertificates' AND [Control] = N'allow_show_password')
    OR
    -- DocumentationPasswordsAllowShowPassword
    ([Page] = N'DocumentationPasswords' AND [Control] = N'allow_show_password')
    OR
    -- DocumentationPasswordsAllowShowTotPassword
    ([Page] = N'DocumentationPasswords' AND [Control] = N'allow_show_tot_password')
    OR
    -- DocumentationPasswordsAllowSendingPasswordInEmail
    ([Page] = N'DocumentationPasswords' AND [Control] = N'allow_sending_password_in_email')
    OR
    -- PrivilegedAccessHistoryShowFullHistory
    ([Page] = N'PrivilegedAccessHistory' AND [Control] = N'show_full_history')
    OR
    -- DevicesRebootMachines
    ([Page] = N'Devices' AND [Control] = N'reboot_machines')
    OR
    -- DevicesFirewallAccess
    ([Page] = N'Devices' AND [Control] = N'firewall_access')
    OR
    -- DevicesRepairSettings
    ([Page] = N'Devices' AND [Control] = N'repair_settings')
    OR
    -- DevicesScreenconnectConnection
    ([Page] = N'Devices' AND [Control] = N'screenconnect_connection')
    OR
    -- DevicesDeleteDevice
    ([Page] = N'Devices' AND [Control] = N'delete_device')
    OR
    -- DevicesUpdateAgent
    ([Page] = N'Devices' AND [Control] = N'update_agent')
    OR
    -- DevicesInstallWinUpdates
    ([Page] = N'Devices' AND [Control] = N'install_win_updates')
    OR
    -- DevicesUnmap
    ([Page] = N'Devices' AND [Control] = N'unmap')
    OR
    -- DevicesResetAipSettings
    ([Page] = N'Devices' AND [Control] = N'reset_aip_settings')
    OR
    -- DevicesRemap
    ([Page] = N'Devices' AND [Control] = N'remap')
    OR
    -- DevicesReinstallScreenconnect
    ([Page] = N'Devices' AND [Control] = N'reinstall_screenconnect')
    OR
    -- DevicesSendLogs
    ([Page] = N'Devices' AND [Control] = N'send_logs')
    OR
    -- DevicesAddRemoteAccessUsers
    ([Page] = N'Devices' AND [Control] = N'AddRemoteAccessUsers')
    OR
    -- DevicesRemoveRemoteAccessUsers
    ([Page] = N'Devices' AND [Control] = N'RemoveRemoteAccessUsers')
    OR
    -- RunWindowsDiskCleanup
    ([Page] = N'Devices' AND [Control] = N'RunWindowsDiskCleanup')
    OR
    -- RunWingetUpdates
    ([Page] = N'Applications' AND [Control] = N'RunWingetUpdates')
    OR
    -- DisableApplicationUpdates
    ([Page] = N'Applications' AND [Control] = N'DisableApplicationUpdates')
    OR
    -- EnableApplicationUpdates
    ([Page] = N'Applications' AND [Control] = N'EnableApplicationUpdates')
    OR
    -- EcommerceCreditLimit
    ([Page] = N'Ecommerce' AND [Control] = N'credit_limit')
    OR
    -- EcommerceImportAuthorizePaymentProfile
    ([Page] = N'Ecommerce' AND [Control] = N'ImportAuthorizePaymentProfile')
    OR
    -- EcommerceSubscriptionsAdjust
    ([Page] = N'Ecommerce' AND [Control] = N'subscriptions_adjust')
    OR
    -- EcommerceSubscriptionsCancel
    ([Page] = N'Ecommerce' AND [Control] = N'subscriptions_cancel')
    OR
    -- EcommerceRowCancelImmediately
    ([Page] = N'Ecommerce' AND [Control] = N'rowCancelImmediately')
    OR
    -- EcommerceDdlInvoiceTerms
    ([Page] = N'Ecommerce' AND [Control] = N'ddlInvoiceTerms')
    OR
    -- EcommerceSubscriptionsChangeTerm
    ([Page] = N'Ecommerce' AND [Control] = N'subscriptions_change_term')
    OR
    -- EcommerceRowCommentPayment
    ([Page] = N'Ecommerce' AND [Control] = N'rowCommentPayment')
    OR
    -- EcommerceSubscriptionsOfflinePayment
    ([Page] = N'Ecommerce' AND [Control] = N'subscriptions_offline_payment')
    OR
    -- EcommerceRowOfflineMode
    ([Page] = N'Ecommerce' AND [Control] = N'rowOfflineMode')
    OR
    -- EcommerceSubscriptionsReactivate
    ([Page] = N'Ecommerce' AND [Control] = N'subscriptions_reactivate')
    OR
    -- EcommerceSubscriptionsRefund
    ([Page] = N'Ecommerce' AND [Control] = N'subscriptions_refund')
    OR
    -- EcommerceTxtStartBillingAt
    ([Page] = N'Ecommerce' AND [Control] = N'txtStartBillingAt')
    OR
    -- EcommercePriceOverrideAllowed
    ([Page] = N'Ecommerce' AND [Control] = N'price_override_allowed')
    OR
    -- BotUsers
    ([Page] = N'Bot' AND [Control] = N'users')
    OR
    -- BotPolicyOptions
    ([Page] = N'Bot' AND [Control] = N'policy_options')
    OR
    -- WebDav
    ([Page] = N'WebDav' AND ([Control] IS NULL OR [Control] = N''))
);
GO";

        /// <summary>
        /// Up makes no checks of its own; the WHERE clause alone decides which rows change, so a
        /// database with no matching rows updates zero rows.
        /// </summary>
        public override void Up()
        {
            // The whole constant goes out as one script, and its trailing GO closes it as a single
            // batch.
            Execute.Sql(Sql);
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
