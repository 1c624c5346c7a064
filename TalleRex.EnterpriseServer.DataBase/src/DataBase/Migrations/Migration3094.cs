/*
 * Replaces the IP geolocation upsert procedure and rewrites the two read procedures so that none
 * of them names ProxyEnabled, VpnEnabled or TorEnabled, then drops those three columns from
 * IpGeolocationData. Up runs everything as one SQL script split into batches by GO, because each
 * CREATE or ALTER PROCEDURE has to start its own batch. The procedures are changed before the
 * columns are dropped, so the final statements only remove columns that the rewritten procedures
 * no longer select or set.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// Version 3094 places this script after every lower-numbered migration and before 3095.
	/// </summary>
	[Migration(3094, "Removed VPN/PROXY/TOR from data tables")]
	public class Migration3094 : Migration
	{
		/// <summary>
		/// The IF EXISTS guard lets the DROP PROCEDURE step pass when the procedure is absent, so
		/// the CREATE that follows always starts from nothing.
		/// </summary>
		public override void Up()
		{
			// UpdateIpGeolocationData upserts on ExternalIp. It picks the row with the newest
			// WhoisLastRefreshedDate, then the newest UpdatedDate. If there is none, it inserts a
			// row with CreatedDate set to now and UpdatedDate NULL, and takes @Id from
			// SCOPE_IDENTITY, which ignores identities made by triggers. Otherwise it overwrites
			// the data columns and stamps UpdatedDate on every row with that ExternalIp. ItemId
			// and CreatedDate keep their stored values, and @Id stays the newest row's Id.
			// GetIpGeolocationDataByIds splices @Ids into dynamic SQL only after a LIKE check
			// rejects any character other than digits, commas and spaces: '4, 17' passes, while
			// '4;x' raises an error.
			Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateIpGeolocationData')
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
    @FullJson nvarchar(max),
    @WhoisLastRefreshedDate datetime,
	@Id INT OUTPUT
)
AS
BEGIN
	SET @Id = (SELECT TOP 1 Id FROM [dbo].[IpGeolocationData] WHERE [ExternalIp] = @ExternalIp ORDER BY [WhoisLastRefreshedDate] DESC, [UpdatedDate] DESC)

	IF (@Id IS NULL)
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
			@FullJson,
			@WhoisLastRefreshedDate,
			GETDATE(),
			NULL)

		SET @ID = SCOPE_IDENTITY()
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
           ,[FullJson] = @FullJson
           ,[WhoisLastRefreshedDate] = @WhoisLastRefreshedDate
           ,[UpdatedDate] = GETDATE()
		WHERE [ExternalIp] = @ExternalIp
	END
END
GO



ALTER PROCEDURE [dbo].[GetIpGeolocationDataByIds]	
(
	@Ids nvarchar(max)
)
AS
BEGIN

DECLARE @sql nvarchar(max)

IF @Ids LIKE '%[^0-9, ]%'
BEGIN
	RAISERROR('Invalid identifier list', 16, 1)
	RETURN
END

set @sql = '
		SELECT DISTINCT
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
		,[WhoisLastRefreshedDate]
		,[CreatedDate]
		,[UpdatedDate]
	FROM [dbo].[IpGeolocationData]
	WHERE [Id] IN ('+ @Ids +')
	ORDER BY [WhoisLastRefreshedDate] DESC, [UpdatedDate] DESC'

exec sp_executesql @sql

END
GO


ALTER PROCEDURE [dbo].[GetIpGeolocationDataByExternalIp]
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
		,[WhoisLastRefreshedDate]
		,[CreatedDate]
		,[UpdatedDate]
	FROM [dbo].[IpGeolocationData]
	WHERE 
		[ExternalIP] = @ExternalIP AND
		(@ItemId is null OR ItemId = @ItemId)
	ORDER BY [WhoisLastRefreshedDate] DESC, [UpdatedDate] DESC
END
GO


ALTER TABLE [IpGeolocationData] DROP COLUMN ProxyEnabled
ALTER TABLE [IpGeolocationData] DROP COLUMN VpnEnabled
ALTER TABLE [IpGeolocationData] DROP COLUMN TorEnabled
GO
");
		}

		public override void Down()
		{
		}
	}
}
