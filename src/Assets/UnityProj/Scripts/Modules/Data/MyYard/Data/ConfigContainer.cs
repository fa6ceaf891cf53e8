using System;
using System.Collections.Generic;
using Gravity;

namespace Gravity.Farm
{
    /// <summary>
    /// 货币道具容器
    /// </summary>
    public class CurrencyItemContainer
    {
        /// <summary>
        /// 货币道具
        /// </summary>
        public List<CurrencyItemData> CurrencyItems;
    }

    #region Language
    /// <summary>
    /// 本地化容器
    /// </summary>
    public class LanguageContainer
    {
        /// <summary>
        /// 菜单相关的文字
        /// </summary>
        public List<Translation> Menu;

        /// <summary>
        /// 游戏内相关的文字
        /// </summary>
        public List<Translation> Game;

        /// <summary>
        /// 引导相关的文字
        /// </summary>
        public List<Translation> Tutorial;

        /// <summary>
        /// 提示相关的文字
        /// </summary>
        public List<Translation> Hint;

        /// <summary>
        /// 枚举相关的文字
        /// </summary>
        public List<Translation> Enum;

        /// <summary>
        /// 数据相关的文字
        /// </summary>
        public List<Translation> Data;

        /// <summary>
        /// 商店相关的文字
        /// </summary>
        public List<Translation> Store;
    }

    /// <summary>
    /// 翻译key容器
    /// </summary>
    public class TranslationKeyContainer
    {
        /// <summary>
        /// key
        /// </summary>
        public List<TranslationKey> Keys;
    }

    /// <summary>
    /// 翻译value容器
    /// </summary>
    public class TranslationValueContainer
    {
        /// <summary>
        /// value
        /// </summary>
        public List<TranslationValue> Values;
    }
    #endregion

    /// <summary>
    /// KPI容器
    /// </summary>
    public class KPIContainer
    {
        /// <summary>
        /// KPI配置
        /// </summary>
        public List<KPIConfig> Configs;
    }

    /// <summary>
    /// 碎片道具容器
    /// </summary>
    public class FragmentItemContainer
    {
        /// <summary>
        /// 碎片道具
        /// </summary>
        public List<FragmentItemData> FragmentItems;
    }

    /// <summary>
    /// 商店道具容器
    /// </summary>
    public class ShopItemContainer
    {
        /// <summary>
        /// 商店道具
        /// </summary>
        public Dictionary<string, ShopItemData> ShopItems;
    }

    /// <summary>
    /// Product数据容器.
    /// </summary>
    public class ProductContainer
    {
        /// <summary>
        /// The products.
        /// </summary>
        public List<ProductData> Products;
    }

    /// <summary>
    /// 一次性道具容器
    /// </summary>
    public class SpecialItemContainer
    {
        /// <summary>
        /// 一次性道具
        /// </summary>
        public List<SpecialItemData> SpecialItems;
    }

    /// <summary>
    /// 礼包道具容器
    /// </summary>
    public class PackageItemContainer
    {
        /// <summary>
        /// 礼包道具
        /// </summary>
        public List<PackageItemData> PackageItems;
    }
    #region AD
    /// <summary>
    /// 广告容器
    /// </summary>
    public class AdvertisementContainer
    {
        /// <summary>
        /// 广告道具
        /// </summary>
        public List<AdvertisementItem> AdvertisementItems;
    }
    #endregion

    #region Farm System

    /// <summary>
    /// 农场全系统容器
    /// </summary>
    public class FarmDataContainer
    {
        public List<FarmSystemItemData> farmItems;
        public List<SpeciesItemData> speciesItems;
        public List<SpeciesProductItemData> speciesProductItems;
        public List<SpeciesSequenceItemData> sequenceItems;
        public List<UnlockItem> unlockitems;
    }

    public class SkinDataContainer
    {
        public List<FarmSkinItemData> skinItems;
        public List<SkinCollectionItem> skinCollections;
    }


    #endregion
}
