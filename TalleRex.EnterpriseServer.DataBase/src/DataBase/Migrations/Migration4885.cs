using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Service Watch: seed the default ConnectWise status names for the
    /// Missed Appointment / Follow Up review incident kinds.
    ///
    /// The Connectwise status names are user-settable (plugin page, add and remove) so
    /// the server stores them in the ConnectWisePolicy settings blob rather than a
    /// hardcoded list. Key absence used to mean Follow Up = on (opt-out) and Missed
    /// Appointment = defaults; with the new UI checkbox the absent-key semantics are
    /// inverted to "empty list = not reviewed" (explicit "disabled" sentinel when all
    /// items removed). Seed the canonical defaults so every existing install keeps its
    /// behavior. Fresh installs get the rows from MS.sql / MSS.sql seed scripts.
    /// </summary>
    [Migration(4885, "Service Watch (#15123): seed default ConnectWise Missed Appointment / Follow Up statuses")]
    public class Migration4885 : Migration
    {
        /// <summary>
        /// Both seeds are written only for UserID 1 and only when the key is missing, so a list an
        /// admin has already saved, even the 'disabled' one, is never overwritten.
        /// </summary>
        public override void Up()
        {
            // Each key has its own guard, so an install that has one of the two still gets the
            // other seeded.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'ConnectWisePolicy' AND [PropertyName] = N'ConnectWiseMissedAppointmentStatuses')
BEGIN
	INSERT INTO [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue])
	VALUES (1, N'ConnectWisePolicy', N'ConnectWiseMissedAppointmentStatuses', N'Missed Appointment')
END
GO
IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'ConnectWisePolicy' AND [PropertyName] = N'ConnectWiseFollowUpStatuses')
BEGIN
	INSERT INTO [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue])
	VALUES (1, N'ConnectWisePolicy', N'ConnectWiseFollowUpStatuses', N'Follow Up')
END
GO
");
        }

        /// <summary>
        /// Down is empty, so the seeded rows stay after a rollback.
        /// </summary>
        public override void Down()
        {
        }
    }
}
