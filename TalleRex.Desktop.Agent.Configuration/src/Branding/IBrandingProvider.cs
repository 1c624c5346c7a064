namespace TalleRex.Desktop.Agent.Configuration.Branding
{
    /// <summary>
    /// The configuration program's branding: the window title, which also names the program's
    /// single-instance mutex, and the logo shown beside the status.
    /// </summary>
    public interface IBrandingProvider
    {
        string FormText { get; }
        System.Drawing.Bitmap Logo { get; }
    }
}
