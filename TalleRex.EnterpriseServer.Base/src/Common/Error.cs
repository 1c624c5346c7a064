/*
 * Holds one error's category, name and description; they are set once by the constructor and
 * cannot be changed from outside.
 */
namespace TalleRex.EnterpriseServer.Base.Common;

public class Error
{
    public ResultErrorType Type { get; private set; }
    
    public string Name { get; private set; }
    
    public string Description { get; private set; }
    
    public Error(ResultErrorType type, string name, string description)
    {
        Type = type;
        Name = name;
        Description = description;
    }
}
