/*
 * Models a call park policy as a single flag marked with PsObjectProperty; Equals returns false
 * for null and otherwise compares only that flag, and the NameBuilder override appends a fixed
 * suffix.
 */
using TalleRex.Providers.Base.Common.Attributes;
using System;
using System.Text;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Teams
{
    public class CallParkPolicy : TeamsPolicyBase, IEquatable<CallParkPolicy>
    {
        [PsObjectProperty]
        public bool AllowCallPark { get; set; }

        public bool Equals(CallParkPolicy? other)
        {
            if (other == null)
                return false;

            return AllowCallPark.Equals(other.AllowCallPark);
        }
        protected override void NameBuilder(StringBuilder sb)
        {
            sb.Append("_CallParkPolicy");
        }
    }
}
