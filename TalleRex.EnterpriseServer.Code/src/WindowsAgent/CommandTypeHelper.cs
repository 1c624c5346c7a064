using System;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent;

/// <summary>
/// The CommandType property a device command message carries. The desktop agent reduces it to the simple type name
/// (the part before the first comma, after the last dot), so the full name of the command class is sent.
/// </summary>
public static class CommandTypeHelper
{
    public static string GetCommandTypeName(Type commandType)
    {
        return commandType.FullName;
    }
}
