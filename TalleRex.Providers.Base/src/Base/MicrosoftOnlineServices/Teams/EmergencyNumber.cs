/*
 * Models one emergency number entry with a dial string, a dial mask and a PSTN usage, plus an Id
 * and a link back to its routing policy. Equals ignores the Id and the link.
 */
using TalleRex.Providers.Base.Common.Attributes;
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Teams
{
    public class EmergencyNumber : IEquatable<EmergencyNumber>
    {
        public int Id { get; set; }
        [PsObjectProperty]
        public string EmergencyDialString { get; set; }
        [PsObjectProperty]
        public string EmergencyDialMask { get; set; }
        [PsObjectProperty]
        public string OnlinePstnUsage { get; set; }
        public int EmergencyCallRoutingPolicyId { get; set; }
        public EmergencyCallRoutingPolicy EmergencyCallRoutingPolicy { get; set; }

        public bool Equals(EmergencyNumber? other)
        {
            if (other == null)
                return false;

            // All three strings are compared ordinally and case-sensitively, with a null on this
            // side counted as empty before comparing.
            if ((EmergencyDialString ?? "").Equals(other.EmergencyDialString))
            {
                if ((EmergencyDialMask ?? "").Equals(other.EmergencyDialMask))
                {
                    return (OnlinePstnUsage ?? "").Equals(other.OnlinePstnUsage);
                }
            }

            return false;
        }
    }
}
