/*
 * Registers itself with the BindingManager under a fixed name, so data contexts that ask for that
 * name bind to it, and leaves the registry again when destroyed. Instance returns the object set
 * in Awake, or falls back to a scene search when none is set. FlyGold makes a copy of the gold fly
 * item and sends it from a given position to the gold target that the fly manager reports.
 */
using Gravity.DataBinding;
using UnityEngine;

/// <summary>
/// The farm shop's view model: counts shop entries for the tutorial and flies the gold a customer
/// pays to the gold counter.
/// </summary>
public class FarmShopViewModel : BindableMonoBehaviour
{
    /// <summary>
    /// Data contexts put this name in their sourceName to receive this view model.
    /// </summary>
    const string sourceName = "FarmShopViewModel";

    public UIFlyItem goldFlyItem;
    public Transform flyContent;

    private static FarmShopViewModel instance;
    public static FarmShopViewModel Instance
    {
        get
        {
            // Unity's overloaded bool test treats a destroyed component as missing, so a stale
            // reference also leads to a new search.
            if (!instance) instance = FindObjectOfType<FarmShopViewModel>();
            return instance;
        }
    }

    private int t_EnterShop;
    public int T_EnterShop { get { return t_EnterShop; } set { SetProperty(ref t_EnterShop, value); } }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Adding the source hands it at once to every registered data context with the same
        // sourceName.
        BindingManager.Instance.AddSource(this, sourceName);
    }

    void OnDestroy()
    {
        instance = null;
        // Removing the source clears it from each context still holding it, so their bindings stop
        // reading this destroyed object.
        BindingManager.Instance.RemoveSource(this);
    }

    public void FlyGold(Vector3 position)
    {
        var target = UIItemFlyManager.Instance.GetTarget(UIItemFlyManager.TargetType.Gold);
        // Nothing flies when the prefab, the gold target or its transform is missing.
        if (goldFlyItem == null || target == null || target.targetTransform == null)
        {
            return;
        }
        // The copy is parented to flyContent when that is set, otherwise to this object.
        var item = Instantiate(goldFlyItem, flyContent ? flyContent : transform);
        item.gameObject.SetActive(true);
        item.StartFlyingFromUI2UI(position, target.targetTransform.position, null);
    }
}
