/*
 * Declares how one service provider item is written out to XML and read back from XML, using a
 * temp folder and its resource group.
 */
using System;
using System.Xml;
using TalleRex.Core.Common;
using TalleRex.CoreEnterpriseServer;

namespace TalleRex.EnterpriseServer
{
    public interface IBackupController
    {
        int BackupItem(string tempFolder, XmlWriter writer, ServiceProviderItem item, ResourceGroupInfo group);

        int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType, string itemName, int packageId,
            int serviceId, ResourceGroupInfo group);
    }
}
