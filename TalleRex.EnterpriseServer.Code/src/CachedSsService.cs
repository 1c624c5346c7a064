/*
 * Holds a CynedexStorageSpacesProxy instance together with a FileServer string in one mutable
 * object.
 */
using TalleRex.Core.Server.Client;

namespace TalleRex.EnterpriseServer.Code;

internal class CachedSsService
{
	public CynedexStorageSpacesProxy Service { get; set; }
	public string FileServer { get; set; }
}
