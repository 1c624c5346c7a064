using System;

// TalleRex.EnterpriseServer.Base's CreateUserTaskExecuteDataModel carries one and the Exchange and
// organization calls (TalleRex.Providers.HostedSolution ExchangeBase, TalleRex.CoreEsToServerProxy, TalleRex) take one as an optional argument.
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
