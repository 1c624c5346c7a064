namespace Belnetia.UnityAPI.SDK.Client
{
    /// <summary>
    /// The response for a service request.
    /// </summary>
    public class UnityAPIResponse
    {
        /// <summary>
        /// Gets or sets the response metadata.
        /// </summary>
        /// <value>The response metadata.</value>
        public UnityAPIResponseMetadata ResponseMetadata { get; internal set; }
    }
}
