/*
 * Pairs a connection string with a VeeamDatabaseType value; neither is validated here.
 */
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands
{
    public class SetVeeamSettingsCommand
    {
        public string ConnectionString { get; set; }
        public VeeamDatabaseType DatabaseType { get; set; }
    }
}
