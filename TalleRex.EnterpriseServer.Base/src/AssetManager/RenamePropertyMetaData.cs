/*
 * Records a property id together with its old and new string values.
 */
namespace TalleRex.EnterpriseServer.Base.AssetManager
{
    public class RenamePropertyMetaData
    {
        public int PropertyId { get; set; }

        public string OldValue { get; set; }

        public string NewValue { get; set; }
    }
}
