/*
 * Gives one Hosted Organizations service a DomainControllers property seeded from its
 * PrimaryDomainController value, unless that service already has a DomainControllers property.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2126, "#912 Multiple Domain Controllers Support")]
    public class Migration2126 : Migration
    {
        public override void Down() => throw new NotImplementedException();

        public override void Up()
        {
            // Both subqueries pick a service with SELECT TOP 1 and no ORDER BY, so only one
            // service is touched, even when several belong to the group. If that service has no
            // PrimaryDomainController row, the INSERT adds nothing.
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM ServiceProperties WHERE PropertyName='DomainControllers' AND ServiceID IN (SELECT TOP 1 ServiceId FROM Services WHERE ProviderId IN (SELECT ProviderID FROM Providers WHERE GroupID IN (SELECT GroupId FROM ResourceGroups WHERE GroupName='Hosted Organizations'))))
BEGIN
    INSERT INTO ServiceProperties (ServiceID, PropertyName, PropertyValue)
    SELECT ServiceID, 'DomainControllers', PropertyValue 
    FROM  ServiceProperties where PropertyName='PrimaryDomainController'
	    AND ServiceID IN (SELECT TOP 1 ServiceId FROM Services WHERE ProviderId IN (SELECT ProviderID FROM Providers WHERE GroupID IN (SELECT GroupId FROM ResourceGroups WHERE GroupName='Hosted Organizations')))
END

");

            
        }
    }
}
