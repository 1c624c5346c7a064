namespace TalleRex.EnterpriseServer;

/// <summary>
/// Runs Startup on Kestrel; the address comes from ASPNETCORE_URLS or --urls (README).
/// </summary>
public class Program
{
    public static void Main(string[] args)
    {
        var host = Host.CreateDefaultBuilder(args)
            .ConfigureWebHostDefaults(web => web.UseStartup<Startup>())
            .Build();
        // The server's own settings (TalleRex.Base.Configuration.Settings) read the configuration Startup built.
        TalleRex.Base.Configuration.Settings.Initialize(host.Services.GetRequiredService<IConfiguration>());
        host.Run();
    }
}
