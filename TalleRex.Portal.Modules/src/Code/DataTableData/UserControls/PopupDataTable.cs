/*
 * Supplies data for popup controls. GetServiceLevels turns each support service level from the
 * enterprise server into a dropdown option, with the level name as text and its id as value.
 * GenericData returns the fixed string "result".
 */
using System.Collections.Generic;
using System.Linq;

using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;

namespace TalleRex.Portal.Code.DataTableData.UserControls
{
    public class PopupDataTable
    {
        public IEnumerable<KoDropdownModel> GetServiceLevels()
        {
            return ES.Services.Organizations.GetSupportServiceLevels().Select(serviceLevel => new KoDropdownModel()
            {
                Name = serviceLevel.LevelName, Value = serviceLevel.LevelId.ToString()
            });
        }

        public string GenericData()
        {
            return "result";
        }
    }
}
