using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3000, "Update  system tabels for es core")]
    public class Migration3000 : Migration
    {
        /// <summary>
        /// Rewrites stored type names so saved items, tasks and device commands resolve to types in
        /// the newer assemblies.
        /// </summary>
        public override void Up()
        {
            // Order matters: the assembly suffix is rewritten first, so ',
            // TalleRex.Providers.Base' becomes ', TalleRex.Core.Common' before the broader
            // 'TalleRex.Providers' replacement can touch it. The later Organization updates look
            // for the text the earlier steps leave behind. REPLACE is applied to every row and
            // changes only those containing the text. The ScheduleTasks step replaces a string
            // with itself and so changes nothing.
            Execute.Sql(@"UPDATE [dbo].[ServiceItemTypes]
   SET [TypeName] = REPLACE([TypeName], ', TalleRex.Providers.Base', ', TalleRex.Core.Common');
GO

UPDATE [dbo].[ServiceItemTypes]
   SET [TypeName] = REPLACE([TypeName], 'TalleRex.Providers', 'TalleRex.Core.Common.Providers.Base');
GO

UPDATE [dbo].[ServiceItemTypes]
   SET [TypeName] = REPLACE([TypeName], 'TalleRex.TalleRex.Providers.HostedSolution.Organization, TalleRex.Core.Common', 'TalleRex.Core.Common.HostedSolution.Organization, TalleRex.Core.Common');
GO

UPDATE [dbo].[ServiceItemTypes]
   SET [TypeName] = REPLACE([TypeName], 'TalleRex.TalleRex.Providers.HostedSolution.OrganizationDomain, TalleRex.Core.Common', 'TalleRex.Core.Common.HostedSolution.OrganizationDomain, TalleRex.Core.Common');
GO

UPDATE [dbo].[ServiceItemTypes]
   SET [TypeName] = REPLACE([TypeName], '.FTP.', '.Ftp.');
GO

UPDATE [dbo].[ScheduleTasks]
   SET [TaskType] = REPLACE([TaskType], ', TalleRex.EnterpriseServer.Code', ', TalleRex.EnterpriseServer.Code');
GO

UPDATE [dbo].[DeviceCommands]
   SET [CommandType] = REPLACE([CommandType], 'TalleRex.Providers.WinAgent.Commands', 'TalleRex.TalleRex.Providers.WinAgent.Commands');
GO");
        }

        /// <summary>
        /// Undoes the rename in reverse order, narrow names before broad ones, so the Organization
        /// names are restored before the general namespace swap alters them.
        /// </summary>
        public override void Down()
        {
            Execute.Sql(@"UPDATE [dbo].[ServiceItemTypes]
   SET [TypeName] = REPLACE([TypeName], 'TalleRex.Core.Common.HostedSolution.OrganizationDomain, TalleRex.Core.Common', 'TalleRex.TalleRex.Providers.HostedSolution.OrganizationDomain, TalleRex.Core.Common');
GO

UPDATE [dbo].[ServiceItemTypes]
   SET [TypeName] = REPLACE([TypeName], 'TalleRex.Core.Common.HostedSolution.Organization, TalleRex.Core.Common', 'TalleRex.TalleRex.Providers.HostedSolution.Organization, TalleRex.Core.Common');
GO

UPDATE [dbo].[ServiceItemTypes]
   SET [TypeName] = REPLACE([TypeName], 'TalleRex.Core.Common.Providers.Base', 'TalleRex.Providers');
GO

UPDATE [dbo].[ServiceItemTypes]
   SET [TypeName] = REPLACE([TypeName], ', TalleRex.Core.Common', ', TalleRex.Providers.Base');
GO

UPDATE [dbo].[ServiceItemTypes]
   SET [TypeName] = REPLACE([TypeName], '.Ftp.', '.FTP.');
GO

UPDATE [dbo].[ScheduleTasks]
   SET [TaskType] = REPLACE([TaskType], ', TalleRex.EnterpriseServer.Code', ', TalleRex.EnterpriseServer.Code');
GO

UPDATE [dbo].[DeviceCommands]
   SET [CommandType] = REPLACE([CommandType], 'TalleRex.TalleRex.Providers.WinAgent.Commands', 'TalleRex.Providers.WinAgent.Commands');
GO
");
        }
    }
}
