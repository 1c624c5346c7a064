using System;

// 010's CreateUserTaskExecuteDataModel carries one and the Exchange and
// organization calls (017 ExchangeBase, 001, 038) take one as an optional argument.
namespace TalleRex.Providers.Base.HostedSolution
{
    /// <summary>
    /// Details of an import that creates an account; handed on unchanged.
    /// </summary>
    [Serializable]
    public class ImportInfo
    {
    }
}
