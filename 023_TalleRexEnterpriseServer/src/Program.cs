namespace TalleRex.EnterpriseServer;

/// <summary>
/// Runs Startup on Kestrel; the address comes from ASPNETCORE_URLS or --urls (README).
/// </summary>
public class Program
{
    public static void Main(string[] args)
    {
        Host.CreateDefaultBuilder(args)
            .ConfigureWebHostDefaults(web => web.UseStartup<Startup>())
            .Build()
            .Run();
    }
}
