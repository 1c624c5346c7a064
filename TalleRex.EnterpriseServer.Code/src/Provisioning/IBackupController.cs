/*
 * Declares per-item backup and restore within a resource group. BackupItem writes through an
 * XmlWriter, and RestoreItem reads from an XmlNode given the item's id, type, name, package and
 * service.
 */
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Providers.Base.Common;
using System;
using System.Xml;

namespace TalleRex.EnterpriseServer.Code.Provisioning
{
    public interface IBackupController
    {
        int BackupItem(string tempFolder, XmlWriter writer, ServiceProviderItem item, ResourceGroupInfo group);
        int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType,
            string itemName, int packageId, int serviceId, ResourceGroupInfo group);
    }
}
