/*
 * Loads a SelectPdf license key from the first line of an embedded resource into the library's
 * global settings. A missing resource or an empty first line leaves the setting unchanged, and any
 * exception is swallowed so PDF conversion still goes ahead.
 */
using System.Reflection;
using System.IO;
using SelectPdf;

namespace TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Templates;

public static class LicenseManager
{
    public static void SetSelectPdfLicense()
    {
        var assembly = Assembly.GetExecutingAssembly();
        var resourceName = "TalleRex.EnterpriseServer.Code.SelectPdf.lic";
        try
        {
            using (var resourceStream = assembly.GetManifestResourceStream(resourceName))
            {
                if (resourceStream != null)
                    using (var reader = new StreamReader(resourceStream))
                    {
                        string content = reader.ReadLine();
                        if (!string.IsNullOrEmpty(content))
                            GlobalProperties.LicenseKey = content;
                    }
            }
        }
        catch
        {

        }
    }
}
