/*
 * Backfills the AD domain controller columns on Servers from properties of services already
 * configured on each server, touching only rows where the column is null or empty.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	[Migration(2234, "#1657")]
	public class Migration2234 : Migration
	{
		public override void Up()
		{
			// Each statement joins a server to its services of one provider ID and copies the
			// matching ServiceProperties value; nullif turns '' into NULL so empty strings count
			// as unset, and existing values are never overwritten. The statements run in order, so
			// for ADPrimaryDomainController the first provider with a non-empty value wins: a
			// server with both 1501 and 103 services takes the 1501 value, and the later 103
			// update finds the column already filled.
			base.Execute.Sql(@"
UPDATE [Servers]
   SET [ADPrimaryDomainController] = ScP.PropertyValue
   From [Servers] S
    Join [Services] Sc ON Sc.ServerID = S.ServerID AND Sc.ProviderID = 1501 -- RemoteDesktopServices2012
	Join [ServiceProperties] ScP on ScP.ServiceID = Sc.ServiceID AND ScP.PropertyName = 'primarydomaincontroller'
 WHERE nullif([ADPrimaryDomainController], '') is NULL
GO

UPDATE [Servers]
   SET [ADPrimaryDomainController] = ScP.PropertyValue
   From [Servers] S
    Join [Services] Sc ON Sc.ServerID = S.ServerID AND Sc.ProviderID = 1502 -- RemoteDesktopServices2016
	Join [ServiceProperties] ScP on ScP.ServiceID = Sc.ServiceID AND ScP.PropertyName = 'primarydomaincontroller'
 WHERE nullif([ADPrimaryDomainController], '') is NULL
GO

UPDATE [Servers]
   SET [ADPrimaryDomainController] = ScP.PropertyValue
   From [Servers] S
    Join [Services] Sc ON Sc.ServerID = S.ServerID AND Sc.ProviderID = 1512 -- RemoteDesktopServices2019
	Join [ServiceProperties] ScP on ScP.ServiceID = Sc.ServiceID AND ScP.PropertyName = 'primarydomaincontroller'
 WHERE nullif([ADPrimaryDomainController], '') is NULL
GO

UPDATE [Servers]
   SET [ADDomainControllers] = ScP.PropertyValue
   From [Servers] S
    Join [Services] Sc ON Sc.ServerID = S.ServerID AND Sc.ProviderID = 103 -- Hosted Organizations
	Join [ServiceProperties] ScP on ScP.ServiceID = Sc.ServiceID AND ScP.PropertyName = 'domaincontrollers'
 WHERE nullif([ADDomainControllers], '') is NULL
 GO
 
 UPDATE [Servers]
   SET [ADPrimaryDomainController] = ScP.PropertyValue
   From [Servers] S
    Join [Services] Sc ON Sc.ServerID = S.ServerID AND Sc.ProviderID = 103 -- Hosted Organizations
	Join [ServiceProperties] ScP on ScP.ServiceID = Sc.ServiceID AND ScP.PropertyName = 'primarydomaincontroller'
 WHERE nullif([ADPrimaryDomainController], '') is NULL
GO
            ");
		}

		public override void Down()
		{
			throw new System.NotImplementedException();
		}
	}
}
