/*
 * Runs a staged egg-laying sequence over the HenHouseItemModel children of layEggsContent. Each
 * ClickCommand picks the item nearest a guide hand, points the shared fly target at it and fires a
 * fly event. Setting NestFlyComplete or HenFlyComplete to true then advances that item's nest
 * state and the nest or hen counter. The stage moves from Initial to Ready once enough nests are
 * prepared, and from Ready to CanGo once every hen is placed. PlayMusicCommond then moves it to
 * Lying and arms a LayEggCommand on each occupied item, and taking the last egg ends in Finish.
 */
using Gravity.DataBinding;
using Gravity.Farm;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class LayEggsViewModel : BindableMonoBehaviour
{
    private const string sourceName = "LayEggsViewModel";

    public Transform layEggsContent;

    /// <summary>
    /// Hens still to place: starts at henTotalCount and drops by one per completed hen flight, and
    /// SelecHenNest only acts while it is above zero.
    /// </summary>
    private int henNum;
    /// <summary>
    /// Nests prepared so far; it is compared with henNum to leave the Initial stage.
    /// </summary>
    private int nestNum;
    private int henTotalCount;

    /// <summary>
    /// Occupied items still waiting for their egg during the Lying stage: set in PlayMusicComplete
    /// and counted down by each LayEggCommand.
    /// </summary>
    private int eggs;

    private ObservableList<HenHouseItemModel> henHouseItemModelList;
    /// <summary>
    /// Item chosen by the last SelecHenNest call. The fly-complete handlers change its state, so a
    /// selection must come before they run.
    /// </summary>
    private HenHouseItemModel selectHenHouseItemModel;

    // The guide hands are scene objects set in the inspector: nothing else assigns them.
    public RectTransform HenHandRecTransform;
    public RectTransform NestHandRecTransform;

    #region Command

    public ICommand ClickCommand { get; private set; }

    public ICommand PlayMusicCommond { get; private set; }

    #endregion


    #region Event

    private BooleanEvent henFlyEvent = new BooleanEvent();
    public BooleanEvent HenFlyEvent
    {
        get { return henFlyEvent; }
        set { SetProperty(ref henFlyEvent, value); }
    }

    private BooleanEvent nestFlyEvent = new BooleanEvent();
    public BooleanEvent NestFlyEvent
    {
        get { return nestFlyEvent; }
        set { SetProperty(ref nestFlyEvent, value); }
    }

    private bool nestFlyComplete;
    public bool NestFlyComplete
    {
        get { return nestFlyComplete; }
        // The completion handler runs before SetProperty and on every true assignment, even when
        // the value is already true, so each true counts one more prepared nest.
        set
        {
            if (value)
            {
                OnHouseItemNestComplete();
            }
            SetProperty(ref nestFlyComplete, value);

        }
    }

    private bool henFlyComplete;
    public bool HenFlyComplete
    {
        get { return henFlyComplete; }
        set
        {
            if (value)
            {
                OnHouseItemHenComplete();
            }
            SetProperty(ref henFlyComplete, value);

        }
    }

    #endregion

    public enum LayEggStage
    {
        Initial,
        Ready,
        CanGo,
        Lying,
        Finish
    }

    private LayEggStage curLayEggStage;
    public LayEggStage CurLayEggStage
    {
        get
        {
            return curLayEggStage;
        }
        set
        {
            SetProperty(ref curLayEggStage, value);
        }
    }

    /// <summary>
    /// Shared target from UIItemFlyManager; SelecHenNest overwrites its targetTransform with the
    /// chosen nest or hen parent before each fly event.
    /// </summary>
    private UIItemFlyManager.RewardTargetConfig flyTargetConfig;

    private IEnumerator Start()
    {
        HenHouseItemModel[] curhenHouseItems = layEggsContent.GetComponentsInChildren<HenHouseItemModel>();

        henHouseItemModelList = new ObservableList<HenHouseItemModel>(curhenHouseItems);


        // Commands and the Initial stage are set before AddSource, so the source is registered
        // with them already in place.
        ClickCommand = new RelayCommand(
        () =>
        {
            SelecHenNest();
        });

        PlayMusicCommond = new RelayCommand(
        () =>
        {
            Debug.LogError("play music");
            PlayMusicComplete();
        });

        SetNumLayEggHen();
        CurLayEggStage = LayEggStage.Initial;
        BindingManager.Instance.AddSource(this, sourceName);

        flyTargetConfig = UIItemFlyManager.Instance.GetTarget(UIItemFlyManager.TargetType.LayEgg);
        // If the LayEgg target is not yet available, waits half a real-time second and tries
        // exactly once more.
        if (flyTargetConfig == null)
        {
            yield return new WaitForRealSeconds(0.5f);
            flyTargetConfig = UIItemFlyManager.Instance.GetTarget(UIItemFlyManager.TargetType.LayEgg);
        }

    }

    /// <summary>
    /// With the default of 4, henTotalCount and henNum become 4 and eggs becomes 0, so four nests
    /// and four hens are needed.
    /// </summary>
    private void SetNumLayEggHen(int num = 4)
    {
        henTotalCount = num;
        henNum = henTotalCount;
        eggs = 0;
    }

    private void SelecHenNest()
    {
        if (henNum > 0)
        {
            if (curLayEggStage == LayEggStage.Initial)
            {

                // The nest hand's position picks the nearest Empty item; the hand stays hidden
                // until OnHouseItemNestComplete shows it again.
                Vector3 cur = NestHandRecTransform.position;

                selectHenHouseItemModel = CheckHenNest(cur, NestType.Empty);
                if (selectHenHouseItemModel == null)
                {
                    Debug.LogError("selectHenHouseItemModel is null");
                    return;
                }

                flyTargetConfig.targetTransform = selectHenHouseItemModel.nestParent;
                NestHandRecTransform.gameObject.SetActive(false);
                NestFlyEvent.Invoke(true);

            }
            else if (CurLayEggStage == LayEggStage.Ready)
            {
                Vector3 cur = HenHandRecTransform.position;

                selectHenHouseItemModel = CheckHenNest(cur, NestType.Prepared);
                if (selectHenHouseItemModel == null)
                {
                    Debug.LogError("selectHenHouseItemModel is null");
                    return;
                }

                flyTargetConfig.targetTransform = selectHenHouseItemModel.henParent;
                HenHandRecTransform.gameObject.SetActive(false);
                HenFlyEvent.Invoke(true);
            }
        }
        else
        {
            Debug.LogError("more than num");
        }
    }

    private void OnHouseItemNestComplete()
    {
        NestHandRecTransform.localPosition = Vector2.zero;
        NestHandRecTransform.gameObject.SetActive(true);


        selectHenHouseItemModel.SetCurItemNestType(NestType.Prepared);
        nestNum++;
        // Example with henNum 4: the fourth completed nest makes nestNum 4, which meets henNum and
        // switches to Ready.
        if (nestNum >= henNum)
        {
            CurLayEggStage = LayEggStage.Ready;
        }
    }

    private void OnHouseItemHenComplete()
    {

        // The hand goes back to its parent's origin and is shown again for the next hen.
        HenHandRecTransform.localPosition = Vector2.zero;
        HenHandRecTransform.gameObject.SetActive(true);

        selectHenHouseItemModel.SetCurItemNestType(NestType.Occupy);
        henNum--;
        // Example: henNum goes 4, 3, 2, 1, 0 over four hen flights, and the last one moves the
        // stage to CanGo.
        if (henNum <= 0)
        {
            CurLayEggStage = LayEggStage.CanGo;
        }

    }

    //侯选
    private HenHouseItemModel CheckHenNest(Vector2 originPos, NestType itemType)
    {
        // Keeps only items in the requested nest state, returns null when none match, and
        // otherwise returns the one nearest originPos by squared x/y distance; the Vector3 passed
        // in loses its z when converted to Vector2.
        var candidateItems = new List<HenHouseItemModel>();
        foreach (var item in henHouseItemModelList)
        {
            if (item.CurItemNestType == itemType)
            {
                candidateItems.Add(item);
            }
        }

        if (candidateItems.Count == 0)
            return null;

        // The comparer never returns 0, which still puts the closest item first. Example: from
        // origin (0,0), an item at (1,1) with squared distance 2 sorts before one at (3,4) with
        // 25.
        candidateItems.Sort(
        (HenHouseItemModel a, HenHouseItemModel b) =>
        {

            Vector2 positionA = new Vector2(a.transform.position.x, a.transform.position.y);
            Vector2 positionB = new Vector2(b.transform.position.x, b.transform.position.y);

            if ((originPos - positionA).sqrMagnitude > (originPos - positionB).sqrMagnitude)
            {
                return 1;
            }
            return -1;
        });

        return candidateItems[0];
    }


    private void PlayMusicComplete()
    {
        CurLayEggStage = LayEggStage.Lying;

        // Example: four Occupy items set eggs to 4, and only the fourth LayEggCommand run brings
        // it to 0 and calls GainEggs.
        foreach (var item in henHouseItemModelList)
        {
            if (item.CurItemNestType == NestType.Occupy)
            {
                eggs++;

                item.LayEggCommand = new RelayCommand(
                    () =>
                    {
                        eggs--;
                        item.SetCurItemNestType(NestType.HasEgg);
                        if (eggs == 0)
                        {
                            GainEggs();
                        }
                    },
                    () =>
                    {
                        // Can-execute is true only while the item is still Occupy, so once its egg
                        // is taken and it becomes HasEgg the command is disabled.
                        return item.CurItemNestType == NestType.Occupy;
                    }
                    );

            }
        }
    }

    private void GainEggs()
    {
        // Every HasEgg item becomes Finish before the stage itself is set to Finish.
        foreach (var item in henHouseItemModelList)
        {
            if (item.CurItemNestType == NestType.HasEgg)
            {
                item.SetCurItemNestType(NestType.Finish);

            }
        }
        CurLayEggStage = LayEggStage.Finish;
    }


    private void OnDestroy()
    {
        // Unregisters the source added in Start.
        BindingManager.Instance.RemoveSource(this);
    }
}
