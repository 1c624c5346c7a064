/*
 * Models a caller ID policy of two flags, a substitution type and a service number. The
 * constructor sets Service substitution and a fixed default number, and Equals requires all four
 * values to match.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using TalleRex.Providers.Base.Common.Attributes;
using System;
using System.Text;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Teams
{
    public class CallerIdPolicy : TeamsPolicyBase, IEquatable<CallerIdPolicy>
    {
        public CallerIdPolicy()
        {
            CallingIDSubstitute = CallingIDSubstituteType.Service;
            ServiceNumber = "15555550123";
        }

        [PsObjectProperty]
        public bool BlockIncomingPstnCallerID { get; set; } = false;
        [PsObjectProperty]
        public bool EnableUserOverride { get; set; } = false;
        /// <summary>
        /// StringEnumConverter makes Newtonsoft.Json write and read this enum as its member name
        /// rather than its numeric value.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [PsObjectProperty]
        public CallingIDSubstituteType CallingIDSubstitute { get; set; }
        [PsObjectProperty]
        public string ServiceNumber { get; set; }

        public bool Equals(CallerIdPolicy? other)
        {
            if (other == null)
                return false;

            if (BlockIncomingPstnCallerID.Equals(other.BlockIncomingPstnCallerID))
            {
                if (EnableUserOverride.Equals(other.EnableUserOverride))
                {
                    if (CallingIDSubstitute.Equals(other.CallingIDSubstitute))
                    {
                        // Reached only when the other three values match; a null number on either
                        // side counts as empty, and case is ignored.
                        return (ServiceNumber ?? "").Equals((other.ServiceNumber ?? ""), StringComparison.OrdinalIgnoreCase);
                    }
                }
            }

            return false;
        }

        protected override void NameBuilder(StringBuilder sb)
        {
            sb.Append("_CallerIdPolicy");
        }
    }
}
