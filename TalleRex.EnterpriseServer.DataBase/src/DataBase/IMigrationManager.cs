namespace TalleRex.EnterpriseServer.DataBase
{
    /// <summary>
    /// The database upgrade as the enterprise server's host sees it (Startup registers
    /// MigrationManager for it; esSystemController asks for the last version).
    /// </summary>
    public interface IMigrationManager
    {
        bool DoMigration(string connectionString);

        long GetLastVersionNumber();
    }
}
