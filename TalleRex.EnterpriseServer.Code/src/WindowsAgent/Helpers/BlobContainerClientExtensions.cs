using System.Threading;
using Azure;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;

/// <summary>
/// The listing calls the IoT hub reader makes with only a delimiter, prefix or traits: the Azure.Storage.Blobs
/// release the build takes (12.30) asks for every argument of these overloads. Names only, no metadata, no
/// deleted or versioned blobs.
/// </summary>
internal static class BlobContainerClientExtensions
{
    public static Pageable<BlobHierarchyItem> GetBlobsByHierarchy(this BlobContainerClient container,
        string delimiter = null, string prefix = null)
    {
        return container.GetBlobsByHierarchy(BlobTraits.None, BlobStates.None, delimiter, prefix, CancellationToken.None);
    }

    public static AsyncPageable<BlobItem> GetBlobsAsync(this BlobContainerClient container,
        BlobTraits traits = BlobTraits.None, BlobStates states = BlobStates.None, string prefix = null)
    {
        return container.GetBlobsAsync(traits, states, prefix, CancellationToken.None);
    }
}
