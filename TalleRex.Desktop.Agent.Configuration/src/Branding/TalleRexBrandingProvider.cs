using TalleRex.Desktop.Agent.Configuration.Properties;

namespace TalleRex.Desktop.Agent.Configuration.Branding
{
    public class TalleRexBrandingProvider : IBrandingProvider
    {
        public string FormText => Resources.FormText;
        public System.Drawing.Bitmap Logo => Resources.TalleRex;
    }
}
