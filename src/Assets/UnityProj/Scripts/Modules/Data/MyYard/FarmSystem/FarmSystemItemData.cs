/*
 * Plain configuration records for the farm system: per-farm settings, species, species products,
 * species action sequences, skins, skin collections and unlock entries, with no behaviour of their
 * own. Records link by enum or string keys rather than object references. SpeciesItemData.farmType
 * matches a FarmSystemItemData.type, and SpeciesProductItemData.species and
 * SpeciesSequenceItemData.type match a SpeciesItemData.type.
 */
using Gravity.ExcelSerializer;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Gravity.Farm
{
    public class FarmSystemItemData
    {   
        public FarmSystemType type;
        [DisplayName("解锁花费")]
        public int price;
        [DisplayName("容量")]
        public int capacity;
        /// <summary>
        /// A list of prices rather than a single value. How many entries there are, and which slot
        /// each one pays for, is left to the code that reads it.
        /// </summary>
        [DisplayName("容量解锁花费")]
        public List<int> speciesPrice; 
        [DisplayName("金币间隔时间")]
        public float goldDuration;
        [DisplayName("场景")]
        public string scene;
    }

    public class SpeciesItemData
    {
        public SpeciesType type;
        [DisplayName("农场系统")]
        public FarmSystemType farmType;
        [DisplayName("价格")]
        public int price;
        [DisplayName("选择图标")]
        public string selectIcon;
        [DisplayName("状态间隔时间")]
        public float idleDuration;
    }

    public class SpeciesProductItemData
    {
        public string id;
        public SpeciesType species;
        [DisplayName("售价")]
        public int sellingPrice;
        [DisplayName("每次产出")]
        public int count;
        [DisplayName("图标")]
        public string icon;
        [DisplayName("气泡图标")]
        public string smallIcon;
    }

    public class SpeciesSequenceItemData
    {
        public int id;
        [DisplayName("物种")]
        public SpeciesType type;
        /// <summary>
        /// The order of this list is the order of the species' states.
        /// </summary>
        [DisplayName("状态顺序")]
        public List<SpeciesAction> actions;
    }

    public class FarmSkinItemData
    {
        public string id;
        [DisplayName("种类")]
        public SkinCategory category;
        [DisplayName("价格")]
        public int price;
        [DisplayName("图标")]
        public string icon;
        [DisplayName("资源")]
        public string assetPath;
        [DisplayName("位置")]
        public SkinPosition position;
    }

    public class SkinCollectionItem
    {
        public FarmSystemType farmType;   
        /// <summary>
        /// Skin ids are plain strings that match FarmSkinItemData.id by value; nothing here checks
        /// that they exist.
        /// </summary>
        public List<string> skinList;
    }

    public class UnlockItem
    {
        public string id;
        public string nameKey;
        public string icon;
    } 
}
