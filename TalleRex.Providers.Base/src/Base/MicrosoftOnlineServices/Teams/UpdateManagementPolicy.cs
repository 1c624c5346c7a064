/*
 * A Teams update management policy with a single setting, AllowPreview. Name is always
 * "_UpdateManagementPolicy".
 */
using System;
using System.Text;
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Teams
{
    public class UpdateManagementPolicy : TeamsPolicyBase, IEquatable<UpdateManagementPolicy>
    {
        [PsObjectProperty]
        public bool AllowPreview { get; set; }

        public bool Equals(UpdateManagementPolicy other)
        {
            if(other == null) return false;
            
            // Only this flag decides equality; the inherited Id, plan and flags are ignored.
            return AllowPreview.Equals(other.AllowPreview);
        }
        protected override void NameBuilder(StringBuilder sb) => sb.Append($"_UpdateManagementPolicy");
    }
}
