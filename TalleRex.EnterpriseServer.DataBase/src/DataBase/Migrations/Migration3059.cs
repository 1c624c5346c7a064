/*
 * Creates the IpGeolocationData table and two stored procedures that write and read it by
 * ExternalIp. UpdateIpGeolocationData inserts a row the first time an IP is seen and overwrites
 * that row on later calls. GetIpGeolocationDataByExternalIp returns the most recent matching row.
 * The table is created only when it is absent, but both procedures are dropped and recreated on
 * every run, so a rerun replaces their bodies.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3059, "#2274. Geolocation - Location Ip Addresses. New Table and Sps")]
	public class Migration3059: Migration
    {
		/// <summary>
		/// WhoisLastRefreshedDate is NOT NULL with no default, so every insert must supply it,
		/// while CreatedDate falls back to GETDATE() through its default constraint. ExternalIp has
		/// no unique constraint, so there is one row per IP only while writes go through the update
		/// procedure's existence check. Domains and FullJson are nvarchar(max), and TEXTIMAGE_ON
		/// names the filegroup that holds such large values.
		/// </summary>
		public override void Up()
		{
			// The existence check in UpdateIpGeolocationData looks at ExternalIp alone. A first
			// call inserts the row with CreatedDate set to the current time and UpdatedDate NULL.
			// Later calls overwrite every column except ItemId, ExternalIp and CreatedDate, and
			// stamp UpdatedDate. Calling it for one IP with ItemId 5 and then 7 leaves a single
			// row whose ItemId is 5, so a lookup with @ItemId 7 returns nothing, while a NULL
			// @ItemId matches any row. The read leaves out FullJson and breaks ties on
			// WhoisLastRefreshedDate by UpdatedDate, where descending order puts NULLs last.
			Execute.Sql(@"--add new table
IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'IpGeolocationData')
BEGIN
	SET ANSI_NULLS ON
	SET QUOTED_IDENTIFIER ON

	CREATE TABLE [dbo].[IpGeolocationData](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[ItemId] [int] NOT NULL,
		[ExternalIp] [varchar](50) NOT NULL,
		[LocationCountry] [varchar](512) NULL,
		[LocationRegion] [varchar](512) NULL,
		[LocationCity] [varchar](512) NULL,
		[LocationLatitude] [float] NULL,
		[LocationLongitude] [float] NULL,
		[LocationPostalCode] [varchar](512) NULL,
		[LocationTimezone] [varchar](512) NULL,
		[LocationGeonameId] [varchar](512) NULL,
		[Domains] [nvarchar](max) NULL,
		[AsAsn] [varchar](512) NULL,
		[AsName] [varchar](512) NULL,
		[AsRoute] [varchar](512) NULL,
		[AsDomain] [varchar](512) NULL,
		[AsType] [varchar](512) NULL,
		[Isp] [varchar](512) NULL,
		[ConnectionType] [varchar](512) NULL,
		[ProxyEnabled] [bit] NULL,
		[VpnEnabled] [bit] NULL,
		[TorEnabled] [bit] NULL,
		[FullJson] [nvarchar](max) NULL,
		[WhoisLastRefreshedDate] [datetime] NOT NULL,
		[CreatedDate] [datetime] NOT NULL,
		[UpdatedDate] [datetime] NULL,
	 CONSTRAINT [PK_IpGeolocationData] PRIMARY KEY CLUSTERED 
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]

	ALTER TABLE [dbo].[IpGeolocationData] ADD  CONSTRAINT [DF_IpGeolocationData_CreatedDate]  DEFAULT (getdate()) FOR [CreatedDate]
END


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateIpGeolocationData')
DROP PROCEDURE [dbo].[UpdateIpGeolocationData]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[UpdateIpGeolocationData]
(
	@ItemId int,
    @ExternalIp varchar(50),
    @LocationCountry varchar(512),
    @LocationRegion varchar(512),
    @LocationCity varchar(512),
    @LocationLatitude float,
    @LocationLongitude float,
    @LocationPostalCode varchar(512),
    @LocationTimezone varchar(512),
    @LocationGeonameId varchar(512),
    @Domains nvarchar(max),
    @AsAsn varchar(512),
    @AsName varchar(512),
    @AsRoute varchar(512),
    @AsDomain varchar(512),
    @AsType varchar(512),
    @Isp varchar(512),
    @ConnectionType varchar(512),
    @ProxyEnabled bit,
    @VpnEnabled bit,
    @TorEnabled bit,
    @FullJson nvarchar(max),
    @WhoisLastRefreshedDate datetime
)
AS
BEGIN
	IF NOT EXISTS (SELECT * FROM [dbo].[IpGeolocationData] WHERE [ExternalIp] = @ExternalIp)
	BEGIN
		INSERT INTO [dbo].[IpGeolocationData]
           ([ItemId]
           ,[ExternalIp]
           ,[LocationCountry]
           ,[LocationRegion]
           ,[LocationCity]
           ,[LocationLatitude]
           ,[LocationLongitude]
           ,[LocationPostalCode]
           ,[LocationTimezone]
           ,[LocationGeonameId]
           ,[Domains]
           ,[AsAsn]
           ,[AsName]
           ,[AsRoute]
           ,[AsDomain]
           ,[AsType]
           ,[Isp]
           ,[ConnectionType]
           ,[ProxyEnabled]
           ,[VpnEnabled]
           ,[TorEnabled]
           ,[FullJson]
           ,[WhoisLastRefreshedDate]
           ,[CreatedDate]
           ,[UpdatedDate])
		VALUES
           (@ItemId,
			@ExternalIp,
			@LocationCountry,
			@LocationRegion,
			@LocationCity,
			@LocationLatitude,
			@LocationLongitude,
			@LocationPostalCode,
			@LocationTimezone,
			@LocationGeonameId,
			@Domains,
			@AsAsn,
			@AsName,
			@AsRoute,
			@AsDomain,
			@AsType,
			@Isp,
			@ConnectionType,
			@ProxyEnabled,
			@VpnEnabled,
			@TorEnabled,
			@FullJson,
			@WhoisLastRefreshedDate,
			GETDATE(),
			NULL)
	END
	ELSE
	BEGIN
		UPDATE [dbo].[IpGeolocationData]
		SET 
            [LocationCountry] = @LocationCountry
           ,[LocationRegion] = @LocationRegion
           ,[LocationCity] = @LocationCity
           ,[LocationLatitude] = @LocationLatitude
           ,[LocationLongitude] = @LocationLongitude
           ,[LocationPostalCode] = @LocationPostalCode
           ,[LocationTimezone] = @LocationTimezone
           ,[LocationGeonameId] = @LocationGeonameId
           ,[Domains] = @Domains
           ,[AsAsn] = @AsAsn
           ,[AsName] = @AsName
           ,[AsRoute] = @AsRoute
           ,[AsDomain] = @AsDomain
           ,[AsType] = @AsType
           ,[Isp] = @Isp
           ,[ConnectionType] = @ConnectionType
           ,[ProxyEnabled] = @ProxyEnabled
           ,[VpnEnabled] = @VpnEnabled
           ,[TorEnabled] = @TorEnabled
           ,[FullJson] = @FullJson
           ,[WhoisLastRefreshedDate] = @WhoisLastRefreshedDate
           ,[UpdatedDate] = GETDATE()
		WHERE [ExternalIp] = @ExternalIp
	END
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetIpGeolocationDataByExternalIp')
DROP PROCEDURE [dbo].[GetIpGeolocationDataByExternalIp]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[GetIpGeolocationDataByExternalIp]
(
	@ExternalIp varchar(50),
	@ItemId int
)
AS
BEGIN
	SELECT TOP (1) 
		[Id]
		,[ItemId]
		,[ExternalIp]
		,[LocationCountry]
		,[LocationRegion]
		,[LocationCity]
		,[LocationLatitude]
		,[LocationLongitude]
		,[LocationPostalCode]
		,[LocationTimezone]
		,[LocationGeonameId]
		,[Domains]
		,[AsAsn]
		,[AsName]
		,[AsRoute]
		,[AsDomain]
		,[AsType]
		,[Isp]
		,[ConnectionType]
		,[ProxyEnabled]
		,[VpnEnabled]
		,[TorEnabled]
		,[WhoisLastRefreshedDate]
		,[CreatedDate]
		,[UpdatedDate]
	FROM [dbo].[IpGeolocationData]
	WHERE 
		[ExternalIP] = @ExternalIP AND
		(@ItemId is null OR ItemId = @ItemId)
	ORDER BY [WhoisLastRefreshedDate] DESC, [UpdatedDate] DESC
END
GO");
		}

		/// <summary>
		/// Down is empty, so migrating below this version leaves the table and both procedures in
		/// place.
		/// </summary>
		public override void Down() { }
	}
}
