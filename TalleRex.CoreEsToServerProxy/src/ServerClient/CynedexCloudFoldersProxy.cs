namespace TalleRex.Core.Server.Client
{
    /// <summary>
    /// The name under which the enterprise server's cloud-folders code (ICynedexCloudFoldersController.GetCloudFolderService,
    /// CloudServicePool) uses the server agent's EnterpriseStorage proxy.
    /// </summary>
    public class CynedexCloudFoldersProxy : TalleRex.CoreEsToServerProxy.Proxy.EnterpriseStorage
    {
    }
}
