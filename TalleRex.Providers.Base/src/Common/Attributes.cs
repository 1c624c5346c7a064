// The PowerShell mapping attributes under the name the TalleRex.Providers.* layer uses; the
// runspace readers in TalleRex.Providers.Base.Common.Runspace find them through their base types.
namespace TalleRex.Providers.Common.Attributes
{
    public class PsObjectPropertyNameAttribute : TalleRex.Providers.Base.Common.Attributes.PsObjectPropertyNameAttribute
    {
        public PsObjectPropertyNameAttribute(string name = null)
            : base(name)
        {
        }
    }

    public class PsObjectPropertyAttribute : TalleRex.Providers.Base.Common.Attributes.PsObjectPropertyAttribute
    {
        public PsObjectPropertyAttribute(string name = null)
            : base(name)
        {
        }
    }
}
