/*
 * Holds the item strings of a multiple-choice question in a plain array.
 */
namespace TalleRex.EnterpriseServer.Base.AssetManager
{
    public class MultipleChoiceQuestionsMetaData
    {
        public string[] Items { get; set; }
    }
}
