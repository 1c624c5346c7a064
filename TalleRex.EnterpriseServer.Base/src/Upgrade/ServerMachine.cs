using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Upgrade
{
    public class ServerMachine
    {
        /// <summary>
        /// Components starts empty so callers can add without a null check.
        /// </summary>
        public ServerMachine()
        {
            Components = new List<ServerComponent>();
        }

        public String SID { get; set; }

        public int PrimaryServerId { get; set; }

        public string PrimaryServerVersion { get; set; }

        public string Error { get; set; }

        public bool UpdateUnavailable { get; set; }

        public List<ServerComponent> Components { get; set; }

        /// <summary>
        /// Nullable, so null means no identifier has been assigned.
        /// </summary>
        public Guid? Guid { get; set; }
		
		public bool IsAzure { get; set; }

        /// <summary>Free disk space of the machine in percent, as the update dashboard shows it; null when unknown.</summary>
        public int? ServerFreeSpacePercents { get; set; }
    }
}
