/*
 * Models an emergency call routing policy: a description, an enhanced-services flag and a list of
 * EmergencyNumber entries. Equals checks the list sizes first, then the description and the flag,
 * and then compares the numbers by index.
 */
using TalleRex.Providers.Base.Common.Attributes;
using System;
using System.Collections.Generic;
using System.Text;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Teams
{
    public class EmergencyCallRoutingPolicy : TeamsPolicyBase, IEquatable<EmergencyCallRoutingPolicy>
    {
        public EmergencyCallRoutingPolicy()
        {
            // Starting with an empty list lets Equals read Count on this side without a null
            // check.
            EmergencyNumbers = new List<EmergencyNumber>();
            // CanBeDefinedOnlyInsideOrg is inherited from TeamsPolicyBase; this type sets it to
            // false.
            CanBeDefinedOnlyInsideOrg = false;
        }

        [PsObjectProperty]
        public string Description { get; set; }
        [PsObjectProperty]
        public bool AllowEnhancedEmergencyServices { get; set; }
        
        public List<EmergencyNumber> EmergencyNumbers { get; set; }

        public bool Equals(EmergencyCallRoutingPolicy? other)
        {
            if (other == null)
                return false;

            // A null list on the other policy is treated as empty, so it has the same count as an
            // empty list here.
            var otherEmergencyNumbers = other.EmergencyNumbers ?? new List<EmergencyNumber>();

            if (EmergencyNumbers.Count != otherEmergencyNumbers.Count) return false;

            // Description is compared ordinally and case-sensitively, with a null on this side
            // read as empty.
            if ((Description ?? "").Equals(other.Description))
            {
                if (AllowEnhancedEmergencyServices.Equals(other.AllowEnhancedEmergencyServices))
                {
                    return EmergencyNumbers
                        .TrueForAll(s =>
                        {
                            var index = EmergencyNumbers.IndexOf(s);
                            return s.Equals(otherEmergencyNumbers[index]);
                        });
                }
            }

            return false;
        }

        protected override void NameBuilder(StringBuilder sb)
        {
            sb.Append("_EmergencyCallRoutingPolicy");
        }
    }
}
