/*
 * Loads the game's read-only configuration tables through DataManager once and indexes them for
 * lookup. Init guards against a second load. LoadData fills public dictionaries keyed by item id
 * or enum type and, for the farm and skin tables, also groups rows into lists per farm or species
 * type. On a miss, most getters log through the static logger and return default. GetSequence and
 * GetSpeciesProduct by species skip the log, and the skin and species-product list getters return
 * an empty list. The single instance lives in Nested.
 */
using Gravity.Farm;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gravity.Farm
{
    public class GameDataSet
    {
        /// <summary>
        /// Public and null until Init; LoadData replaces each dictionary with a new one on every
        /// run.
        /// </summary>
        public Dictionary<string, CurrencyItemData> currencyItemDataDictionary;
        public Dictionary<KPIType, KPIConfig> kpiConfigDictionary;
        public Dictionary<int, DailyMissionData> dailyMissionDataDictionary;
        public Dictionary<string, FragmentItemData> fragmentItemDataDictionary;

        public Dictionary<string, ShopItemData> shopItemDataDictionary;
        public Dictionary<string, PackageItemData> packageItemDataDictionary;
        public Dictionary<string, SpecialItemData> specialItemDataDictionary;

        public Dictionary<string, AdvertisementItem> advertisementItemDictionary;
        /// <summary>
        /// Holds one item per category. Add throws on a second row with the same category, so the
        /// advertisement table needs unique categories as well as unique ids.
        /// </summary>
        public Dictionary<AdCategory, AdvertisementItem> advertisementItemCategoryDictionary;

        public Dictionary<string, ProductData> productDataDictionary;

        public Dictionary<FarmSystemType, FarmSystemItemData> farmSystemDictionary;
        /// <summary>
        /// Lists hold species rows in table order, grouped by each row's farmType.
        /// </summary>
        public Dictionary<FarmSystemType, List<SpeciesItemData>> farmSpeciesDictionary;
        public Dictionary<SpeciesType, SpeciesItemData> speciesDictionary;
        /// <summary>
        /// Lists hold product rows in table order, grouped by each row's species.
        /// </summary>
        public Dictionary<SpeciesType, List<SpeciesProductItemData>> speciesProductDictionary;
        public Dictionary<int, SpeciesSequenceItemData> sequenceDictionary;
        /// <summary>
        /// Lists hold sequence rows in table order, grouped by each row's type.
        /// </summary>
        public Dictionary<SpeciesType, List<SpeciesSequenceItemData>> speciesSequenceDictionary;
        /// <summary>
        /// Every species product keyed by its id, whatever its species.
        /// </summary>
        public Dictionary<string, SpeciesProductItemData> allSpeciesProductDictionary;

        public Dictionary<string, FarmSkinItemData> skinDictionary;
        /// <summary>
        /// Built from skinCollections. Each entry points at an object in skinDictionary, and one
        /// skin may sit in several farm lists.
        /// </summary>
        public Dictionary<FarmSystemType, List<FarmSkinItemData>> farmSkinDictionary;

        /// <summary>
        /// The same list object as the loaded FarmDataContainer's, not a copy.
        /// </summary>
        public List<UnlockItem> unlockItems;

        static readonly ILogger logger = new UnityLogger(typeof(GameDataSet));

        /// <summary>
        /// Set only after LoadData returns, so an exception thrown mid-load leaves it false and the
        /// next Init loads everything again.
        /// </summary>
        private bool initialized;
        private DataManager dm;

        /// <summary>
        /// The instance exists before Init with every table null, so a getter called first throws
        /// on the null dictionary.
        /// </summary>
        public static GameDataSet Instance
        {
            get { return Nested.instance; }
        }


        public void Init()
        {
            if(initialized)
            {
                return;
            }

            dm = DataManager.Instance;
            LoadData();
            initialized = true;
        }

        /// <summary>
        /// Each Add throws ArgumentException on a duplicate key. That stops the load at the
        /// offending row and leaves later tables unset.
        /// </summary>
        private void LoadData()
        {

            #region Common
            {
                // KPI configs are keyed by type; two configs with the same type throw.
                KPIContainer kpis = DataManager.Instance.Load<KPIContainer>("Common/KPIConfig");
                kpiConfigDictionary = new Dictionary<KPIType, KPIConfig>();
                foreach (KPIConfig config in kpis.Configs)
                {
                    kpiConfigDictionary.Add(config.Type, config);
                }

                // No table holds daily missions: a lookup finds none.
                dailyMissionDataDictionary = new Dictionary<int, DailyMissionData>();
            }

            {
                // Currency items are keyed by ItemID, as are the fragment, package and special
                // item tables below.
                CurrencyItemContainer assets = DataManager.Instance.Load<CurrencyItemContainer>("Common/CurrencyItems");
                currencyItemDataDictionary = new Dictionary<string, CurrencyItemData>();
                foreach (CurrencyItemData item in assets.CurrencyItems)
                {
                    currencyItemDataDictionary.Add(item.ItemID, item);
                }
            }


            {
                FragmentItemContainer assets = DataManager.Instance.Load<FragmentItemContainer>("Common/FragmentItems");
                fragmentItemDataDictionary = new Dictionary<string, FragmentItemData>();
                foreach (FragmentItemData item in assets.FragmentItems)
                {
                    fragmentItemDataDictionary.Add(item.ItemID, item);
                }
            }

        
            {
                PackageItemContainer sheet = DataManager.Instance.Load<PackageItemContainer>("Common/PackageItemData");
                packageItemDataDictionary = new Dictionary<string, PackageItemData>();
                foreach (PackageItemData item in sheet.PackageItems)
                {
                    packageItemDataDictionary.Add(item.ItemID, item);
                }
            }

            {
                SpecialItemContainer sheet = DataManager.Instance.Load<SpecialItemContainer>("Common/SpecialItemData");
                specialItemDataDictionary = new Dictionary<string, SpecialItemData>();
                foreach (SpecialItemData item in sheet.SpecialItems)
                {
                    specialItemDataDictionary.Add(item.ItemID, item);
                }
            }


            {
                AdvertisementContainer sheet = dm.Load<AdvertisementContainer>("Common/AdvertisementData");
                advertisementItemDictionary = new Dictionary<string, AdvertisementItem>();
                advertisementItemCategoryDictionary = new Dictionary<AdCategory, AdvertisementItem>();

                foreach (AdvertisementItem item in sheet.AdvertisementItems)
                {
                    advertisementItemDictionary.Add(item.ItemID, item);
                    advertisementItemCategoryDictionary.Add(item.Category, item);
                }
            }
            #endregion




            #region IAP
            {
                var sheet = DataManager.Instance.Load<ShopItemContainer>("Common/ShopItems");
                // The container's dictionary is taken as is rather than rebuilt from rows, so no
                // duplicate check happens here.
                shopItemDataDictionary = sheet.ShopItems;

                var data = DataManager.Instance.Load<ProductContainer>("Common/ProductData");
                productDataDictionary = new Dictionary<string, ProductData>();

                foreach (var item in data.Products)
                {
                    // Keyed by productID; duplicates throw like in the other tables.
                    productDataDictionary.Add(item.productID, item);
                }

            }
            #endregion



            #region Farm
            {
                FarmDataContainer assets = DataManager.Instance.Load<FarmDataContainer>("Common/FarmData");
                unlockItems = assets.unlockitems;

                farmSystemDictionary = new Dictionary<FarmSystemType, FarmSystemItemData>();
                speciesDictionary = new Dictionary<SpeciesType, SpeciesItemData>();
                speciesProductDictionary = new Dictionary<SpeciesType, List<SpeciesProductItemData>>();
                sequenceDictionary = new Dictionary<int, SpeciesSequenceItemData>();
                speciesSequenceDictionary = new Dictionary<SpeciesType, List<SpeciesSequenceItemData>>();
                farmSpeciesDictionary = new Dictionary<FarmSystemType, List<SpeciesItemData>>();
                allSpeciesProductDictionary = new Dictionary<string, SpeciesProductItemData>();


                foreach (var item in assets.farmItems)
                {
                    farmSystemDictionary.Add(item.type, item);
                }

                foreach (var item in assets.speciesItems)
                {
                    speciesDictionary.Add(item.type, item);
                    // Creates a farm's list the first time one of its species appears, then
                    // appends. For example, species A and B with farmType X and C with farmType Y
                    // give X mapped to [A, B] and Y mapped to [C].
                    if(!farmSpeciesDictionary.ContainsKey(item.farmType))
                    {
                        List<SpeciesItemData> speciesItemDatas = new List<SpeciesItemData>();
                        farmSpeciesDictionary.Add(item.farmType, speciesItemDatas);
                    }

                    farmSpeciesDictionary[item.farmType].Add(item);
                }

                foreach (var item in assets.speciesProductItems)
                {
                    // Keyed by product id across all species and also grouped per species just
                    // below.
                    allSpeciesProductDictionary.Add(item.id, item);

                    if (!speciesProductDictionary.ContainsKey(item.species))
                    {
                        List<SpeciesProductItemData> list = new List<SpeciesProductItemData>();
                        speciesProductDictionary.Add(item.species, list);
                    }

                    speciesProductDictionary[item.species].Add(item);
                }

                foreach (var item in assets.sequenceItems)
                {
                    // Keyed by id and also grouped by the row's type.
                    sequenceDictionary.Add(item.id, item);

                    if (!speciesSequenceDictionary.ContainsKey(item.type))
                    {
                        List<SpeciesSequenceItemData> list = new List<SpeciesSequenceItemData>();
                        speciesSequenceDictionary.Add(item.type, list);
                    }

                    speciesSequenceDictionary[item.type].Add(item);
                }
            }
            #endregion

            #region Skin
            {
                var assets = DataManager.Instance.Load<SkinDataContainer>("Common/SkinData");
                skinDictionary = new Dictionary<string, FarmSkinItemData>();
                farmSkinDictionary = new Dictionary<FarmSystemType, List<FarmSkinItemData>>();

                foreach (var item in assets.skinItems)
                {
                    skinDictionary.Add(item.id, item);
                }

                foreach (var item in assets.skinCollections)
                {
                    if(!farmSkinDictionary.ContainsKey(item.farmType))
                    {
                        var list = new List<FarmSkinItemData>();
                        farmSkinDictionary.Add(item.farmType, list);
                    }

                    foreach (var skinID in item.skinList)
                    {
                        // The indexer throws KeyNotFoundException when a collection names a skin
                        // missing from skinItems, which is why skinDictionary is filled in the
                        // loop above first.
                        farmSkinDictionary[item.farmType].Add(skinDictionary[skinID]);
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// On a miss TryGetValue leaves ret at default, which is logged as a warning and returned,
        /// so callers get default rather than an exception. The getters down to GetSkinData follow
        /// this pattern.
        /// </summary>
        public CurrencyItemData GetCurrencyItemData(string itemID)
        {
            CurrencyItemData ret;
            if (!currencyItemDataDictionary.TryGetValue(itemID, out ret))
            {
                logger.Warn("Invalid itemID {0}", itemID);
            }
            return ret;
        }


        /// <summary>
        /// Looks in the container's dictionary assigned in LoadData.
        /// </summary>
        public ShopItemData GetShopItemData(string id)
        {
            ShopItemData ret;
            if (!shopItemDataDictionary.TryGetValue(id, out ret))
            {
                logger.Warn("Invalid ShopItem ID {0}", id);
            }
            return ret;
        }

        public FragmentItemData GetFragmentItemData(string itemID)
        {
            FragmentItemData ret;
            if (!fragmentItemDataDictionary.TryGetValue(itemID, out ret))
            {
                logger.Warn("Invalid itemID {0}", itemID);
            }
            return ret;
        }

        public KPIConfig GetKPIConfig(KPIType type)
        {
            KPIConfig data;
            if (!kpiConfigDictionary.TryGetValue(type, out data))
            {
                logger.Warn("Invalid kpi type {0}", type);
            }
            return data;
        }

        public PackageItemData GetPackageItemData(string itemID)
        {
            PackageItemData ret;
            if (!packageItemDataDictionary.TryGetValue(itemID, out ret))
            {
                logger.Warn("Invalid itemID {0}", itemID);
            }
            return ret;
        }

        public SpecialItemData GetSpecialItemData(string itemID)
        {
            SpecialItemData ret;
            if (!specialItemDataDictionary.TryGetValue(itemID, out ret))
            {
                logger.Warn("Invalid itemID {0}", itemID);
            }
            return ret;
        }

        /// <summary>
        /// Returns the single item registered for that category.
        /// </summary>
        public AdvertisementItem GetAdvertisementItemData(AdCategory category)
        {
            AdvertisementItem ret;
            if (!advertisementItemCategoryDictionary.TryGetValue(category, out ret))
            {
                logger.Warn("Invalid AdCategory {0}", category);
            }
            return ret;
        }

        public AdvertisementItem GetAdvertisementItemData(string itemID)
        {
            AdvertisementItem ret;
            if (!advertisementItemDictionary.TryGetValue(itemID, out ret))
            {
                logger.Warn("Invalid itemID {0}", itemID);
            }
            return ret;
        }

        public ProductData GetProductData(string productID)
        {
            ProductData ret;
            if(!productDataDictionary.TryGetValue(productID, out ret))
            {
                logger.Warn("Invalid product ID {0}", productID);
            }
            return ret;
        }

        /// <summary>
        /// LoadData leaves this dictionary empty, so after it a call warns and returns default.
        /// </summary>
        public DailyMissionData GetDailyMissionData(int missionID)
        {
            DailyMissionData ret;
            if (!dailyMissionDataDictionary.TryGetValue(missionID, out ret))
            {
                logger.Warn("Invalid mission ID {0}", missionID);
            }
            return ret;
        }

        public FarmSkinItemData GetSkinData(string id)
        {
            FarmSkinItemData ret;
            if (!skinDictionary.TryGetValue(id, out ret))
            {
                logger.Warn("Invalid ID {0}", id);
            }
            return ret;
        }

        /// <summary>
        /// Returns the stored list itself on a hit, so changes made by the caller change the table.
        /// A miss warns and returns a new empty list.
        /// </summary>
        public List<FarmSkinItemData> GetFarmSkinData(FarmSystemType farm)
        {
            List<FarmSkinItemData> ret = new List<FarmSkinItemData>();
            if (!farmSkinDictionary.TryGetValue(farm, out ret))
            {
                logger.Warn("Invalid ID {0}", farm);
                ret = new List<FarmSkinItemData>();
            }
            return ret;
        }

        /// <summary>
        /// Clamps count to the number of unlock items, asks RandomUtility for that many indices
        /// between 0 and Count - 1, then maps each index to its item. For example, with 5 items and
        /// count 8, count becomes 5 and the call passes 0, 4 and 5.
        /// </summary>
        public List<UnlockItem> GetRandomUnlockItems(int count)
        {
            count = count > unlockItems.Count ? unlockItems.Count : count;
            List<int> index = RandomUtility.RandomList(0, unlockItems.Count - 1, count);
            List<UnlockItem> ret = new List<UnlockItem>();
            foreach (var item in index)
            {
                ret.Add(unlockItems[item]);
            }
            return ret;
        }

        /// <summary>
        /// Returns null on a miss without logging.
        /// </summary>
        public SpeciesSequenceItemData GetSequence(int id)
        {
            if (sequenceDictionary.ContainsKey(id))
            {
                return sequenceDictionary[id];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Misses in the farm tables are logged as errors rather than warnings.
        /// </summary>
        public FarmSystemItemData GetFarmSystemData(FarmSystemType type)
        {
            FarmSystemItemData ret;
            if (!farmSystemDictionary.TryGetValue(type, out ret))
            {
                logger.Error("Invalid FarmSystemType {0}", type);
            }
            return ret;
        }

        /// <summary>
        /// Returns null after logging on a miss, unlike GetSpeciesProduct by species.
        /// </summary>
        public List<SpeciesSequenceItemData> GetSpeciesSequence(SpeciesType speciesType)
        {
            List<SpeciesSequenceItemData> list;
            if (!speciesSequenceDictionary.TryGetValue(speciesType, out list))
            {
                logger.Error("Invalid SpeciesType {0}", speciesType);
            }

            return list;
        }

        /// <summary>
        /// Returns the stored list on a hit, shared with the table. A miss returns a new empty list
        /// without logging.
        /// </summary>
        public List<SpeciesProductItemData> GetSpeciesProduct(SpeciesType speciesType)
        {
            List<SpeciesProductItemData> list = new List<SpeciesProductItemData> ();

            if (speciesProductDictionary.ContainsKey(speciesType))
            {
                return speciesProductDictionary[speciesType];
            }

            return list;
        }

        /// <summary>
        /// Looks across all species by product id; a miss logs an error and returns default.
        /// </summary>
        public SpeciesProductItemData GetSpeciesProduct(string id)
        {
            SpeciesProductItemData item;
            if (!allSpeciesProductDictionary.TryGetValue(id, out item))
            {
                logger.Error("Invalid id {0}", id);
            }

            return item;
        }

        /// <summary>
        /// A miss logs an error and returns default.
        /// </summary>
        public SpeciesItemData GetSpeciesItemData(SpeciesType speciesType)
        {
            SpeciesItemData ret;
            if (!speciesDictionary.TryGetValue(speciesType, out ret))
            {
                logger.Error("Invalid Species Type {0}", speciesType);
            }
            return ret;
        }

        /// <summary>
        /// Returns the stored list, shared with the table, or null after logging an error.
        /// </summary>
        public List<SpeciesItemData> GetSpeciesItemData(FarmSystemType farmType)
        {
            List<SpeciesItemData> ret;
            if (!farmSpeciesDictionary.TryGetValue(farmType, out ret))
            {
                logger.Error("Invalid farm Type {0}", farmType);
            }
            return ret;
        }

        /// <summary>
        /// Holds the single instance created by the static field initializer; Init must still be
        /// called before the getters are used.
        /// </summary>
        private class Nested
        {
            internal static readonly GameDataSet instance = new GameDataSet();
        }
    }
}
