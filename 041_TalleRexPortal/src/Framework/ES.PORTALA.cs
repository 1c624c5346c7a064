using TalleRex.EnterpriseServer.Client;

namespace TalleRex.Portal
{
    /// <summary>The proxies of the Lync / Skype for Business modules.</summary>
    public partial class ES
    {
        public esLync Lync => Get<esLync>();
    }
}
