/*
 * Three nullable ids for section, category and type, where null means no selection at that level.
 */
namespace TalleRex.EnterpriseServer.Base.AssetManager;

public class AssetFilter
{
    public int? SelectedSectionId { get; set; }

    public int? SelectedCategoryId { get; set; }

    public int? SelectedTypeId { get; set; }
}
