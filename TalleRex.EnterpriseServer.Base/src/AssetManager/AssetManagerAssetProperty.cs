/*
 * Defines one property of an asset type and keeps settings specific to its type as JSON text in
 * MetaData. Typed accessors for dropdown and multi-select settings go through Json.NET, but only
 * when Type matches the accessor's data type. Otherwise writes are dropped without notice, so Type
 * must be set before any metadata is assigned.
 */
using System;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Base.AssetManager;

public class AssetManagerAssetTypeProperty
{
    public int Id { get; set; }
    
    public int AssetTypeId { get; set; }

    public string Name { get; set; }

    public AssetManagerDataType Type { get; set; }

    public string MetaData { get; set; }

    public int Order { get; set; }
        
    public string Tooltip { get; set; }
        
    public bool IsRequired { get; set; }

    public int UsageCount { get; set; }

    private void SetMetaData<T>(AssetManagerDataType type, T value)
    {
        if (Type != type)
        {
            return;
        }
        // A null value serialises to the text null, which deserialises back to null.
        MetaData = JsonConvert.SerializeObject(value);
    }

    /// <summary>
    /// Gives null when Type does not match or when no MetaData is stored yet.
    /// </summary>
    private T GetMetaData<T>(AssetManagerDataType type)
    {
        if (Type != type || MetaData == null)
        {
            return default;
        }
        return JsonConvert.DeserializeObject<T>(MetaData);
    }

    /// <summary>
    /// Example: with Type DropDown, setting Items ["A","B"] stores JSON in MetaData; if Type later
    /// becomes Number, this getter returns null while MetaData keeps the text.
    /// </summary>
    public DropDownMetaData DropDownMetaData
    {
        get => GetMetaData<DropDownMetaData>(AssetManagerDataType.DropDown);
        set => SetMetaData(AssetManagerDataType.DropDown, value);
    }

    public MultiSelectListMetaData MultiSelectListMetaData
    {
        // Bound to MultipleChoiceQuestions, since the enum has no separate multi-select data type.
        get => GetMetaData<MultiSelectListMetaData>(AssetManagerDataType.MultipleChoiceQuestions);
        set => SetMetaData(AssetManagerDataType.MultipleChoiceQuestions, value);
    }
}

public class DropDownMetaData
{
    public string[] Items { get; set; }
    
    public bool IsOtherOptionAvailable { get; set; }
}

public class MultiSelectListMetaData
{
    public string[] Items { get; set; }
}
