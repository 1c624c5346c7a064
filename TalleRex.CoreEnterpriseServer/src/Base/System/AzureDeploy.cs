/*
 * Detects whether the process runs as an Azure web app and redeploys it by downloading a release
 * package and posting it to the site's SCM zipdeploy endpoint. Settings come from environment
 * variables and application settings and are read again on every property access. Instance is a
 * lazily created shared object that SetInstance can replace, and the virtual members let a
 * subclass supply other settings or package URLs.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using TalleRex.Core.Common.Providers.Base.OS;

namespace TalleRex.CoreEnterpriseServer.Base.System
{
    public class AzureDeploy
    {
        private static AzureDeploy _instance = null;

        public virtual string WebSiteName => Environment.GetEnvironmentVariable("WEBSITE_SITE_NAME");
        public virtual string AppPlan => Environment.GetEnvironmentVariable("WEBSITE_SKU");
        public virtual string SlotName => global::System.Configuration.ConfigurationManager.AppSettings["SlotName"];

        protected virtual string DeployPassword => global::System.Configuration.ConfigurationManager.AppSettings["DeployPassword"];

        public bool IsAzure()
        {
            // Azure App Service sets WEBSITE_SITE_NAME for hosted sites, so a missing or empty
            // value is treated as not running on Azure.
            return !String.IsNullOrEmpty(WebSiteName);
        }

        public void Update(ServerTypes packageType)
        {
            const string url = "https://{0}.scm.azurewebsites.net/api/zipdeploy";
            var zipUrl = GetPackageFile(packageType);
            var slot = String.IsNullOrEmpty(SlotName) ? String.Empty : "__" + SlotName;
            // A slot adds a double-underscore suffix: site "shop" with slot "staging" gives the
            // user name "$shop__staging", and with no slot it is "$shop".
            var username = $"${WebSiteName}{slot}";

            // Checked only after the package URL is resolved, so an unknown package type throws
            // ArgumentException before this message can appear.
            if (String.IsNullOrEmpty(DeployPassword))
                throw new Exception("DeployPassword isn't set in Application Settings of azure");

            using (var client = new HttpClient())
            {
                // Set as a default header, so the same Basic credentials go on both the package
                // download and the upload.
                var basicAuth = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{username}:{DeployPassword}"));

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", basicAuth);

                // Blocking on Result wraps failures in AggregateException; the downloaded stream
                // is passed directly as the POST body.
                var zipStream = client.GetStreamAsync(zipUrl).Result;

                // The host name uses WebSiteName without the slot suffix; only the credentials
                // carry the slot.
                var response = client.PostAsync(String.Format(url, WebSiteName), new StreamContent(zipStream)).Result;

                if (!response.IsSuccessStatusCode)
                    throw new Exception($"Can't update. Error: {response.ReasonPhrase}. Status code: {response.StatusCode}");
            }
        }

        public virtual string GetPackageFile(ServerTypes packageType)
        {
            var url = "https://downloads.example/files/1.0/";
            switch (packageType)
            {
                case ServerTypes.Portal: return url + "TalleRex-Portal-2.0.0.zip";
                case ServerTypes.EnterpriseServer: return url + "TalleRex-EnterpriseServer-2.0.0.zip";
                case ServerTypes.WebJob: return url + "TalleRex-WebJob-2.0.0.zip";
                case ServerTypes.WebDavPortal: return url + "TalleRex-Web-Dav-Portal-2.0.0.zip";
                default:
                    throw new ArgumentException(String.Format("Can't understand package type {0}", packageType), "packageType");
            }
        }

        /// <summary>
        /// Creates a default instance on first use unless SetInstance already supplied one;
        /// SetInstance(null) makes the next access create a fresh default.
        /// </summary>
        public static AzureDeploy Instance => _instance ?? (_instance = new AzureDeploy());

        public static void SetInstance(AzureDeploy azure)
        {
            _instance = azure;
        }
    }
}
