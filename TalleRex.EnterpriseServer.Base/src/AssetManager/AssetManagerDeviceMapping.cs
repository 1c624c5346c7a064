/*
 * Maps fields of a device record of a given DeviceType onto the properties of an asset type. Each
 * mapping holds a list of entries that link a DeviceInfoProperty name to an asset type property id
 * and object.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.EnterpriseServer.Base.AssetManager
{
    public class AssetManagerDeviceMapping
    {
        public int? Id { get; set; }

        public int? AssetTypeId { get; set; }

        public DeviceType DeviceType { get; set; }

        public List<AssetManagerDeviceMappingProperty> AssetManagerDeviceMappingProperty { get; set; }
    }

    public class AssetManagerDeviceMappingProperty
    {
        public int Id { get; set; }

        public int MappingId { get; set; }

        public string DeviceInfoProperty { get; set; }

        public int? AssetTypePropertyId { get; set; }

        public AssetManagerAssetTypeProperty AssetTypeProperty { get; set; }
    }
}
