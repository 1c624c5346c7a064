using Microsoft.AspNetCore.Hosting;

namespace TalleRex.EnterpriseServer.Code.Common;

public static class WebHostEnvironmentExtensions
{
    extension(IWebHostEnvironment environment)
    {
        /// <summary>
        /// The folder the server's own files (the PDF templates' SmartAdmin folder) are read from: the
        /// application's content root, as the templates' fallback (the folder beside the assembly) is.
        /// </summary>
        public string BelneTiaPath => environment.ContentRootPath;
    }
}
