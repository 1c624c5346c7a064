/*
 * Models a channels policy holding one flag, AllowPrivateChannelCreation; Equals is false for null
 * and otherwise compares that flag, and NameBuilder appends a fixed suffix to the builder it is
 * given.
 */
using System;
using System.Text;
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Teams
{
    public class ChannelsPolicy : TeamsPolicyBase, IEquatable<ChannelsPolicy>
    {
        [PsObjectProperty]
        public bool AllowPrivateChannelCreation { get; set; }

        public bool Equals(ChannelsPolicy? other)
        {
            if (other == null)
                return false;

            return AllowPrivateChannelCreation.Equals(other.AllowPrivateChannelCreation);
        }
        protected override void NameBuilder(StringBuilder sb)
        {
            sb.Append("_ChannelsPolicy");
        }
    }
}
