using TalleRex.Desktop.Agent.Configuration.Properties;

namespace TalleRex.Desktop.Agent.Configuration.Branding
{
    public class SyteraBrandingProvider : IBrandingProvider
    {
        public string FormText => Resources.SyteraFormText;
        public System.Drawing.Bitmap Logo => Resources.Sytera;
    }
}
