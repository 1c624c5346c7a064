using System.Data;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial interface IDataProvider
    {
        /// <summary>TalleRex.EnterpriseServer.DataBase's GetChocoPackagesPaged (Migration3113): the count, then the page of the source's packages; status null takes all.</summary>
        DataSet GetChocoPackagesPaged(int sourceId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int? status);
    }
}
