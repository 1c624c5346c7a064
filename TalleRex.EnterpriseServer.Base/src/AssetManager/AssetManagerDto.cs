/*
 * Three-level tree of names and ids: sections contain categories, and categories contain types.
 * Every child list stays null until assigned.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.AssetManager
{
    public class AssetManagerTinyCategory
    {
        public string Name { get; set; }

        public int Id { get; set; }
        
        public List<AssetManagerTinyType> Types { get; set; }
    }

    public class AssetManagerTinySection
    {
        public string Name { get; set; }

        public int Id { get; set; }

        public List<AssetManagerTinyCategory> Categories { get; set; }
    }

    public class AssetManagerTinyType
    {
        public string Name { get; set; }

        public int Id { get; set; }
    }
}
