using System.Collections.Generic;

namespace Belnetia.UnityAPI.SDK.Client.HealthCheck.Model
{
    /// <summary>
    /// UnityAPIServer implementation GetVersionResponse.
    /// </summary>
    public class GetVersionResponse : UnityAPIResponse
    {
        /// <summary>
        /// Gets the service information.
        /// </summary>
        /// <value>The service information.</value>
        public ServiceInformation ServiceInformation { get; set; }

        /// <summary>
        /// Gets the loaded extensions.
        /// </summary>
        /// <value>The loaded extensions.</value>
        public IEnumerable<VersionDetails> LoadedExtensions { get; set; }
    }
}
