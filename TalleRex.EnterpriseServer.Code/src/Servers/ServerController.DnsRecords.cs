using System.Data;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.Common;

namespace TalleRex.EnterpriseServer.Code.Servers;

/// <summary>
/// The global DNS records: the records a service, server or space adds to every zone created under it.
/// </summary>
public partial class ServerController
{
    public DataSet GetRawDnsRecordsByService(int serviceId) => _dataProvider.GetDnsRecordsByService(ActorId, serviceId);

    public DataSet GetRawDnsRecordsByServer(int serverId) => _dataProvider.GetDnsRecordsByServer(ActorId, serverId);

    public DataSet GetRawDnsRecordsByPackage(int packageId) => _dataProvider.GetDnsRecordsByPackage(ActorId, packageId);

    public DataSet GetRawDnsRecordsByGroup(int groupId) => _dataProvider.GetDnsRecordsByGroup(groupId);

    public DataSet GetRawDnsRecordsTotal(int packageId) => _dataProvider.GetDnsRecordsTotal(ActorId, packageId);

    public List<GlobalDnsRecord> GetDnsRecordsByService(int serviceId) => ObjectUtils.CreateListFromDataSet<GlobalDnsRecord>(GetRawDnsRecordsByService(serviceId));

    public List<GlobalDnsRecord> GetDnsRecordsByServer(int serverId) => ObjectUtils.CreateListFromDataSet<GlobalDnsRecord>(GetRawDnsRecordsByServer(serverId));

    public List<GlobalDnsRecord> GetDnsRecordsByPackage(int packageId) => ObjectUtils.CreateListFromDataSet<GlobalDnsRecord>(GetRawDnsRecordsByPackage(packageId));

    public List<GlobalDnsRecord> GetDnsRecordsByGroup(int groupId) => ObjectUtils.CreateListFromDataSet<GlobalDnsRecord>(GetRawDnsRecordsByGroup(groupId));

    public List<GlobalDnsRecord> GetDnsRecordsTotal(int packageId) => ObjectUtils.CreateListFromDataSet<GlobalDnsRecord>(GetRawDnsRecordsTotal(packageId));

    public GlobalDnsRecord GetDnsRecord(int recordId) => _dataProvider.GetDnsRecord(ActorId, recordId).FillObjectFromDataReader<GlobalDnsRecord>();

    /// <summary>A space's record needs the space (active); a service's or server's record an administrator.</summary>
    public int AddDnsRecord(GlobalDnsRecord record)
    {
        int check = CheckDnsRecordOwner(record.PackageId);
        if (check < 0)
            return check;

        _dataProvider.AddDnsRecord(ActorId, record.ServiceId, record.ServerId, record.PackageId, record.RecordType, record.RecordName,
            record.RecordData, record.MxPriority, record.SrvPriority, record.SrvWeight, record.SrvPort, record.IpAddressId);
        return 0;
    }

    public int UpdateDnsRecord(GlobalDnsRecord record)
    {
        int check = CheckDnsRecordOwner(record.PackageId);
        if (check < 0)
            return check;

        _dataProvider.UpdateDnsRecord(ActorId, record.RecordId, record.RecordType, record.RecordName, record.RecordData,
            record.MxPriority, record.SrvPriority, record.SrvWeight, record.SrvPort, record.IpAddressId);
        return 0;
    }

    public int DeleteDnsRecord(int recordId)
    {
        GlobalDnsRecord record = GetDnsRecord(recordId);
        if (record == null)
            return 0;

        int check = CheckDnsRecordOwner(record.PackageId);
        if (check < 0)
            return check;

        _dataProvider.DeleteDnsRecord(ActorId, recordId);
        return 0;
    }

    private int CheckDnsRecordOwner(int packageId)
    {
        int accountCheck = _securityContext.CheckAccount(packageId > 0 ? DemandAccount.NotDemo : DemandAccount.NotDemo | DemandAccount.IsAdmin);
        if (accountCheck < 0 || packageId <= 0)
            return accountCheck;

        return _securityContext.CheckPackage(packageId, DemandPackage.IsActive);
    }
}
