/*
 * Boots the enterprise server in a fixed order. It loads the assemblies, appends the application's
 * Bin folder to the process PATH, starts the database migration on a background task and then
 * initializes web security with Authentication. Start does not wait for the migration, so security
 * setup and request handling can begin while it is still running.
 */
using System;
using System.Web;
using WebActivatorEx;
using Microsoft.Web.Services3;
using Microsoft.Web.Services3.Configuration;
using TalleRex.Core.Web;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Database;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer
{
    public class ApplicationStartup
    {
        public static void Start()
        {
            TalleRex.Core.AssemblyLoader.Init(); //load into App Domain all dll from folder "bin". It need for searching necessary classes.
                        
            SetPathForLibSodium();

            // The task is started and not awaited, so StartWeb runs at once instead of blocking
            // until MigrationManager finishes with the connection string.
            new Task(MigrateDb).Start();

            StartWeb();
        }

        public static void SetPathForLibSodium()
        {
            string path = Environment.GetEnvironmentVariable("PATH");
            string path2 = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Bin");
            // Bin is joined to the existing PATH with a ";" separator, so it is searched after the
            // entries already there. Each call appends it again.
            Environment.SetEnvironmentVariable("PATH", path + ";" + path2);
        }

        public static void MigrateDb()
        {
            MigrationManager.DoMigration(DataProviderBase.ConnectionString);
        }

        public static void StartWeb()
        {
            // Initialize Web security
            TalleRex.Core.Web.Security.Init<Authentication>();
        }
    }
}
