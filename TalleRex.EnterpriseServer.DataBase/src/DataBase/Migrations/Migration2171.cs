/*
 * Registers the HyperVSCVMM virtualization provider with ID 353 in group 30, skipping the insert
 * when a provider of that name already exists. It also repoints the HyperV2008 provider's type to
 * a class in the HyperV2012R2 assembly.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2171, "SCVMM Provider")]
    public class Migration2171 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderName] = 'HyperVSCVMM')
    INSERT [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery]) 
    VALUES (353, 30, N'HyperVSCVMM', N'Virtual Machine Manager', N'TalleRex.Providers.Virtualization.HyperVSCVMM, TalleRex.Providers.Virtualization.HyperV2016', N'HyperVSCVMM', 1)
GO
UPDATE Providers SET ProviderType='TalleRex.Providers.Virtualization.HyperV2008, TalleRex.Providers.Virtualization.HyperV2012R2' WHERE ProviderName='HyperV2008'
GO
");
        }

        /// <summary>
        /// Down is empty, so neither row change is reverted.
        /// </summary>
        public override void Down()
        {
        }
    }
}
