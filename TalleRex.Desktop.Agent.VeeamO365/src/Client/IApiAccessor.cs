namespace TalleRex.Desktop.Agent.VeeamO365.Client
{
    /// <summary>
    /// What every API class of the client exposes: its configuration and the factory that turns
    /// a failed response into an exception.
    /// </summary>
    public interface IApiAccessor
    {
        Configuration Configuration { get; set; }

        string GetBasePath();

        ExceptionFactory ExceptionFactory { get; set; }
    }
}
