/*
 * Contract that returns ConnectWise template task records read from a database.
 */
namespace TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;

public interface IConnectWiseDbConnector
{
    List<TalleRex.EnterpriseServer.Base.ConnectWise.Db.ConnectWiseTemplateTask> GetTemplateTask();

}
