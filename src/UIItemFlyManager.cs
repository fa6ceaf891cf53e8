using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Knows where flying reward icons go: one target per TargetType, set in the inspector or taken
/// over by a view model (LayEggsViewModel moves its target), and the fly items of the scene.
/// </summary>
public class UIItemFlyManager : MonoBehaviour
{
    public enum TargetType
    {
        Gold,
        LayEgg,
    }

    [Serializable]
    public class RewardTargetConfig
    {
        public TargetType targetType;
        public Transform targetTransform;
    }

    public List<RewardTargetConfig> targetConfigs = new List<RewardTargetConfig>();

    private readonly List<GameObject> flyItems = new List<GameObject>();

    private static UIItemFlyManager instance;
    public static UIItemFlyManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<UIItemFlyManager>();
                if (instance == null)
                {
                    instance = new GameObject("UIItemFlyManager").AddComponent<UIItemFlyManager>();
                }
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void RegisterFlyItem(GameObject item)
    {
        flyItems.RemoveAll(x => !x);
        if (!flyItems.Contains(item))
        {
            flyItems.Add(item);
        }
    }

    /// <summary>
    /// The target of that type, or null when none is set.
    /// </summary>
    public RewardTargetConfig GetTarget(TargetType type)
    {
        return targetConfigs.Find(x => x != null && x.targetType == type);
    }
}
