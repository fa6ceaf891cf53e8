/*
 * Holds the fruit farm's shared UI state, all set through SetProperty: the current pest, which
 * panels and tools are shown, the harvested fruit, and trigger/complete counters that Garden
 * instances raise. Gardens reach it through the lazily found Instance. ShowInvade and HideInvade
 * slide the pest-removal tools in and out. ShowBasket, StartShowBasket and HideBasket run the
 * harvest basket, and HideBasket may offer a reward-video doubling dialog. PlayAudio records each
 * sound it starts, so entering the shop screen, registered in Regist, can stop them all.
 */
using System.Collections.Generic;
using Gravity.Farm;
using UnityEngine;

public class FruiterManager : FarmManager
{
    public enum GainFruitType
    {
        Mongo,
        Coconut,
        Banana,
    }
    private GainFruitType curGainFruitType;

    public GainFruitType CurGainFruitType
    {
        get { return curGainFruitType; }
        set { SetProperty(ref curGainFruitType, value);}
    }

    private Garden.PestType curPestType;

    public Garden.PestType CurPestType
    {
        get { return curPestType; }
        set { SetProperty(ref curPestType,value); }
    } 
    #region Properties
    private static FruiterManager instance;

    /// <summary>
    /// Found once with FindObjectOfType and cached; it stays null while no FruiterManager is in the
    /// scene, so the search repeats on the next access.
    /// </summary>
    public static FruiterManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(FruiterManager)) as FruiterManager;
            }
            return instance;
        }
    }

    private bool isShowInvade;

    public bool IsShowInvade
    {
        get { return isShowInvade; }
        set { SetProperty(ref isShowInvade, value); }
    }

    private bool isShowGain;

    public bool IsShowGain
    {
        get { return isShowGain; }
        set { SetProperty(ref isShowGain, value); }
    }

    private bool isHideTool;

    public bool IsHideTool
    {
        get { return isHideTool; }
        set { SetProperty(ref isHideTool, value); }
    }

    private string curFruitImgName;

    public string CurFruitImgName
    {
        get { return curFruitImgName; }
        set { SetProperty(ref curFruitImgName, value); }
    }

    public SpeciesType CurGainSpeciesType;
    #endregion
    #region

    public ClampControl ClampControl;

    public KillSpiderControl KillSpiderControl;

    public RectTransform ClampTransform;
    public RectTransform KillTransform;
    public RectTransform BottleTransform;

    public Drag ClampDrag;
    public Drag KillDrag;

    /// <summary>
    /// Pairs a resting transform with an on-screen transform. Only their localPosition is read, and
    /// it is copied onto the tool RectTransforms.
    /// </summary>
    [System.Serializable]
    public struct PositionType
    {
        public Transform InitTransform;
        public Transform TargetTransform;
    }

    public PositionType clampPos;

    public PositionType killSpiderPos;
    public PositionType bottleSpiderPos;
    #endregion

    public BasketMove basketMove;

    /// <summary>
    /// In the shown code, Garden.HintAction increments the Trigger counters when a care hint
    /// appears, Garden.DoCurrentAction increments the Complete counters when the care is done, and
    /// ShowInvade raises the pest trigger counters.
    /// </summary>
    private  int waterTrigger;
    public int WaterTrigger
    {
        get { return waterTrigger; }
        set { SetProperty(ref waterTrigger, value); }
    }

    private int waterComplete;

    public int WaterComplete
    {
        get { return waterComplete; }
        set { SetProperty(ref waterComplete,value); }
    }
    

    private int sunTrigger;
    public int SunTrigger
    {
        get { return sunTrigger; }
        set { SetProperty(ref sunTrigger, value); }
    }

    private int sunComplete;

    public int SunComplete
    {
        get { return sunComplete; }
        set { SetProperty(ref sunComplete,value); }
    }
    

    private int foodTrigger;
    public int FoodTrigger
    {
        get { return foodTrigger; }
        set { SetProperty(ref foodTrigger, value); }
    }

    private int foodComplete;

    public int FoodComplete
    {
        get { return foodComplete; }
        set { SetProperty(ref foodComplete,value); }
    }

    private int invadeTrigger;
    public int InvadeTrigger
    {
        get { return invadeTrigger; }
        set { SetProperty(ref invadeTrigger, value); }
    }

    private int invadeComplete;

    public int InvadeComplete
    {
        get { return invadeComplete; }
        set { SetProperty(ref invadeComplete,value); }
    }

    private int destroyTrigger;

    public int DestroyTrigger
    {
        get { return destroyTrigger; }
        set { SetProperty(ref destroyTrigger,value); }
    }

    private int destroyComplete;

    public int DestroyComplete
    {
        get { return destroyComplete; }
        set { SetProperty(ref destroyComplete,value); }
    }
    private int toCaterpillarTrigger;

    public int ToCaterpillarTrigger
    {
        get { return toCaterpillarTrigger; }
        set { SetProperty(ref toCaterpillarTrigger,value); }
    }

    private int toCaterpillarComplete;

    public int ToCaterpillarComplete
    {
        get { return toCaterpillarComplete; }
        set { SetProperty(ref toCaterpillarComplete,value); }
    }

    private int toBottleTrigger;

    public int ToBottleTrigger
    {
        get { return toBottleTrigger; }
        set { SetProperty(ref toBottleTrigger,value); }
    }

    private int toBottleComplete;

    public int ToBottleComplete
    {
        get { return toBottleComplete; }
        set { SetProperty(ref toBottleComplete,value); }
    }

    /// <summary>
    /// Shop access follows tutorial progress: this is true once the Claim guide stage is complete.
    /// </summary>
    public bool EnableShop
    {
        get { return TutorialGuideManager.Instance.CheckStageComplete(GuideStageType.Claim); }
    }
   
    #region Life Cycle

    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// OnEnterShop is registered here and removed in UnRegist, so the two calls must stay paired.
    /// </summary>
    public override void Regist()
    {
        base.Regist();
        ScreenStates.RegisterStateEvent(ScreenStates.FarmShop, OnEnterShop);
    }

    public override void UnRegist()
    {
        base.UnRegist();
        ScreenStates.UnregisterStateEvent(ScreenStates.FarmShop, OnEnterShop);
    }
    #endregion

    public void ShowInvade()
    {
        // Only one invasion is shown at a time; a call while IsShowInvade is already true does
        // nothing.
        if (IsShowInvade == false)
        {
            IsHideTool = true;

            // Pests alternate between caterpillar and spider on each invasion; only the first one,
            // from None, is random.
            if (CurPestType == Garden.PestType.Caterpillar)
            {
                CurPestType = Garden.PestType.Spider;
            }
            else if (CurPestType == Garden.PestType.Spider)
            {
                CurPestType = Garden.PestType.Caterpillar;
            }
            else if (CurPestType == Garden.PestType.None)
            {
                // Random.Range with int arguments excludes the maximum, giving 0 to 8. Only 6, 7
                // and 8 exceed 5, so a spider comes with chance 3/9 and a caterpillar with 6/9.
                CurPestType = UnityEngine.Random.Range(0, 9)> 5? Garden.PestType.Spider: Garden.PestType.Caterpillar;
            }
            // Tool positions are reset for the newly chosen pest type before the tools slide in.
            InitPosition();
            IsHideTool = true;
            IsShowInvade = true;
            if (CurPestType == Garden.PestType.Caterpillar)
            {
                PlayAudio("DriveCaterpillar");
                // On the first caterpillar invasion, the tutorial drag target is bound to the
                // parent of the first caterpillar of the first invading garden, so the guide
                // points at it.
                if (ToCaterpillarTrigger == 0)
                {
                    foreach (var t in speciesList)
                    {
                        if (t.CurrentAction == SpeciesAction.Invade)
                        {
                            var garden = t as Garden;
                            ClampControl.transform.parent.GetComponent<TutorialItemBinder>().dragTarget = garden.caterpillars[0].transform.parent;
                            break;
                        }
                    }
                }
                ToCaterpillarTrigger++;

                // A caterpillar needs both the clamp and the bottle on screen, while a spider
                // needs only the spray tool.
                MoveIntoClamp();
                MoveIntoBottle();
            }
            else if (CurPestType == Garden.PestType.Spider)
            {
                PlayAudio("DriveSpider");
                if (InvadeTrigger == 0)
                {
                    foreach (var t in speciesList)
                    {
                        if (t.CurrentAction == SpeciesAction.Invade)
                        {
                            var garden = t as Garden;
                            KillSpiderControl.transform.parent.GetComponent<TutorialItemBinder>().dragTarget = garden.spiders[0].transform.parent;
                            break;
                        }
                    }
                }   
                InvadeTrigger++;
                MoveIntoKillSpider();
            }
        }
    }

    public void HideInvade()
    {
        // The tools stay while any invading species can still act; the flags are cleared only when
        // none can.
        foreach (var t in speciesList)
        {
            if (t.CurrentAction == SpeciesAction.Invade)
            {
                if (t.CanDoAction)
                {
                    return;
                }
            }
        }

        if (IsShowInvade)
        {
            IsHideTool = false;
            IsShowInvade = false;
        }
    }

    /// <summary>
    /// Each tool's parent returns to its resting position and the tool is zeroed inside it, undoing
    /// any drag offset. The bottle is moved directly.
    /// </summary>
    public void InitPosition()
    {
        if (CurPestType == Garden.PestType.Spider)
        {
            KillTransform.parent.localPosition = killSpiderPos.InitTransform.localPosition;
            KillTransform.localPosition = Vector2.zero;
        }

        if (CurPestType == Garden.PestType.Caterpillar)
        {
            ClampTransform.parent.localPosition = clampPos.InitTransform.localPosition;
            ClampTransform.localPosition = Vector2.zero;

            BottleTransform.localPosition = bottleSpiderPos.InitTransform.localPosition;
        }
    }

    public void MoveIntoClamp()
    {
        ClampTransform.parent.localPosition = clampPos.TargetTransform.localPosition;
    }

    public void MoveOutClamp()
    {
        ClampTransform.parent.localPosition = clampPos.InitTransform.localPosition;
    }

    public void MoveIntoKillSpider()
    {
        KillTransform.parent.localPosition = killSpiderPos.TargetTransform.localPosition;
    }

    public void MoveOutKillSpider()
    {
        KillTransform.parent.localPosition = killSpiderPos.InitTransform.localPosition;
    }

    public void MoveIntoBottle()
    {
        BottleTransform.localPosition = bottleSpiderPos.TargetTransform.localPosition;
    }

    public void MoveOutBottle()
    {
        BottleTransform.localPosition = bottleSpiderPos.InitTransform.localPosition;
    }

    /// <summary>
    /// Hides the care tools and resets the basket before flagging the gain panel as shown.
    /// </summary>
    public void ShowBasket()
    {
        IsHideTool = true;
        basketMove.ResetPosAndScale();
        IsShowGain = true;
    }

    private string curAudioName;
    public void StartShowBasket(string audioName)
    {
        // The basket receives the audio name to play as it moves from its initial position to its
        // stay position, after the mask and fruit image are shown.
        curAudioName = audioName;
        basketMove.MaskBg.SetActive(true);
        basketMove.fruitImg.SetActive(true);
        basketMove.MoveFromInitToStayPos(curAudioName);
    }

    public List<string> audioNames = new List<string>();
    public void PlayAudio(string audioName)
    {
        // Sounds play only while the game screen is on top of the screen stack. Each name is
        // recorded once, so StopAllFruitAudio can stop it later.
        if(ScreenManagerEx.Instance.GetPeekStateName()== ScreenStates.Game)
        {
            if (!audioNames.Contains(audioName))
            {
                audioNames.Add(audioName);
            } 
            GameAudioManager.SingleAudio(audioName);
        }
    }

    /// <summary>
    /// Closes the basket and restores the tools. It then maps the harvested species, stored earlier
    /// by Garden.MoveFruit, to a GainTypeEnum; unknown species keep Banana and log a warning.
    /// </summary>
    public void HideBasket()
    {
        basketMove.ResetPosAndScale();
        IsShowGain = false;
        IsHideTool = false;

        FarmShopViewModel.Instance.T_EnterShop++;

        GainTypeEnum tempType = GainTypeEnum.Banana;
        if (CurGainSpeciesType == SpeciesType.BananaTree)
        {
            tempType = GainTypeEnum.Banana;
        }
        else if (CurGainSpeciesType == SpeciesType.CoconutTree)
        {
            tempType = GainTypeEnum.Coconut;
        }
        else if (CurGainSpeciesType == SpeciesType.MangoTree)
        {
            tempType = GainTypeEnum.Mango;
        }
        else
        {
            Debug.LogWarning("unknown speciesType");
        }

        // The first harvest only stores the key. From the second harvest on, the doubling dialog
        // opens when the device has a connection and the reward video for that placement is ready.
        if (PlayerPrefs.HasKey("finishFirstfruitGain"))
        {
            if (Application.internetReachability != NetworkReachability.NotReachable && AdvertisementManager.Instance.IsRewardVideoAvailable("double_mfzs"))
            {
                DoubleMessageViewModel.Instance.SelectGainType(tempType);
                MessageBoxManager.Instance.Open("DoubleMessagebox",new MessageBoxManager.MessageBoxArgs());
            }
        }
        else
        {
            PlayerPrefs.SetInt("finishFirstfruitGain", 0);
        }
    }
    /// <summary>
    /// Entering the shop stops every fruit sound started through PlayAudio.
    /// </summary>
    private void OnEnterShop()
    {
        OnExitPanel();
    }

    public void OnExitPanel()
    {
        StopAllFruitAudio();
    }

    private void StopAllFruitAudio()
    {
        foreach (var i in audioNames)
        {
            GameAudioManager.Instance.StopSingleAudio(i);
        }
    }

    void ShowViewAdResultTip(string str)
    {
        // Shows nothing when no ToastController exists.
        if (ToastController.Instance != null)
        {
            ToastController.Instance.Show(str);
        }
    }
}
