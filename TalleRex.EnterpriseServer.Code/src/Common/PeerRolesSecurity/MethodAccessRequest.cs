/*
 * Reads a service type name and a method name from an incoming ASP.NET request. The constructor
 * tries the SOAP form first, with the path '/AspNet/<service>.asmx' and the method taken from the
 * action in the Content-Type header. If that fails, it tries the REST form '/<service>/<method>'.
 * IsLoadedCorrectly records whether either form matched.
 */
using System;
using System.Web;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity
{
    public class MethodAccessRequest
    {
        public bool IsLoadedCorrectly { get; set; }

        public string ServiceTypeName { get; set; }

        public string MethodName { get; set; }

        /// <summary>
        /// SOAP is tried first because a SOAP path also splits into three parts and would pass the
        /// REST check, with 'AspNet' taken as the service.
        /// </summary>
        public MethodAccessRequest(HttpRequest request)
        {
            GetMethodAsSoap(request);

            if (IsLoadedCorrectly == false)
            {
                GetMethodAsRest(request);
            }
        }

        private void GetMethodAsSoap(HttpRequest request)
        {
            // http://localhost:9003/asmx/AspNet/OrganizationsService.asmx/DeleteOrganization
            // request.CurrentExecutionFilePath = '/AspNet/OrganizationsService.asmx'
            // request.ContentType = 'text/xml; charset=utf-8'
            var executionPath = request.CurrentExecutionFilePath.Split('/');

            // Splitting '/AspNet/OrganizationsService.asmx' on '/' gives '', 'AspNet' and
            // 'OrganizationsService.asmx', so a match needs exactly three parts with 'AspNet'
            // second, compared case-sensitively.
            if (executionPath.Length != 3 || executionPath[1] != "AspNet")
            {
                // Not soap method
                return;
            }

            // Serv icetypeName
            // 'OrganizationsService.asmx' => 'OrganizationsService'
            ServiceTypeName = executionPath[2]?.TrimEnd(".asmx");

            // Method name
            // request.ContentType = 'text/xml; charset=utf-8;SOAPAction=".../DeleteOrganization"'

            var actionPosition = request.ContentType.IndexOf("action=", StringComparison.OrdinalIgnoreCase);
            // The last slash of the whole header is used, so in the example above it sits just
            // before the method name.
            var position = request.ContentType.LastIndexOf('/');
            // With no action part, or no slash inside it, the method name is unknown, so the
            // request stays unloaded.
            if (actionPosition == -1 || position < actionPosition)
            {
                return;
            }

            MethodName = request.ContentType.Substring(position + 1).TrimEnd("\"");

            IsLoadedCorrectly = true;
        }

        private void GetMethodAsRest(HttpRequest request)
        {
            // http://localhost:9002/api/OrganizationsService/DeleteOrganization

            // request.CurrentExecutionFilePath == '/OrganizationsService/DeleteOrganization
            var pathParts = request.CurrentExecutionFilePath.Split('/');
            // The leading slash yields an empty first part, so only paths with exactly two
            // segments match; '/a/b/c' or '/a/b/' give four parts and are rejected.
            if (pathParts.Length != 3)
            {
                return;
            }

            ServiceTypeName = pathParts[1];
            MethodName = pathParts[2];

            IsLoadedCorrectly = true;
        }
    }
}
