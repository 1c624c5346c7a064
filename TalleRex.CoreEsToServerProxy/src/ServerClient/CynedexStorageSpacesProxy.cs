namespace TalleRex.Core.Server.Client
{
    /// <summary>
    /// The name under which the enterprise server's code uses the server agent's StorageSpaceServices proxy.
    /// </summary>
    public partial class CynedexStorageSpacesProxy : TalleRex.CoreEsToServerProxy.Proxy.StorageSpaceServices
    {
        /// <summary>
        /// The WebDAV portal's upload (esCynedexCloudFolders.UploadFile). The server agent's
        /// StorageSpaceServices has no call that writes a file, so the upload is refused the way
        /// the other proxies refuse calls the agent lacks.
        /// </summary>
        public void UploadFile(string fileServer, string uncPath, byte[] bytes)
        {
            throw new System.NotSupportedException("The server agent's StorageSpaceServices has no call that uploads a file.");
        }
    }
}
