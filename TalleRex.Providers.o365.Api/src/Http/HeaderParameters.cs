/*
 * A RequestParameters dictionary whose entries the managers add as request headers.
 */
namespace TalleRex.Providers.o365.Api.Http
{
	public class HeaderParameters : RequestParameters
	{
	}
}
