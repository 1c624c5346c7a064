/*
 * Up trims dbo.AuditLog to the task names it knows how to remap, renames those rows to new
 * SourceName and TaskName pairs, and renames the WebDavAuth source to WebDavServerAuth. The delete
 * batch runs first and removes rows from the FRONT, FrontClient and WebDavAuth sources whose
 * TaskName is null or outside a keep list. The FRONT keep list names exactly the fifteen tasks
 * that the second batch remaps, so no FRONT rows remain after Up. Down maps the new pairs back to
 * the old ones, and deleted rows are not restored.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4743, "#14296. Audit log source/task name cleanup and remap to PascalCase enum values")]
public class Migration4743 : Migration
{
    public override void Up()
    {
        // TaskName IS NULL is tested separately because NOT IN yields unknown for a null TaskName,
        // which would leave those rows in place. The FrontClient cleanup must run before the remap
        // below, which moves FRONT rows such as ErrorIconMessage into FrontClient under names
        // missing from its keep list; run afterwards, it would delete them.
        Execute.Sql(@"
DELETE FROM dbo.AuditLog
WHERE SourceName = 'FRONT'
  AND (TaskName IS NULL
       OR TaskName NOT IN (
            'WebDavPortal',
            'FrontApiUnhandledError',
            'FrontUnhandledError',
            'PeerRoleService',
            'GlobalSpinnerNotDisposedError',
            'RedirectToReturnUrl',
            'ErrorIconMessage',
            'ErrorIconMessageModel',
            'OrganizationMenuBuilder_GetAdSyncEnabledDevices',
            'ActiveUserDeleteService_GetOptions',
            'HtmlMailTemplateChanged',
            'HtmlMailTemplateSanitized',
            'AccountsService_GetAccounts',
            'MenuController GetPackageIdByUserId',
            'GET_USER_DELETING_SUMMARY'
       ));
GO

DELETE FROM dbo.AuditLog
WHERE SourceName = 'FrontClient'
  AND (TaskName IS NULL
       OR TaskName NOT IN ('Login', 'UnhandledError', 'SpinnerError'));
GO

DELETE FROM dbo.AuditLog
WHERE SourceName = 'WebDavAuth'
  AND (TaskName IS NULL
       OR TaskName NOT IN (
            'Login',
            'RestorePassword',
            'ReissuePasswordRestoreCode',
            'GetPasswordPolicy',
            'GetPasswordRestoreTypes',
            'SendPasswordRestoreCode',
            'ExternalLogin',
            'ExternalLoginAssociation'
       ));
GO
");
        // Each UPDATE matches one old FRONT task name; for example, FRONT with
        // GET_USER_DELETING_SUMMARY becomes FrontServerUsers with GetUserDeletingSummary. Several
        // old names land on the same new TaskName under different sources, such as UnhandledError
        // under WebDavLegacy, FrontServerApi and FrontClient, so only the source tells them apart.
        Execute.Sql(@"
UPDATE dbo.AuditLog SET SourceName = 'WebDavLegacy', TaskName = 'UnhandledError'
WHERE SourceName = 'FRONT' AND TaskName = 'WebDavPortal';
GO

UPDATE dbo.AuditLog SET SourceName = 'FrontServerApi', TaskName = 'UnhandledError'
WHERE SourceName = 'FRONT' AND TaskName = 'FrontApiUnhandledError';
GO

UPDATE dbo.AuditLog SET SourceName = 'FrontClient', TaskName = 'UnhandledError'
WHERE SourceName = 'FRONT' AND TaskName = 'FrontUnhandledError';
GO

UPDATE dbo.AuditLog SET SourceName = 'FrontServerPeerRoles', TaskName = 'HasPerm'
WHERE SourceName = 'FRONT' AND TaskName = 'PeerRoleService';
GO

UPDATE dbo.AuditLog SET SourceName = 'FrontClient', TaskName = 'SpinnerError'
WHERE SourceName = 'FRONT' AND TaskName = 'GlobalSpinnerNotDisposedError';
GO

UPDATE dbo.AuditLog SET SourceName = 'FrontClient', TaskName = 'Login'
WHERE SourceName = 'FRONT' AND TaskName = 'RedirectToReturnUrl';
GO

UPDATE dbo.AuditLog SET SourceName = 'FrontServerMenu', TaskName = 'GetAdSyncEnabledDevices'
WHERE SourceName = 'FRONT' AND TaskName = 'OrganizationMenuBuilder_GetAdSyncEnabledDevices';
GO

UPDATE dbo.AuditLog SET SourceName = 'FrontServerUsers', TaskName = 'GetOptions'
WHERE SourceName = 'FRONT' AND TaskName = 'ActiveUserDeleteService_GetOptions';
GO

UPDATE dbo.AuditLog SET SourceName = 'FrontServerUsers', TaskName = 'GetAccounts'
WHERE SourceName = 'FRONT' AND TaskName = 'AccountsService_GetAccounts';
GO

UPDATE dbo.AuditLog SET SourceName = 'FrontServerMenu', TaskName = 'GetPackageIdByUserId'
WHERE SourceName = 'FRONT' AND TaskName = 'MenuController GetPackageIdByUserId';
GO

UPDATE dbo.AuditLog SET SourceName = 'FrontServerUsers', TaskName = 'GetUserDeletingSummary'
WHERE SourceName = 'FRONT' AND TaskName = 'GET_USER_DELETING_SUMMARY';
GO

-- TaskName has no exact analog in the new code -- best-guess SourceName, TaskName as-is.
UPDATE dbo.AuditLog SET SourceName = 'FrontClient'
WHERE SourceName = 'FRONT' AND TaskName IN ('ErrorIconMessage', 'ErrorIconMessageModel');
GO

UPDATE dbo.AuditLog SET SourceName = 'FrontServerApi'
WHERE SourceName = 'FRONT' AND TaskName IN ('HtmlMailTemplateChanged', 'HtmlMailTemplateSanitized');
GO
");
        // Runs after the WebDavAuth cleanup above, so only rows with a kept task name remain to be
        // renamed, and each of them moves whatever its TaskName.
        Execute.Sql(@"
UPDATE dbo.AuditLog SET SourceName = 'WebDavServerAuth'
WHERE SourceName = 'WebDavAuth';
GO
");
    }

    public override void Down()
    {
        // Undoes the renames in reverse order, matching each new SourceName and TaskName pair.
        // WebDavServerAuth is renamed back first, and since the rows Up deleted are gone, Down
        // returns only the remapped rows to their old names.
        Execute.Sql(@"
UPDATE dbo.AuditLog SET SourceName = 'WebDavAuth'
WHERE SourceName = 'WebDavServerAuth';
GO

UPDATE dbo.AuditLog SET SourceName = 'FRONT'
WHERE SourceName = 'FrontServerApi' AND TaskName IN ('HtmlMailTemplateChanged', 'HtmlMailTemplateSanitized');
GO

UPDATE dbo.AuditLog SET SourceName = 'FRONT'
WHERE SourceName = 'FrontClient' AND TaskName IN ('ErrorIconMessage', 'ErrorIconMessageModel');
GO

UPDATE dbo.AuditLog SET SourceName = 'FRONT', TaskName = 'GET_USER_DELETING_SUMMARY'
WHERE SourceName = 'FrontServerUsers' AND TaskName = 'GetUserDeletingSummary';
GO

UPDATE dbo.AuditLog SET SourceName = 'FRONT', TaskName = 'MenuController GetPackageIdByUserId'
WHERE SourceName = 'FrontServerMenu' AND TaskName = 'GetPackageIdByUserId';
GO

UPDATE dbo.AuditLog SET SourceName = 'FRONT', TaskName = 'AccountsService_GetAccounts'
WHERE SourceName = 'FrontServerUsers' AND TaskName = 'GetAccounts';
GO

UPDATE dbo.AuditLog SET SourceName = 'FRONT', TaskName = 'ActiveUserDeleteService_GetOptions'
WHERE SourceName = 'FrontServerUsers' AND TaskName = 'GetOptions';
GO

UPDATE dbo.AuditLog SET SourceName = 'FRONT', TaskName = 'OrganizationMenuBuilder_GetAdSyncEnabledDevices'
WHERE SourceName = 'FrontServerMenu' AND TaskName = 'GetAdSyncEnabledDevices';
GO

UPDATE dbo.AuditLog SET SourceName = 'FRONT', TaskName = 'RedirectToReturnUrl'
WHERE SourceName = 'FrontClient' AND TaskName = 'Login';
GO

UPDATE dbo.AuditLog SET SourceName = 'FRONT', TaskName = 'GlobalSpinnerNotDisposedError'
WHERE SourceName = 'FrontClient' AND TaskName = 'SpinnerError';
GO

UPDATE dbo.AuditLog SET SourceName = 'FRONT', TaskName = 'PeerRoleService'
WHERE SourceName = 'FrontServerPeerRoles' AND TaskName = 'HasPerm';
GO

UPDATE dbo.AuditLog SET SourceName = 'FRONT', TaskName = 'FrontUnhandledError'
WHERE SourceName = 'FrontClient' AND TaskName = 'UnhandledError';
GO

UPDATE dbo.AuditLog SET SourceName = 'FRONT', TaskName = 'FrontApiUnhandledError'
WHERE SourceName = 'FrontServerApi' AND TaskName = 'UnhandledError';
GO

UPDATE dbo.AuditLog SET SourceName = 'FRONT', TaskName = 'WebDavPortal'
WHERE SourceName = 'WebDavLegacy' AND TaskName = 'UnhandledError';
GO
");
    }
}
