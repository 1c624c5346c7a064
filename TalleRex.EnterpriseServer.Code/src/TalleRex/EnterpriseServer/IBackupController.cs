/*
 * Contract for writing one service item into a backup XML stream and recreating an item from an
 * XML node. Each call gets a temporary folder and the item's resource group, and returns an int.
 */
using System;
using System.Xml;
using TalleRex.Providers;

namespace TalleRex.EnterpriseServer
{
    public interface IBackupController
    {
        int BackupItem(string tempFolder, XmlWriter writer, ServiceProviderItem item, ResourceGroupInfo group);

        int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType, string itemName,
                        int packageId, int serviceId, ResourceGroupInfo group);
    }
}
