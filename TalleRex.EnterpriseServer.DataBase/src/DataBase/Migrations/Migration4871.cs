namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	using FluentMigrator;

	/// <summary>
	/// Migration 4871: widen every free-text Partner Center column on PartnerInvoiceItems
	/// to NVARCHAR(MAX).
	/// </summary>
	[Migration(4871, "Widen free-text Partner Center columns on PartnerInvoiceItems to NVARCHAR(MAX)")]
	public class Migration4871 : Migration
	{
		// Free-text columns to widen; typed columns stay as they are.
		private static readonly string[] FreeTextColumns = new[]
		{
			"MeterDescription", "SubscriptionDescription", "ProductName", "SkuName", "PublisherName",
			"CustomerName", "CustomerDomainName", "TermAndBillingCycle", "ReservationOrderId",
			"CreditReasonCode", "ProductCategory", "ChargeType", "UnitType", "BillingFrequency",
			"AlternateId", "ReferenceId", "PromotionId",
		};

		/// <summary>
		/// One batch is issued per column. A column that is missing or already MAX is skipped, and
		/// each widened column becomes nullable.
		/// </summary>
		public override void Up()
		{
			// Idempotent per column: only alter a column that is still bounded (max_length <> -1),
			// so a re-run is a no-op.
			foreach (string column in FreeTextColumns)
			{
				// The column name is spliced into the SQL text, so only the fixed names in
				// FreeTextColumns should ever reach this point.
				this.Execute.Sql($@"
IF EXISTS (
        SELECT 1
        FROM sys.columns
        WHERE object_id = OBJECT_ID('dbo.PartnerInvoiceItems')
          AND name = '{column}'
          AND max_length <> -1)
BEGIN
    ALTER TABLE dbo.PartnerInvoiceItems ALTER COLUMN [{column}] NVARCHAR(MAX) NULL;
END
");
			}
		}

		/// <summary>
		/// No narrowing on rollback, because shrinking a column could truncate values it now holds.
		/// </summary>
		public override void Down()
		{
		}
	}
}
