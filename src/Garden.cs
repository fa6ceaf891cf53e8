/*
 * Drives one fruit-tree plot: its growth animation, the care action it currently asks for, pest
 * invasions and the harvest. Growth comes from NestState.CurrentState, which selects Spine
 * animations through a table built in Awake. CurrentAction decides the stage shown, the hint
 * raised and what DoCurrentAction does. Update waits StateDuration seconds after the last growth
 * step, then HintAction enables the action and raises FruiterManager counters or starts an
 * invasion. Care tools report back through TakeCareAniComplete, pest kills through KillInSpect and
 * KillSpider, and Refresh replays the growth transition and, on the Detroy action, launches the
 * fruit toward the basket.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Gravity.Farm;
using Spine;
using Spine.Unity;
using UnityEngine;

public class Garden : Species
{
    public enum PestType
    {
        None,
        Caterpillar,
        Spider,
    }
    [Serializable]
    public struct TreeAni
    {
        public SpeciesType speciesType;
        public SkeletonDataAsset skeletonDataAsset;
    }
    /// <summary>
    /// The enum order is the index into treeAnimationName. Growth state n uses value 2n-2 for its
    /// transition and 2n-1 for its idle loop.
    /// </summary>
    public enum TreeAniState
    {
        Seed,
        SeedIdle,
        Sprout,
        SproutIdle,
        GrowUp,
        AdultIdle,
        Bloom,
        BloomIdle,
        Mature,
        MatureIdle,
    }

    public enum GardenStage
    {
        Seed,
        TakeCare,
        Invaded,
        Gain,
        Destroy,
    }

    public enum TakeCareAni
    {
        None,
        Water,
        Sun,
        Shovel,
        Fertilization,
    }

    /// <summary>
    /// Overwritten from StateDuration on each Update before it is compared.
    /// </summary>
    private float durTime = 5;
    public const string ActionTimeKey = "ActionTime";
    /// <summary>
    /// Set in InitState to ActionTimeKey followed by ID.
    /// </summary>
    public string CurActionTimeKey;

    #region Tree Ani Names

    [SpineAnimation]
    public string[] treeAnimationName;

    #endregion
    public Caterpillar[] caterpillars;
    public Spider[] spiders;

    DateTime startTime;

    /// <summary>
    /// 树木父节点
    /// </summary>
    public RectTransform treeTransform;

    private SkeletonAnimator treeSkeletonAnimator;

    /// <summary>
    /// 果实父节点
    /// </summary>
    public RectTransform fruitTransform;

    public Spine.AnimationState treeAnimationState;
    private Dictionary<TreeAniState, string> aniStateTable;
    public SkeletonGraphic[] treeGraphic;

    private PestType curPestType;

    public PestType CurPestType
    {
        get { return curPestType; }
        set { SetProperty(ref curPestType,value); }
    }
    private GardenStage curGardenStage;

    public GardenStage CurGardenStage
    {
        get { return curGardenStage; }
        set { SetProperty(ref curGardenStage, value); }
    }

    public SpeciesType CurSpeciesType
    {
        get { return NestState.SpeciesType; }
    }

    private TakeCareAni curTakeCareAni;

    public TakeCareAni CurTakeCareAni
    {
        get { return curTakeCareAni; }
        set { SetProperty(ref curTakeCareAni, value); }
    }
    private bool isShowFruit;

    public bool IsShowFruit
    {
        get { return isShowFruit; }
        set { SetProperty(ref isShowFruit, value); }
    }

    /// <summary>
    /// Returns the small icon of the first product, or "mango" when there is no product data.
    /// </summary>
    public string FruitIcon
    {
        get
        {
            if (ProductData.Count > 0)
            {
                return ProductData[0].smallIcon;
            }

            return "mango";
        }
    }

    /// <summary>
    /// Returns the large icon of the first product entry; MoveFruit hands it to the manager as the
    /// flying fruit image.
    /// </summary>
    public string GainFruitIcon
    {
        get
        {
            return ProductData[0].icon;
        }
    }

    private int claimComplete;

    public int ClaimComplete
    {
        get { return claimComplete; }
        set { SetProperty(ref claimComplete,value); }
    }
    void Awake()
    {
        // Element i of treeAnimationName becomes the name for TreeAniState i, so the inspector
        // order must follow the enum. A state beyond the array length has no entry, and looking it
        // up throws KeyNotFoundException.
        aniStateTable = new Dictionary<TreeAniState, string>();
        for (int i = 0; i < treeAnimationName.Length; i++)
        {
            aniStateTable.Add((TreeAniState)i, treeAnimationName[i]);
        }
    }

    void Update()
    {
        // Hints are timed only for growth states 1 to 4 and only while the action is not yet
        // enabled. Once HintAction sets CanDoAction, this stops calling it.
        if (NestState.CurrentState>0&& NestState.CurrentState < 5)
        {
            if (!CanDoAction)
            {
                durTime = StateDuration;
                if ((DateTime.Now - startTime).TotalSeconds > durTime)
                {
                    // While an invasion is on screen, only a garden whose own action is Invade may
                    // raise its hint; the other plots keep waiting.
                    if (FruiterManager.Instance.IsShowInvade)
                    {
                        if (CurrentAction == SpeciesAction.Invade)
                        {
                            HintAction();
                        }
                    }
                    else
                    {
                        HintAction();
                    }
                }
            }
        }
    }

    void HintAction()
    {
        // A Claim enables the action only after 1 s, while every other action enables it at once.
        if (CurrentAction == SpeciesAction.Claim)
        {
            CanDoAction = false;
            FarmHelper.DelayCallBack(()=> { CanDoAction = true; }, 1.0f);
        }
        else
        {
            CanDoAction = true;
        }

        switch (CurrentAction)
        {
            case SpeciesAction.Water:
                EnableActionHint = true;
                FruiterManager.Instance.WaterTrigger++;
                break;
            case SpeciesAction.Sunshine:
                EnableActionHint = true;
                FruiterManager.Instance.SunTrigger++;
                break;
            case SpeciesAction.Food:
                EnableActionHint = true;
                FruiterManager.Instance.FoodTrigger++;
                break;
            // The pests reset here follow the manager's pest type as it stands before ShowInvade,
            // which may switch it. The garden then copies the type ShowInvade settled on.
            case SpeciesAction.Invade:
                EnableActionHint = false;
                if (FruiterManager.Instance.CurPestType == PestType.Spider)
                {
                    foreach (var t in spiders)
                    {
                        t.ResetPositionAndData(); 
                    }
                }
                if (FruiterManager.Instance.CurPestType == PestType.Caterpillar)
                {
                    foreach (var t in caterpillars)
                    {
                        t.ResetPositionAndData();  
                    }
                }
                CurGardenStage = Garden.GardenStage.Invaded;

                FruiterManager.Instance.ShowInvade();
                CurPestType = FruiterManager.Instance.CurPestType;
                break;
            case SpeciesAction.Claim:
                // Raises change notices for both icon properties, so bound fruit images refresh
                // before the claim hint shows.
                NotifyPropertyChanged("GainFruitIcon");
                NotifyPropertyChanged("FruitIcon");
                EnableActionHint = true;
                break;
            case SpeciesAction.Detroy:
                break;
            case SpeciesAction.Rest:
                break;
            case SpeciesAction.Clean:
                break;
        }
    }

    /// <summary>
    /// The order matters: stage and flags come first, then HideInvade, which checks each species'
    /// CanDoAction, then the tree animation.
    /// </summary>
    private void Init()
    {
        ShowCurAction();
        FruiterManager.Instance.HideInvade();
        PlayInitAni();
    }

    private void PlayInitAni()
    {
        // The idle animation follows the state: state 1 plays value 1 (SeedIdle), state 3 plays 5
        // (AdultIdle), state 5 plays 9 (MatureIdle). The graphic index follows the species: 0
        // mango, 1 banana, 2 coconut; any other species leaves treeAnimationState unchanged.
        if (NestState.CurrentState>0&&NestState.CurrentState < 6)
        {
            NotifyPropertyChanged("CurSpeciesType");
            if (NestState.SpeciesType == SpeciesType.MangoTree)
            {
                treeAnimationState = treeGraphic[0].AnimationState;
            }
            else if (NestState.SpeciesType == SpeciesType.BananaTree)
            {
                treeAnimationState = treeGraphic[1].AnimationState;
            }
            else if (NestState.SpeciesType == SpeciesType.CoconutTree)
            {
                treeAnimationState = treeGraphic[2].AnimationState;
            }

            SetAnimation((TreeAniState) (NestState.CurrentState*2-1));
            // startTime anchors the hint delay measured in Update.
            startTime = DateTime.Now;
        }
    }

    private void ShowCurAction()
    {
        // Every displayed action begins disabled; HintAction, or the Detroy case below, enables it
        // again.
        if (CanDoAction)
        {
            CanDoAction = false;
        }

        IsShowFruit = false;

        switch (CurrentAction)
        {
            case SpeciesAction.ChooseSpecies:
                CurGardenStage = Garden.GardenStage.Seed;
                break;
            case SpeciesAction.Water:
                CurGardenStage = Garden.GardenStage.TakeCare;
                break;
            case SpeciesAction.Sunshine:
                CurGardenStage = Garden.GardenStage.TakeCare;
                break;
            case SpeciesAction.Food:
                CurGardenStage = Garden.GardenStage.TakeCare;
                break;
            case SpeciesAction.Invade:
                CurGardenStage = Garden.GardenStage.Invaded;
                break;
            case SpeciesAction.Claim:
                HintAction();
                // fruitTransform returns to its parent's origin, so a later MoveFruit jumps from
                // the tree.
                fruitTransform.localPosition = Vector3.zero;
                CurGardenStage = Garden.GardenStage.Gain;
                break;
            case SpeciesAction.Detroy:
                CurGardenStage = Garden.GardenStage.Destroy;
                // Detroy needs no waiting, so its hint and action are enabled immediately.
                EnableActionHint = true;
                CanDoAction = true;
                break;
            case SpeciesAction.Rest:
           
                break;
            case SpeciesAction.Clean:
                
                break;

        }
    }

    public void KillInSpect()
    {
        // Completes only once every caterpillar is dead; with an empty array it completes at once.
        foreach (var c in caterpillars)
        {
            if (c.isDie == false)
            {
                return;
            }
        }

        CurPestType = PestType.None;
        CompleteCurrentAction();
    }

    public void KillSpider()
    {
        // Completes only once every spider is dead; with an empty array it completes at once.
        foreach (var c in spiders)
        {
            if (c.isDie == false)
            {
                return;
            }
        }

        CurPestType = PestType.None;
        CompleteCurrentAction();
    }

    public override void InitState()
    {
        // For an ID of 3 the key becomes "ActionTime3". Only an unlocked garden runs Init.
        CurActionTimeKey = ActionTimeKey + ID;
        if (IsUnlock)
        {
            Init();
        }
    }

    public override void DoCurrentAction()
    {
        base.DoCurrentAction();
        EnableActionHint = false;

        // CurTakeCareAni names the tool animation that may complete this action.
        // FruitAniToolControl passes its own type to TakeCareAniComplete, which completes only on
        // a match. ChooseSpecies completes immediately, and Invade completes through the kill
        // methods.
        CurTakeCareAni = TakeCareAni.None;
        switch (CurrentAction)
        {
            case SpeciesAction.ChooseSpecies:
                CompleteCurrentAction();
                break;
            case SpeciesAction.Water:
                CurTakeCareAni = TakeCareAni.Water;
                FruiterManager.Instance.WaterComplete++;
                break;
            case SpeciesAction.Sunshine:
                CurTakeCareAni = TakeCareAni.Sun;
                FruiterManager.Instance.SunComplete++;
                break;
            case SpeciesAction.Food:
                CurTakeCareAni = TakeCareAni.Fertilization;
                FruiterManager.Instance.FoodComplete++;
                break;
            case SpeciesAction.Detroy:
                CurTakeCareAni = TakeCareAni.Shovel;           
                break;
            case SpeciesAction.Invade:
                
                break;
            case SpeciesAction.Claim:
                
                break;
            case SpeciesAction.Rest:
                
                break;
            case SpeciesAction.Clean:
                
                break;
        }
    }

    public void MoveFruit()
    {
        // The icon and species are handed to the manager before the jump; HideBasket later reads
        // CurGainSpeciesType to pick the doubling reward.
        FruiterManager.Instance.basketMove.ResetPosAndScale();
        NotifyPropertyChanged("GainFruitIcon");
        FruiterManager.Instance.CurFruitImgName = GainFruitIcon;
        FruiterManager.Instance.CurGainSpeciesType = CurSpeciesType;
        IsShowFruit = true;
        // Jumps the fruit to the basket's world position with jump power 5, one jump, over 1 s. On
        // completion the fruit hides and the basket starts with a species sound, or null for any
        // other species.
        fruitTransform.DOJump(FruiterManager.Instance.basketMove.transform.position, 5.0f, 1, 1.0f).OnComplete(
            () =>
            {
                IsShowFruit = false;
                string audioName=null;
                if (CurSpeciesType == SpeciesType.BananaTree)
                {
                    audioName = "GainBanana";
                }
                else if (CurSpeciesType == SpeciesType.CoconutTree)
                {
                    audioName = "GainCoco";
                }
                else if (CurSpeciesType == SpeciesType.MangoTree)
                {
                    audioName = "GainMango";
                }
                FruiterManager.Instance.StartShowBasket(audioName);
            });
    }

    public override void OnSelectSpecies(SpeciesType speciesType)
    {
       
    }


    #region Event Callbacks

    public override void Refresh()
    {
        // Enters the action's process state and clears the tool animation, then drops the pest
        // tools if no invader can act, then shows the new stage.
        Process.EnterState(CurrentAction);
        CurTakeCareAni = TakeCareAni.None;

        FruiterManager.Instance.HideInvade();
        ShowCurAction();

        // The harvest plays when the action reaches Detroy: the basket is shown, ClaimComplete
        // rises, the gain sound plays and the fruit jumps.
        if (CurrentAction == SpeciesAction.Detroy)
        {
            FruiterManager.Instance.ShowBasket();

            ClaimComplete++;
            FruiterManager.Instance.PlayAudio("Gain");
            MoveFruit();
        }

        PlayRefreshAni();
    }

    private void PlayRefreshAni()
    {
        // Only growth state 1 picks the skeleton for the species; later states reuse the
        // treeAnimationState chosen earlier.
        if (NestState.CurrentState == 1)
        {
            NotifyPropertyChanged("CurSpeciesType");
            if (NestState.SpeciesType == SpeciesType.MangoTree)
            {
                treeAnimationState = treeGraphic[0].AnimationState;
            }
            else if (NestState.SpeciesType == SpeciesType.BananaTree)
            {

                treeAnimationState = treeGraphic[1].AnimationState;
            }
            else if (NestState.SpeciesType == SpeciesType.CoconutTree)
            {

                treeAnimationState = treeGraphic[2].AnimationState;
            }
        }

        if (NestState.CurrentState >0 && NestState.CurrentState <6)
        {
            // Plays the transition, then queues the idle loop; for example, state 2 plays Sprout
            // (2) then SproutIdle (3). startTime resets only below state 5, the range Update
            // times.
            SetAnimation((TreeAniState)(NestState.CurrentState*2 - 2));
            AddAnimation((TreeAniState)(NestState.CurrentState * 2 - 1));
            if (NestState.CurrentState<5)
            {
                startTime = DateTime.Now;
            }  
            FruiterManager.Instance.PlayAudio("GrowUp");
        }
        // State 6 clears the tree and queues the non-looping "Kong" animation.
        if (NestState.CurrentState == 6)
        {
            SetEmptyAnimation();
        }
    }

    public override void OnUnlock()
    {
        base.OnUnlock();
        EnableActionHint = false;
    }


    private void CheckTimeIsOver()
    {
       
    }

    #endregion

    #region Public Methods
    public void TakeCareAniComplete(TakeCareAni takeCareAni)
    {
        // Reports from tools whose type no longer matches the current care are ignored, such as
        // one still finishing after the action changed.
        if (CurTakeCareAni == takeCareAni)
        {
            CompleteCurrentAction();
        }
    }
    #endregion



    #region Animation Controll
    void SetAnimation(TreeAniState namekey)
    {
        // ClearTracks drops any queued entries, so the looping animation starts at once.
        treeAnimationState.ClearTracks();
        treeAnimationState.SetAnimation(0, aniStateTable[namekey], true);
    }

    void AddAnimation(TreeAniState namekey)
    {
        treeAnimationState.AddAnimation(0, aniStateTable[namekey], true, 0);
    }

    void SetEmptyAnimation()
    {
        treeAnimationState.ClearTracks();
        treeAnimationState.AddAnimation(0, "Kong", false, 0);
    }
    #endregion
    /// <summary>
    /// Unlike FruiterManager.PlayAudio, this plays whatever the screen state is, and the sound is
    /// not recorded for stopping.
    /// </summary>
    private void PlayAudio(string audioName)
    {

        GameAudioManager.SingleAudio(audioName);
    }

}
