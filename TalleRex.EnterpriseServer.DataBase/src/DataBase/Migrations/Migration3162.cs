using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Copies each service's old single PrivilegedAccessManagementShadowGroup property into the new
    /// table as a 'Main Group' that requires authentication, then deletes the property.
    /// </summary>
    [Migration(3162, "#3970. Privileged Access Management - Multiple Shadow Groups support. Shadow Groups Migration")]
    public class Migration3162 : Migration
    {
        /// <summary>
        /// PropertyValue is copied as-is and is not passed through NewFieldEncrypt, so
        /// GetServicePAMShadowGroup decrypts it as it was stored. The NOT EXISTS guard looks for a
        /// 'Main Group' row under the same service, so a service that already has one gets no new copy. The
        /// delete then runs anyway.
        /// </summary>
        public override void Up()
        {
            Execute.Sql(@"IF EXISTS (SELECT TOP 1 * FROM ServiceProperties WHERE PropertyName = 'PrivilegedAccessManagementShadowGroup')
BEGIN
	INSERT INTO [dbo].[ServicePAMShadowGroup]
    (
		[ServiceId]
		,[DisplayName]
		,[ShadowGroup]
		,[RequiredAuthentication]
	)
	SELECT 
		ServiceID,
		'Main Group' as [DisplayName],
		PropertyValue as [ShadowGroup],
		1 AS [RequiredAuthentication]
	FROM [dbo].[ServiceProperties]
	WHERE PropertyName = 'PrivilegedAccessManagementShadowGroup'
	AND NOT EXISTS 
	(
		SELECT * FROM [dbo].[ServicePAMShadowGroup] 
        WHERE [dbo].[ServicePAMShadowGroup].[DisplayName] = 'Main Group'
		AND [dbo].[ServicePAMShadowGroup].[ServiceId] = [dbo].[ServiceProperties].[ServiceID]
	)

	DELETE FROM ServiceProperties
	WHERE PropertyName = 'PrivilegedAccessManagementShadowGroup'
END
GO");
        }

        public override void Down()
        {
            // Rollback is not supported, and the deleted property rows are not restored.
            throw new NotSupportedException();
        }
    }
}
