/*
 * Web API controller holding the route template and script folder for the API client, plus a
 * helper that reduces a requested file path to its lowercased file name.
 */
using TalleRex;
using TalleRex.Core;
using TalleRex.Core.Web;
using System.ComponentModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using System.Web.Routing;
using System.Web.UI;
using System.Text.RegularExpressions;
using System;
using System.Web;

namespace TalleRex.Core.Web
{
  [DesignerCategory("")]
  [ToolboxItem(false)]
  public class ApiClientController : ApiController
  {
    public const string ApiPath = "~/Scripts/Api/js"; // starts with '~/'
    public const string ScriptRoute = "api/client/{version}/{file}";
    
    
    private string NameAndSuffix(string file) 
    {
       return nameAndSuffixEx.Match(file).Groups[1].Value.ToLower();
    }
    
    
    /// <summary>
    /// Group 1 is the last path segment with one extension or with the compound suffix .d.ts,
    /// .js.map or .min.js; for example "Api/js/Client.min.js" yields "client.min.js".
    /// </summary>
    static readonly Regex nameAndSuffixEx = new Regex(@"(?:\.|/|\\|^)([^./\\]+(?:\.[^./\\]+|\.d\.ts|\.js\.map|\.min\.js)$)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
	}

}
