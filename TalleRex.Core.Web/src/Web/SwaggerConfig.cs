/*
 * Registers Swagger documentation and the Swagger UI for the Web API, only when REST services are
 * allowed and the process runs as a server or enterprise server. The document takes its title and
 * version from the server's display name and short version, lists http and https, declares basic
 * authentication, and includes XML doc files from bin when they exist.
 */
using System;
using System.IO;
using System.Web.Http;
using Swashbuckle.Application;


namespace TalleRex.Core.Web
{

  
  public class SwaggerConfig
  {
    public static void Register()
    {
      if ( Services.AllowREST ) {
        if ( Core.Server.IsServer || Core.Server.IsEnterpriseServer ) {
          GlobalConfiguration.Configuration
              .EnableSwagger(c => 
              {
                var version = $"{Core.Server.ShortVersion}";
                var title = $"TalleRex {Core.Server.DisplayName} {Core.Server.ShortVersion}";
                c.Schemes(new[] { "http", "https" });
                // The description links to the zipped TypeScript client under the api/client
                // route, using the server version and type as path segments.
                c.SingleApiVersion(version, title)
                  .Description(
                    $"\n<p>This is the description of the REST API of TalleRex {Core.Server.Type}.\n" +
                    "The REST API is disabled when the server runs without SSL on a public IP address.\n" +
                    $"You can get a TypeScript REST API client for this webservice <a href=\"/api/client/{Core.Server.ShortVersion}/{Core.Server.Type}.zip\">here</a>.\n" +
                    "A compiled javascript version of the TypeScript REST client, configured for this particular server, is available \n" +
                    "through the ApiClient REST method below.</p>\n" +
                    "\n" +
                    "<h3>Authentication</h3>\n" +
                    "<p>The AutoDiscovery & ServerInfo services are public, the other services must be\n" +
                    "authenticated with http basic authentication.</p>"
                  );
                c.BasicAuth("basic")
                  .Description("Basic HTTP Authentication");
                // A missing XML file is skipped, so registration still succeeds, only without
                // member summaries.
                var file = Paths.Map($"~/bin/TalleRex.{Core.Server.Type}.xml");
                if ( File.Exists(file) ) {
                  c.IncludeXmlComments(file);
                }
                file = Paths.Map("~/bin/TalleRex.Core.Web.xml");
                if ( File.Exists(file) ) {
                  c.IncludeXmlComments(file);
                }
                // Full type names as schema ids keep same-named types from different namespaces
                // from colliding in the generated schema.
                c.UseFullTypeNameInSchemaIds();
              })
              .EnableSwaggerUi(c => 
              {
              });
        }
      }
    }
  }
}
