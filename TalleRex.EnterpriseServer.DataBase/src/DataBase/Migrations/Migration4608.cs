/*
 * Adds DMARC compliance tracking to the schema. It creates a table linking a package and a domain
 * to an optional ticket, with a closed flag and a UTC creation time, adds two Boolean columns on
 * Domains and adds two schedule task parameters. The AddDomain, UpdateDomain, GetDomain and
 * GetDomains procedures are then redefined so the new Domains columns are written on insert and
 * update and returned on reads, alongside four other CwDisableTicketCreation flags that this
 * migration expects to exist already. Table, key and column steps each check for their object
 * first, so a rerun skips them, while the procedure redefinitions run every time and replace the
 * current bodies. The column additions come before the procedure statements because SQL Server
 * rejects a procedure body that names a missing column of an existing table.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// The runner orders migrations by this version number and records it once Up succeeds, so a
	/// database that already lists 4608 does not run this class again; the description is stored
	/// with the version and does not change the schema.
	/// </summary>
	[Migration(4608, "#13547: DMARC Baseline Validation, Auto-Correction, Reporting & Ticketing")]
	public class Migration4608 : Migration
	{
		/// <summary>
		/// Steps depend on their order: the table must exist before its foreign keys, and the
		/// Domains columns before the procedures that reference them; a failing step stops the
		/// steps after it.
		/// </summary>
		public override void Up()
		{
			// 1. ConnectWiseDomainNonCompliantDmarcRecords Table
			if (!Schema.Table("ConnectWiseDomainNonCompliantDmarcRecords").Exists())
			{
				// Only Id is generated; PackageId and DomainId must be supplied and TicketId may
				// be NULL, so a row can be stored with no ticket number. When an insert omits
				// them, IsTicketClosed starts as false and CreatedDate is filled from the server's
				// current UTC time.
				Create.Table("ConnectWiseDomainNonCompliantDmarcRecords")
					.WithColumn("Id").AsInt32().PrimaryKey().Identity()
					.WithColumn("PackageId").AsInt32().NotNullable()
					.WithColumn("TicketId").AsInt32().Nullable()
					.WithColumn("DomainId").AsInt32().NotNullable()
					.WithColumn("IsTicketClosed").AsBoolean().NotNullable().WithDefaultValue(false)
					.WithColumn("CreatedDate").AsDateTime().NotNullable().WithDefault(SystemMethods.CurrentUTCDateTime);
			}

			// Foreign Keys
			if (!Schema.Table("ConnectWiseDomainNonCompliantDmarcRecords").Constraint("FK_CW_DmarcRecords_Packages").Exists())
			{
				// Ties each record's PackageId to Packages.PackageID. No delete rule is given, so
				// SQL Server rejects deleting a package that still has rows here, and an insert
				// with an unknown PackageId fails.
				Create.ForeignKey("FK_CW_DmarcRecords_Packages")
					.FromTable("ConnectWiseDomainNonCompliantDmarcRecords").ForeignColumn("PackageId")
					.ToTable("Packages").PrimaryColumn("PackageID");
			}

			// Each key is looked up by its own constraint name, so each key is created
			// independently of the other key and of the table step.
			if (!Schema.Table("ConnectWiseDomainNonCompliantDmarcRecords").Constraint("FK_CW_DmarcRecords_Domains").Exists())
			{
				// Same rule for domains: DomainId must name an existing Domains row, and a domain
				// referenced here cannot be deleted until its records are removed.
				Create.ForeignKey("FK_CW_DmarcRecords_Domains")
					.FromTable("ConnectWiseDomainNonCompliantDmarcRecords").ForeignColumn("DomainId")
					.ToTable("Domains").PrimaryColumn("DomainID");
			}

			// 2. Domains Table Extensions
			if (!Schema.Table("Domains").Column("ExcludeDomainFromDmarcAutoCorrection").Exists())
			{
				// Adding a NOT NULL column to a table that already holds rows needs the default,
				// and SQL Server writes false into every existing domain for this flag.
				Alter.Table("Domains")
					.AddColumn("ExcludeDomainFromDmarcAutoCorrection").AsBoolean().NotNullable().WithDefaultValue(false);
			}

			if (!Schema.Table("Domains").Column("CwDisableTicketCreationDmarcRecordIsNonCompliant").Exists())
			{
				// Added the same way, so existing rows get false. AddDomain and UpdateDomain below
				// give no default for either new parameter, so every caller of those procedures
				// must now pass values for both.
				Alter.Table("Domains")
					.AddColumn("CwDisableTicketCreationDmarcRecordIsNonCompliant").AsBoolean().NotNullable().WithDefaultValue(false);
			}

			// 3. Stored Procedures Updates

			// AddDomain
			Execute.Sql(@"
				ALTER PROCEDURE [dbo].[AddDomain]
				(
					@DomainID int OUTPUT,
					@ActorID int,
					@PackageID int,
					@ZoneItemID int,
					@DomainName nvarchar(200),
					@HostingAllowed bit,
					@WebSiteID int,
					@MailDomainID int,
					@IsSubDomain bit,
					@IsInstantAlias bit,
					@IsDomainPointer bit,
					@IsDisableExpirationNotifications bit,
					@IsUseForInstanceAliasHostnames bit,
					@AllowHypervHostnames bit,
					@AllowHypervForAllCustomers bit,
					@ExcludeDomainFromDmarcAutoCorrection bit,
					@CwDisableTicketCreationDkimDnsMissing bit,
					@CwDisableTicketCreationSpfDnsMissing bit,
					@CwDisableTicketCreationDmarcDnsMissing bit,
					@CwDisableTicketCreationDkimSignatureNotConfigured bit,
					@CwDisableTicketCreationDmarcRecordIsNonCompliant bit
				)
				AS


				IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
				BEGIN
				RAISERROR('You are not allowed to access this package', 16, 1)
				RETURN
				END

				IF @ZoneItemID = 0 SET @ZoneItemID = NULL
				IF @WebSiteID = 0 SET @WebSiteID = NULL
				IF @MailDomainID = 0 SET @MailDomainID = NULL


				INSERT INTO Domains
				(
					PackageID,
					ZoneItemID,
					DomainName,
					HostingAllowed,
					WebSiteID,
					MailDomainID,
					IsSubDomain,
					IsInstantAlias,
					IsDomainPointer,
					IsDisableExpirationNotifications,
					IsUseForInstanceAliasHostnames,
					AllowHypervHostnames,
					AllowHypervForAllCustomers,
					ExcludeDomainFromDmarcAutoCorrection,
					CwDisableTicketCreationDkimDnsMissing,
					CwDisableTicketCreationSpfDnsMissing,
					CwDisableTicketCreationDmarcDnsMissing,
					CwDisableTicketCreationDkimSignatureNotConfigured,
					CwDisableTicketCreationDmarcRecordIsNonCompliant
				)
				VALUES
				(
					@PackageID,
					@ZoneItemID,
					@DomainName,
					@HostingAllowed,
					@WebSiteID,
					@MailDomainID,
					@IsSubDomain,
					@IsInstantAlias,
					@IsDomainPointer,
					@IsDisableExpirationNotifications,
					@IsUseForInstanceAliasHostnames,
					@AllowHypervHostnames,
					@AllowHypervForAllCustomers,
					@ExcludeDomainFromDmarcAutoCorrection,
					@CwDisableTicketCreationDkimDnsMissing,
					@CwDisableTicketCreationSpfDnsMissing,
					@CwDisableTicketCreationDmarcDnsMissing,
					@CwDisableTicketCreationDkimSignatureNotConfigured,
					@CwDisableTicketCreationDmarcRecordIsNonCompliant
				)

				SET @DomainID = SCOPE_IDENTITY()
				RETURN
			");

			// UpdateDomain
			Execute.Sql(@"
				ALTER PROCEDURE [dbo].[UpdateDomain]
				(
					@DomainID int,
					@ActorID int,
					@ZoneItemID int,
					@HostingAllowed bit,
					@WebSiteID int,
					@MailDomainID int,
					@DomainItemID int,
					@IsDisableExpirationNotifications bit,
					@IsUseForInstanceAliasHostnames bit,
					@AllowHypervHostnames bit,
					@AllowHypervForAllCustomers bit,
					@ExcludeDomainFromDmarcAutoCorrection bit,
					@CwDisableTicketCreationDkimDnsMissing bit,
					@CwDisableTicketCreationSpfDnsMissing bit,
					@CwDisableTicketCreationDmarcDnsMissing bit,
					@CwDisableTicketCreationDkimSignatureNotConfigured bit,
					@CwDisableTicketCreationDmarcRecordIsNonCompliant bit
				)
				AS

				DECLARE @PackageID int
				SELECT @PackageID = PackageID FROM Domains
				WHERE DomainID = @DomainID

				IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
				BEGIN
				RAISERROR('You are not allowed to access this package', 16, 1)
				RETURN
				END

				IF @ZoneItemID = 0 SET @ZoneItemID = NULL
				IF @WebSiteID = 0 SET @WebSiteID = NULL
				IF @MailDomainID = 0 SET @MailDomainID = NULL

				UPDATE Domains
				SET
					ZoneItemID = @ZoneItemID,
					HostingAllowed = @HostingAllowed,
					WebSiteID = @WebSiteID,
					MailDomainID = @MailDomainID,
					DomainItemID = @DomainItemID,
					IsDisableExpirationNotifications = @IsDisableExpirationNotifications,
					IsUseForInstanceAliasHostnames = @IsUseForInstanceAliasHostnames,
					AllowHypervHostnames = @AllowHypervHostnames,
					AllowHypervForAllCustomers = @AllowHypervForAllCustomers,
					ExcludeDomainFromDmarcAutoCorrection = @ExcludeDomainFromDmarcAutoCorrection,
					CwDisableTicketCreationDkimDnsMissing = @CwDisableTicketCreationDkimDnsMissing,
					CwDisableTicketCreationSpfDnsMissing = @CwDisableTicketCreationSpfDnsMissing,
					CwDisableTicketCreationDmarcDnsMissing = @CwDisableTicketCreationDmarcDnsMissing,
					CwDisableTicketCreationDkimSignatureNotConfigured = @CwDisableTicketCreationDkimSignatureNotConfigured,
					CwDisableTicketCreationDmarcRecordIsNonCompliant = @CwDisableTicketCreationDmarcRecordIsNonCompliant
				WHERE
					DomainID = @DomainID
				RETURN
			");

			// GetDomain
			Execute.Sql(@"
				ALTER PROCEDURE [dbo].[GetDomain]
				(
					@ActorID int,
					@DomainID int,
					@IgnoreAccessCheck bit = 0
				)
				AS
				BEGIN
					SELECT
						D.DomainID,
						D.PackageID,
						D.ZoneItemID,
						D.DomainItemID,
						D.DomainName,
						D.HostingAllowed,
						ISNULL(WS.ItemID, 0) AS WebSiteID,
						WS.ItemName AS WebSiteName,
						ISNULL(MD.ItemID, 0) AS MailDomainID,
						MD.ItemName AS MailDomainName,
						Z.ItemName AS ZoneName,
						D.IsSubDomain,
						D.IsInstantAlias,
						D.IsDomainPointer,
						D.IsDisableExpirationNotifications,
						D.WhoisLastRefreshedDate,
						D.IsUseForInstanceAliasHostnames,
						D.InstantAliasId,
						D.AllowHypervHostnames,
						D.AllowHypervForAllCustomers,
						D.ExcludeDomainFromDmarcAutoCorrection,
						D.CwDisableTicketCreationDkimDnsMissing,
						D.CwDisableTicketCreationSpfDnsMissing,
						D.CwDisableTicketCreationDmarcDnsMissing,
						D.CwDisableTicketCreationDkimSignatureNotConfigured,
						D.CwDisableTicketCreationDmarcRecordIsNonCompliant
					FROM Domains AS D
					INNER JOIN Packages AS P ON D.PackageID = P.PackageID
					LEFT OUTER JOIN ServiceItems AS WS ON D.WebSiteID = WS.ItemID
					LEFT OUTER JOIN ServiceItems AS MD ON D.MailDomainID = MD.ItemID
					LEFT OUTER JOIN ServiceItems AS Z ON D.ZoneItemID = Z.ItemID
					WHERE
						D.DomainID = @DomainID
						AND (@IgnoreAccessCheck=1 OR dbo.CheckActorPackageRights(@ActorID, P.PackageID) = 1)
				END
			");

			// Schedule Task Parameters
			Execute.Sql(@"
				IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_UNPROTECTED_DOMAINS_REPORT' and ParameterID = 'ENABLE_DMARC_RECORD_AUTO_CORRECTION')
					BEGIN
						INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
						VALUES ('SCHEDULE_TASK_UNPROTECTED_DOMAINS_REPORT', 'ENABLE_DMARC_RECORD_AUTO_CORRECTION', 'Boolean', 'false', 2);
					END
			");

			// Both parameter inserts are guarded by a lookup on task and parameter ID, so a rerun
			// adds no duplicate row and leaves an existing row's default and order unchanged.
			// Defaults are stored as text: the incidents sync parameter gets 'true' at position
			// 23, while the report's auto-correction parameter above gets 'false' at position 2.
			Execute.Sql(@"
				IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC' and ParameterID = 'DISABLE_SYNC_DOMAINS_WITH_NON_COMPLIANT_DMARC')
					BEGIN
						INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
						VALUES ('SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', 'DISABLE_SYNC_DOMAINS_WITH_NON_COMPLIANT_DMARC', 'Boolean', 'true', 23);
					END
			");

			// GetDomains
			Execute.Sql(@"
				ALTER PROCEDURE [dbo].[GetDomains]
				(
					@ActorID int,
					@PackageID int,
					@Recursive bit = 1
				)
				AS

				IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
				RAISERROR('You are not allowed to access this package', 16, 1)

				SELECT
					D.DomainID,
					D.PackageID,
					D.ZoneItemID,
					D.DomainItemID,
					D.DomainName,
					D.HostingAllowed,
					ISNULL(WS.ItemID, 0) AS WebSiteID,
					WS.ItemName AS WebSiteName,
					ISNULL(MD.ItemID, 0) AS MailDomainID,
					MD.ItemName AS MailDomainName,
					Z.ItemName AS ZoneName,
					D.IsSubDomain,
					D.IsInstantAlias,
					D.CreationDate,
					D.ExpirationDate,
					D.LastUpdateDate,
					D.IsDomainPointer,
					D.RegistrarName,
					SBR.RouteId,
					D.IsDisableExpirationNotifications,
					D.WhoisLastRefreshedDate,
					D.IsUseForInstanceAliasHostnames,
					D.InstantAliasId,
					D.AllowHypervHostnames,
					D.AllowHypervForAllCustomers,
					dbo.GetDomainNSRecords(D.DomainID) AS NS,
					ISNULL(SRV.ServerID, 0) AS ServerId,
					ISNULL(SRV.ServerName, '') AS ServerName,
					D.ExcludeDomainFromDmarcAutoCorrection,
					D.CwDisableTicketCreationDkimDnsMissing,
					D.CwDisableTicketCreationSpfDnsMissing,
					D.CwDisableTicketCreationDmarcDnsMissing,
					D.CwDisableTicketCreationDkimSignatureNotConfigured,
					D.CwDisableTicketCreationDmarcRecordIsNonCompliant
				FROM Domains AS D
				INNER JOIN PackagesTree(@PackageID, @Recursive) AS PT ON D.PackageID = PT.PackageID
				LEFT OUTER JOIN ServiceItems AS WS ON D.WebSiteID = WS.ItemID
				LEFT OUTER JOIN ServiceItems AS MD ON D.MailDomainID = MD.ItemID
				LEFT OUTER JOIN ServiceItems AS Z ON D.ZoneItemID = Z.ItemID
				LEFT OUTER JOIN [SenderBasedRoutingDomains] AS SBR ON SBR.DomainId = D.DomainID
				LEFT OUTER JOIN Services AS S ON Z.ServiceID = S.ServiceID
				LEFT OUTER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
				RETURN
			");
		}

		/// <summary>
		/// No reverse steps are defined, so migrating down past this version leaves every object
		/// that Up created or changed in place.
		/// </summary>
		public override void Down()
		{
		}
	}
}
