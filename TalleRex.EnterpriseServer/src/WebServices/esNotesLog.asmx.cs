/*
 * Exposes a single read-only query that pages the log of a note, reachable as an ASMX method or as
 * a WCF GET. Every argument goes straight to NotesLogController. The class keeps no state and
 * checks nothing itself.
 */
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using TalleRex.EnterpriseServer.Base.Documentation;
using Microsoft.Web.Services3;
using TalleRex.EnterpriseServer.Base.Documentation.Notes;
using TalleRex.EnterpriseServer.Code.Documentation.Notes;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Activation;

namespace TalleRex.EnterpriseServer.WebServices
{
    /// <summary>
    /// Summary description for esNotesLog
    /// </summary>
    [WebService(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    [ServiceContract(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    [PolicyAttribute("ServerPolicy")]
    public class esNotesLog : System.Web.Services.WebService
    {

        [WebMethod]
        [OperationContract]
        [WebGet]
        public NotesLogPaged GetNotesLogPaged(int noteId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows)
        {            
            // filterColumn and sortColumn are strings passed on untouched, so the controller
            // decides which column names are accepted. startRow and maximumRows get no range check
            // here.
            return NotesLogController.GetNotesLogPaged(noteId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }
    }
}
