/*
 * Serializable record of an external IP, its comments, when it was last seen and the devices tied
 * to it. Two read-only properties turn the optional date and the device list into display strings.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.Portal.Code.Models
{
    [Serializable]
    public class UnallocatedIPAddressCommentModel
    {
        public int ID { get; set; }
        public string ExternalIP { get; set; }
        public string Comments { get; set; }
        public DateTime? LastSeen { get; set; }
        public List<string> AssociatedDevices { get; set; }

        public string LastSeenFormatted
        {
            get
            {
                // The "G" format uses the current culture's short date and long time pattern. An
                // unset LastSeen gives an empty string.
                if(LastSeen.HasValue)
                    return LastSeen.Value.ToString("G");

                return string.Empty;
            }
        }

        public string AssociatedDevicesFormatted
        {
            get
            {
                // The constructor creates the list, but the setter can still assign null, which
                // gives an empty string. Otherwise the names are joined, so ["a", "b"] becomes "a,
                // b".
                if(AssociatedDevices == null)
                    return string.Empty;

                return string.Join(", ", this.AssociatedDevices);
            }
        }

        public UnallocatedIPAddressCommentModel()
        {
            AssociatedDevices = new List<string>();
        }
    }
}
