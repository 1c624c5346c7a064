/*
 * Fetches the file entries under a path in the currently selected package.
 */
namespace TalleRex.Portal
{
	public class FilesHelper
	{
        public TalleRex.Providers.Base.OS.SystemFile[] GetFiles(string path)
	    {
			return ES.Services.Files.GetFiles(PanelSecurity.PackageId, path, true);
	    }
    }
}
