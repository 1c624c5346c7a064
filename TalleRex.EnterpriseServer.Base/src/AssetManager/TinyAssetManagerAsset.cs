/*
 * Minimal asset reference holding only an id and a name.
 */
namespace TalleRex.EnterpriseServer.Base.AssetManager;

public class TinyAssetManagerAsset
{
    public int Id { get; set; }

    public string Name { get; set; }
}
