/*
 * Up folds the IIS60, IIS70 and IIS80 provider rows into IIS100. It points the type and editor of
 * all four at one IIs10 implementation, moves services onto IdIIS100, and deletes the retired rows
 * together with their default properties. It also drops three CF properties from IIS100 and
 * removes the QuotaIdColdFusion and QuotaIdCFVirtualDir quotas, deleting dependent rows before the
 * rows they refer to. Down reinserts the three provider rows and two quotas, restores the IIS100
 * type and reseeds its CF properties; services stay on IIS100 and other deleted properties are not
 * recreated.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4744, "IIS provider consolidation: retire IIS60/70/80 rows, migrate services to IIS100, redirect ProviderType/EditorControl to IIs10, add HSTS defaults, remove ColdFusion quotas")]
public class Migration4744 : Migration
{
    /// <summary>
    /// Assembly-qualified name in the usual .NET "type, assembly" form. Up concatenates it into an
    /// N'...' literal, so it must contain no single quote.
    /// </summary>
    private const string NewProviderType = "TalleRex.Core.Providers.Web.IIs.IIs10, TalleRex.Core.Providers.Web.IIs";
    /// <summary>
    /// These IDs must belong to the rows named IIS60, IIS70, IIS80 and IIS100, because the type,
    /// editor and HSTS steps select by ProviderName while the moves and deletes use these IDs.
    /// </summary>
    private const int IdIIS60 = 2;
    private const int IdIIS70 = 101;
    private const int IdIIS80 = 105;
    private const int IdIIS100 = 108;
    private const int QuotaIdColdFusion = 94;
    private const int QuotaIdCFVirtualDir = 96;

    public override void Up()
    {
        this.Execute.Sql(@"UPDATE [dbo].[Providers]
SET [ProviderType] = N'" + NewProviderType + @"'
WHERE [ProviderName] IN (N'IIS60', N'IIS70', N'IIS80', N'IIS100');");

        this.Execute.Sql(@"UPDATE [dbo].[Providers]
SET [EditorControl] = N'IIS10'
WHERE [ProviderName] IN (N'IIS60', N'IIS70', N'IIS80', N'IIS100');");

        // Builds the set of retired providers by name. For HSTSMaxAge, and then for HSTSPreload
        // and HSTSRedirectHttpToHttps, it first overwrites blank or off values and then inserts
        // the property wherever none exists, so each provider ends with a set value. For example,
        // a stored ' 0 ' trims to '0' and becomes 31536000, and 'false' uppercases to FALSE and
        // becomes True, while 'True' is left as is.
        this.Execute.Sql(@"
DECLARE @IisProviders TABLE (ProviderID INT NOT NULL PRIMARY KEY);

INSERT @IisProviders (ProviderID)
SELECT p.ProviderID FROM [dbo].[Providers] p
WHERE p.ProviderName IN (N'IIS60', N'IIS70', N'IIS80');

UPDATE sdp SET sdp.PropertyValue = N'31536000'
FROM [dbo].[ServiceDefaultProperties] sdp
INNER JOIN @IisProviders ip ON ip.ProviderID = sdp.ProviderID
WHERE sdp.PropertyName = N'HSTSMaxAge'
  AND (sdp.PropertyValue IS NULL OR LTRIM(RTRIM(sdp.PropertyValue)) IN (N'', N'0'));

INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue])
SELECT ip.ProviderID, N'HSTSMaxAge', N'31536000'
FROM @IisProviders ip
WHERE NOT EXISTS (
    SELECT NULL FROM [dbo].[ServiceDefaultProperties] sdp
    WHERE sdp.ProviderID = ip.ProviderID AND sdp.PropertyName = N'HSTSMaxAge');

UPDATE sdp SET sdp.PropertyValue = N'True'
FROM [dbo].[ServiceDefaultProperties] sdp
INNER JOIN @IisProviders ip ON ip.ProviderID = sdp.ProviderID
WHERE sdp.PropertyName IN (N'HSTSPreload', N'HSTSRedirectHttpToHttps')
  AND (sdp.PropertyValue IS NULL
       OR LTRIM(RTRIM(sdp.PropertyValue)) = N''
       OR UPPER(LTRIM(RTRIM(sdp.PropertyValue))) IN (N'FALSE', N'0'));

INSERT [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue])
SELECT ip.ProviderID, x.PropertyName, N'True'
FROM @IisProviders ip
CROSS JOIN (VALUES (N'HSTSPreload'), (N'HSTSRedirectHttpToHttps')) x(PropertyName)
WHERE NOT EXISTS (
    SELECT NULL FROM [dbo].[ServiceDefaultProperties] sdp
    WHERE sdp.ProviderID = ip.ProviderID AND sdp.PropertyName = x.PropertyName);
");

        // Moves services before the provider rows are deleted below, so no service still points at
        // a removed ProviderID.
        this.Execute.Sql(
            $@"UPDATE [dbo].[Services]
SET [ProviderID] = {IdIIS100}
WHERE [ProviderID] IN ({IdIIS60}, {IdIIS70}, {IdIIS80});");

        this.Execute.Sql(
            $@"DELETE FROM [dbo].[ServiceDefaultProperties]
WHERE [ProviderID] IN ({IdIIS60}, {IdIIS70}, {IdIIS80});");

        this.Execute.Sql(
            $@"DELETE FROM [dbo].[ServiceDefaultProperties]
WHERE [ProviderID] = {IdIIS100}
  AND [PropertyName] IN (N'ColdFusionPath', N'CFScriptsDirectory', N'CFFlashRemotingDirectory');");

        this.Execute.Sql(
            $@"DELETE FROM [dbo].[Providers]
WHERE [ProviderID] IN ({IdIIS60}, {IdIIS70}, {IdIIS80});");

        // References in PackageQuotas and HostingPlanQuotas are removed before the Quotas rows
        // themselves.
        this.Execute.Sql(
            $@"DELETE FROM [dbo].[PackageQuotas]
WHERE [QuotaID] IN ({QuotaIdColdFusion}, {QuotaIdCFVirtualDir});");

        this.Execute.Sql(
            $@"DELETE FROM [dbo].[HostingPlanQuotas]
WHERE [QuotaID] IN ({QuotaIdColdFusion}, {QuotaIdCFVirtualDir});");

        this.Execute.Sql(
            $@"DELETE FROM [dbo].[Quotas]
WHERE [QuotaID] IN ({QuotaIdColdFusion}, {QuotaIdCFVirtualDir});");
    }

    public override void Down()
    {
        // Inserts the provider rows with explicit IDs and no existence check, unlike the quota and
        // property steps below, so it runs cleanly only when those IDs are absent.
        this.Execute.Sql(
            $@"
INSERT INTO [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery])
VALUES
({IdIIS60},  2, N'IIS60', N'Internet Information Services 6.0',  N'TalleRex.Providers.Web.IIs60, TalleRex.Providers.Web.IIs',  N'IIS60', NULL),
({IdIIS70},  2, N'IIS70', N'Internet Information Services 7.0',  N'TalleRex.Providers.Web.IIs70, TalleRex.Providers.Web.IIs',  N'IIS70', NULL),
({IdIIS80},  2, N'IIS80', N'Internet Information Services 8.0',  N'TalleRex.Providers.Web.IIs80, TalleRex.Providers.Web.IIs',  N'IIS10', NULL);");

        this.Execute.Sql(
            $@"UPDATE [dbo].[Providers]
SET [ProviderType] = N'TalleRex.Providers.Web.IIs100, TalleRex.Providers.Web.IIs',
    [EditorControl] = N'IIS10'
WHERE [ProviderID] = {IdIIS100};");

        // The IF NOT EXISTS guards let Down run even when the quota rows are still present.
        this.Execute.Sql(
            $@"
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaID] = {QuotaIdColdFusion})
    INSERT [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES ({QuotaIdColdFusion}, 2, 17, N'Web.ColdFusion', N'ColdFusion', 1, 0, NULL, NULL);

IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaID] = {QuotaIdCFVirtualDir})
    INSERT [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES ({QuotaIdCFVirtualDir}, 2, 18, N'Web.CFVirtualDirectories', N'ColdFusion Virtual Directories', 1, 0, NULL, NULL);");

        // Re-adds the three CF defaults for IdIIS100 only where that provider lacks them; the
        // retired providers get no default properties back.
        this.Execute.Sql(
            $@"
INSERT [dbo].[ServiceDefaultProperties] ([ProviderID],[PropertyName],[PropertyValue])
SELECT {IdIIS100}, x.PropertyName, x.PropertyValue
FROM (VALUES
    (N'ColdFusionPath',            N'C:\ColdFusion9\runtime\lib\wsconfig\jrun_iis6.dll'),
    (N'CFScriptsDirectory',        N'C:\Inetpub\wwwroot\CFIDE'),
    (N'CFFlashRemotingDirectory',  N'C:\ColdFusion9\runtime\lib\wsconfig\1')
) x(PropertyName, PropertyValue)
WHERE NOT EXISTS (
    SELECT NULL FROM [dbo].[ServiceDefaultProperties] sdp
    WHERE sdp.ProviderID = {IdIIS100} AND sdp.PropertyName = x.PropertyName);");
    }
}
