/*
 * Inserts the HyperV2022 row into Providers with the fixed ProviderID 354 in group 30, skipping
 * the insert if that ProviderName already exists.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(3370, "#10185: Prepare HyperV VM.")]
public class Migration3370 : Migration
{
	public override void Up()
	{
		// The check matches ProviderName, not ProviderID. ProviderType names a type in the
		// HyperV2016 assembly, EditorControl reuses HyperV2019, and DisableAutoDiscovery is set to
		// 1.
		Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderName] = 'HyperV2022')
    INSERT [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery]) 
    VALUES (354, 30, N'HyperV2022', N'Microsoft Hyper-V 2022', N'TalleRex.Providers.Virtualization.HyperV2022, TalleRex.Providers.Virtualization.HyperV2016', N'HyperV2019', 1)
GO
");
	}

	public override void Down()
	{
		throw new NotSupportedException();
	}
}
