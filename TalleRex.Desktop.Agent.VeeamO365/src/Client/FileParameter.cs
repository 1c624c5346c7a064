namespace TalleRex.Desktop.Agent.VeeamO365.Client
{
    /// <summary>
    /// A file sent in a multipart request. The models name it, but no operation of this client
    /// uploads a file.
    /// </summary>
    public class FileParameter
    {
    }
}
