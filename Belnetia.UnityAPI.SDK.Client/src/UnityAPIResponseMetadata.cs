using System.Collections.Generic;

namespace Belnetia.UnityAPI.SDK.Client
{
    /// <summary>
    /// Class containing the service response metadata.
    /// </summary>
    public class UnityAPIResponseMetadata
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Belnetia.UnityAPI.SDK.Client.UnityAPIResponseMetadata" /> class.
        /// </summary>
        internal UnityAPIResponseMetadata()
        {
            // Starts empty rather than null, so readers can look up keys without a null check.
            Metadata = new Dictionary<string, string>();
        }

        /// <summary>
        /// Gets the status code.
        /// </summary>
        /// <value>The status code.</value>
        public int StatusCode { get; internal set; }

        /// <summary>
        /// Gets the request identifier.
        /// </summary>
        /// <value>The request identifier.</value>
        public string RequestId { get; internal set; }

        /// <summary>
        /// Gets the metadata.
        /// <para>Includes headers and URI query parameters from the response.</para>
        /// <para>The header and query names are the dictionary keys.</para>
        /// <para>The header and query values are the dictionary values.</para>
        /// </summary>
        /// <value>The metadata.</value>
        public IDictionary<string, string> Metadata { get; internal set; }
    }
}
