/*
 * Drives an in-game tutorial from serialized configuration. There are two kinds of tutorial: a
 * linear sequence of guide stages, each an ordered list of steps, and independent condition
 * tutorials whose progress is kept as bits of a server-side flag. UI objects implementing
 * ITutorialItem register themselves against a step. The manager binds each one, copies its text
 * and hints onto it, and then shows the content panel, enables the item directly, or completes it
 * at once. Server replies arriving through ClientService set the current stage and the flag, and
 * step states are rebuilt from them. Registrations made while a system unlock is running are
 * queued and replayed when it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;

using Gravity.Farm;
using UnityEngine;
using UnityEngine.UI;

public class TutorialGuideManager : MonoBehaviour
{
    /// <summary>
    /// Prefix for localization keys: GetTutorialContent appends the step type name, so a step of
    /// type X looks up "Tutorial.X".
    /// </summary>
    public static readonly string TutorialLoacalize = "Tutorial.";
    public static readonly int CustomTutorialSlotID = 1;
    /// <summary>
    /// One step of a linear guide stage, configured in the inspector. Its tutorialItem stays null
    /// until RegisterTutorialChildNode binds a matching item at runtime.
    /// </summary>
    [Serializable]
    public class TutorialGuideStepItem
    {
        /// <summary>
        /// Matched against a registering item's Step, and its name also forms the localization key
        /// for the step text.
        /// </summary>
        public GuideStepType stepType;
        public string content;
        public string hint;
        public string hintAudio;
        public Vector2 hintPosition;
        /// <summary>
        /// The step counts as satisfied once the bound item's CurrentValue is at least this value.
        /// With the default 0, a bound item whose CurrentValue is 0 or more satisfies it at once.
        /// </summary>
        public int targetValue;
        /// <summary>
        /// Passed to the item's IsSameExtraCondition to choose among items that share one step
        /// type, and copied onto the bound item as ExtraConditionValue.
        /// </summary>
        public int extraValue;
        public KPICompleteFunction completeFunction;
        /// <summary>
        /// When this step is found already satisfied, this many following steps are marked
        /// Completed with it. For example, at index 2 with autoSkipCount 1, steps 2 and 3 complete
        /// and the walk resumes at 4.
        /// </summary>
        public int autoSkipCount = 0;
        //demo标志位，屏蔽文本等
        public bool disableContent = false;
        /// <summary>
        /// If the first Uncompleted step of a stage is Low, the stage's State reads Completed even
        /// while later steps are still open. RealState ignores this setting.
        /// </summary>
        public StepImportance stepImportance;
        public ITutorialItem tutorialItem;
		
        internal bool extraCondition = false;
        /// <summary>
        /// Set for every step by InitStageData from the stage order, and set to Completed when the
        /// step is finished or skipped.
        /// </summary>
        internal MissionState State;

        /// <summary>
        /// Shows the step through its bound item. With no content text, or with content disabled,
        /// the item is enabled directly, and an item with DisableView is completed at once and
        /// switched off again. Otherwise the content panel opens for it. With no item bound yet it
        /// does nothing, so the step waits for registration.
        /// </summary>
        public void ApplyStepCommand()
        {
            if(tutorialItem == null) return;
            if (String.IsNullOrEmpty(tutorialItem.Content) || disableContent)
            {
                tutorialItem.EnableTutorial = true;
                if (tutorialItem.DisableView)
                {
                    // Goes through the static instance, which is set only at the end of the
                    // manager's Awake.
                    instance.CompleteTutorialStageState(tutorialItem);
                    tutorialItem.EnableTutorial = false;
                }
            }
            else
            {
                instance.EnableContentPanel(tutorialItem);
            }
        }

        /// <summary>
        /// True only when an item is bound and its CurrentValue has reached targetValue. A step
        /// with no bound item is never satisfied.
        /// </summary>
        public bool CheckConditionSatisfied()
        {
            if (tutorialItem == null) return false;
            if(tutorialItem.CurrentValue < targetValue) return false;
            return true;
        }
    }
    /// <summary>
    /// Step of a condition tutorial. It has the guide step's fields, plus the flag bits it belongs
    /// to and options to save those bits or to show the following step.
    /// </summary>
    [Serializable]
    public class ConditionTutorialStepItem
    {
        public GuideStepType stepType;
        /// <summary>
        /// Flag bits of this step. If the flag loaded from the server shares any bit with them, the
        /// step starts Completed. Completing a savePoint step ORs these bits into the flag sent to
        /// the server.
        /// </summary>
        public ConditionTutorialStage ralateConditionStage;
        public string content;
        public string hint;
        public string hintAudio;
        public Vector2 hintPosition;
        public int targetValue;
        public int extraValue;
        public KPICompleteFunction completeFunction;
        public int autoSkipCount = 0;
        //demo标志位，自动完成下一个步骤
        public bool autoMoveNext = false;
        //demo标志位，保存
        public bool savePoint = false;
        //demo标志位，屏蔽文本等
        public bool disableContent = false;
        public StepImportance stepImportance;

        public ITutorialItem tutorialItem;
        /// <summary>
        /// Overwritten from the server flag in Client_ReplyGetTutorialFlagEvent.
        /// </summary>
        internal MissionState State = MissionState.Uncompleted;

        /// <summary>
        /// Same presentation rules as TutorialGuideStepItem.ApplyStepCommand.
        /// ConditionTutorialStageState.MoveNextStep does not call this method; it repeats the logic
        /// inline and adds an extra-condition check.
        /// </summary>
        public void ApplyStepCommand()
        {
            if(tutorialItem == null) return;
            if (String.IsNullOrEmpty(tutorialItem.Content) || disableContent)
            {
                tutorialItem.EnableTutorial = true;
                if (tutorialItem.DisableView)
                {
                    instance.CompleteTutorialStageState(tutorialItem);
                    tutorialItem.EnableTutorial = false;
                }
            }
            else
            {
                instance.EnableContentPanel(tutorialItem);
            }
        }

        /// <summary>
        /// True only with a bound item whose CurrentValue is at least targetValue.
        /// </summary>
        public bool CheckConditionSatisfied()
        {
            if (tutorialItem == null) return false;
            if(tutorialItem.CurrentValue < targetValue) return false;
            return true;
        }
    }

    /// <summary>
    /// Runtime progress of one condition tutorial: an ordered step list plus a cursor made of
    /// currentIndex and currentStepInfo. A null currentStepInfo means the list is exhausted or was
    /// never initialized.
    /// </summary>
    [Serializable]
    public class ConditionTutorialStageState{   
        public ConditionTutorialStage stage;
        public List<ConditionTutorialStepItem> stepList;
        
        internal ConditionTutorialStepItem currentStepInfo;
        internal int currentIndex;
        public ConditionTutorialStageState()
        {
            this.stepList = new List<ConditionTutorialStepItem>();
        }

        public ConditionTutorialStageState(ConditionTutorialStage stageType)
        {
            this.stepList = new List<ConditionTutorialStepItem>();
            this.stage = stageType;
        }

        /// <summary>
        /// Moves the cursor back to the first step without touching step states. On an empty list
        /// the cursor keeps its previous values.
        /// </summary>
        public void InitStageData()
        {
            if(stepList.Count == 0) return;
            currentIndex = 0;
            currentStepInfo = stepList[currentIndex];
        }

        /// <summary>
        /// Moves past every step whose State is not Uncompleted and leaves currentStepInfo null at
        /// the end of the list. The newly reached step is shown only if the step being left had
        /// autoMoveNext set, and only if that new step already has a bound item with a matching
        /// extra condition. Otherwise the step waits until an item registers or refreshes.
        /// </summary>
        public void MoveNextStep()
        {
            // Read before the cursor moves, because the flag belongs to the step being left, not
            // the one reached.
            var checkAutoMoveCondition = currentStepInfo != null ? currentStepInfo.autoMoveNext : false;

            while (true)
            {
                currentIndex++;
                if (currentIndex >= stepList.Count)
                {
                    currentStepInfo = null;
                    break;
                }
                currentStepInfo = stepList[currentIndex];
                // Skips steps already done, for example those marked Completed from the server
                // flag.
                if(currentStepInfo.State != MissionState.Uncompleted)
                    continue;
                break;
            }
            if (currentStepInfo != null && checkAutoMoveCondition)
            {
                var item = currentStepInfo.tutorialItem;
                if(item == null) return;
                if(!item.IsSameExtraCondition(currentStepInfo.extraValue)) return;
                if (String.IsNullOrEmpty(item.Content) || currentStepInfo.disableContent)
                {
                    item.EnableTutorial = true;
                    if (item.DisableView)
                    {
                        instance.CompleteTutorialStageState(item);
                        item.EnableTutorial = false;
                    }
                }
                else
                {
                    instance.EnableContentPanel(item);
                }
            }
        }
        /// <summary>
        /// The first Uncompleted step decides: a Low step gives Completed, any other gives
        /// Uncompleted, and with no open step the result is Completed. For example, steps
        /// [Completed, Uncompleted-Low, Uncompleted-High] read Completed.
        /// </summary>
        public MissionState State
        {
            get
            {
                foreach (var item in stepList)
                {
                    if (item.State == MissionState.Uncompleted && item.stepImportance == StepImportance.Low)
                    {
                        return MissionState.Completed;
                    }
                    if (item.State == MissionState.Uncompleted) return MissionState.Uncompleted;
                }

                return MissionState.Completed;
            }
        }
        /// <summary>
        /// Completed only when no step at all is Uncompleted. An empty list also counts as
        /// Completed.
        /// </summary>
        public MissionState RealState
        {
            get
            {
                foreach (var item in stepList)
                {
                    if (item.State == MissionState.Uncompleted) return MissionState.Uncompleted;
                }

                return MissionState.Completed;
            }
        }
    }

    /// <summary>
    /// Runtime progress of one linear guide stage. It uses the same cursor model as the condition
    /// stage, but its step states are reset from the stage order rather than from flag bits.
    /// </summary>
    [Serializable]
    public class TutorialStageState
    {
        public GuideStageType stage;
        public List<TutorialGuideStepItem> stepList;

        internal TutorialGuideStepItem currentStepInfo;
        internal int currentIndex;

        public TutorialStageState()
        {
            this.stepList = new List<TutorialGuideStepItem>();
        }

        public TutorialStageState(GuideStageType stageType)
        {
            this.stepList = new List<TutorialGuideStepItem>();
            this.stage = stageType;
        }

        /// <summary>
        /// Moves the cursor back to the first step and gives every step completeState.
        /// RefreshTutorialData passes Completed for stages before currentStage and Uncompleted for
        /// the rest. An empty list is left untouched.
        /// </summary>
        public void InitStageData(MissionState completeState)
        {
            if(stepList.Count == 0) return;
            currentIndex = 0;
            currentStepInfo = stepList[currentIndex];
            foreach (var item in stepList)
            {
                item.State = completeState;
            }
        }

        /// <summary>
        /// Walks forward until it reaches a step that is not yet satisfied. Each satisfied step it
        /// passes is marked Completed together with its autoSkipCount followers. It then shows the
        /// step it stopped on. Running past the end sets currentStepInfo to null and shows nothing.
        /// </summary>
        public void MoveNextStep()
        {
            while (true)
            {
                currentIndex++;
                if (currentIndex >= stepList.Count)
                {
                    currentStepInfo = null;
                    return;
                }
                currentStepInfo = stepList[currentIndex];
                // A step with no bound item is never satisfied, so the walk stops there and waits
                // for registration.
                if (!currentStepInfo.CheckConditionSatisfied())
                {
                    break;
                }
                else
                {
                    // For example, if step 1 is satisfied with autoSkipCount 2, steps 1 to 3
                    // become Completed and the index is set to 3. The next loop pass then checks
                    // step 4.
                    for (int i = currentIndex;
                        i <= currentIndex + currentStepInfo.autoSkipCount;
                        i++)
                    {
                        stepList[i].State = MissionState.Completed;
                    }
                    currentIndex += currentStepInfo.autoSkipCount;
                }

            }

            // Cannot be null here, because the end-of-list case has already returned.
            currentStepInfo.ApplyStepCommand();
        }

        /// <summary>
        /// 是否完成全过程，把需要跳过此处教学完成的也算进去
        /// </summary>
        public MissionState State
        {
            get
            {
                foreach (var item in stepList)
                {
                    if (item.State == MissionState.Uncompleted && item.stepImportance == StepImportance.Low)
                    {
                        return MissionState.Completed;
                    }
                    if (item.State == MissionState.Uncompleted)
                        return MissionState.Uncompleted;
                }

                return MissionState.Completed;
            }
        }
        /// <summary>
        /// 是否完成，如果skip的项目未完成仍然为false
        /// </summary>
        public MissionState RealState
        {
            get
            {
                foreach (var item in stepList)
                {
                    if (item.State == MissionState.Uncompleted)
                        return MissionState.Uncompleted;
                }

                return MissionState.Completed;
            }
        }
    }

    /// <summary>
    /// Links a system to the flag bits and level that unlock it. unlocked is rebuilt from the
    /// server flag, and GetUnlockCondition reads targetLevel.
    /// </summary>
    [Serializable]
    public class UnlockSystemConfig
    {
        public ConditionTutorialStage systemType;
        public ConditionTutorialStage relateCondition;
        public int targetLevel = 0;
        internal bool unlocked = false;
        //demo标志位，满足下一个条件
        internal bool extraCondition;
    }
    /// <summary>
    /// Alternative step list that replaces a guide stage's steps on the initial server load, when
    /// that stage is the current one.
    /// </summary>
    [Serializable]
    public class TutorialStepOverrider
    {
        public GuideStageType stageType;
        public List<TutorialGuideStepItem> stepList;
    }

    /// <summary>
    /// Alternative step list that ReplaceWithOverrideConfig swaps into an unfinished condition
    /// stage.
    /// </summary>
    [Serializable]
    public class ConditionTutorialOverrider
    {
        public ConditionTutorialStage conditionStage;
        public List<ConditionTutorialStepItem> stepList;
    }

    /// <summary>
    /// Each stage value may appear only once: SetupTutorialStageState adds the stages to a
    /// dictionary, and Dictionary.Add throws on a duplicate key.
    /// </summary>
    public List<TutorialStageState> tutorialConfigData;

    public List<UnlockSystemConfig> unlockSystemData;
    public List<ConditionTutorialStageState> conditionTutorialConfig;
    public List<TutorialStepOverrider> overriderConfig;
    public List<ConditionTutorialOverrider> conditionOverriderConfig;
    public Transform renderRoot;
    public Transform hand;
    public Transform dragHand;
    public Camera renderCamera;
    public Image mask;
    public GameObject contentPanel;
    public Text contentText;
    public Text hintText;
    public Transform hintNode;
    /// <summary>
    /// Seconds between starting the panel's close animation and deactivating the panel in
    /// ExitContentPanel.
    /// </summary>
    public float delayExitContentTime = 0.5f;
    /// <summary>
    /// Z value given to every position returned by TransformPosition.
    /// </summary>
    public float distance;
    public bool enableDebug = false;
    /// <summary>
    /// When set, Awake empties all tutorial configuration, and CheckConditionStageStateComplete
    /// reports every condition stage as complete.
    /// </summary>
    public bool disableForceTutorial = false;

    /// <summary>
    /// Registrations deferred while UnlockingSystem is true. They are replayed and cleared when it
    /// turns false.
    /// </summary>
    internal Queue<Action> pendingRegisterActions;
    /// <summary>
    /// Registrations deferred while the level overlap panel is open. They are replayed when
    /// LevelOverlapPanelEnabled turns false.
    /// </summary>
    internal Queue<Action> pendingConflictActions;
    /// <summary>
    /// When true, UnlockingSystem restores the mask's original color instead of making it
    /// transparent.
    /// </summary>
    internal bool useOpaqueMask = false;
    internal bool autoMoveToLevelNodePanel = false;
    private bool unlockingSystem = false;

    /// <summary>
    /// Mask color captured in Awake and restored whenever the mask stops being transparent.
    /// </summary>
    private Color originalMaskColor;
    /// <summary>
    /// Stage the player is on. Enum values ordered below it count as finished in
    /// RefreshTutorialData and CheckStageComplete.
    /// </summary>
    private GuideStageType currentStage;
    private Dictionary<GuideStageType, TutorialStageState> stageDictionary;
    private Dictionary<ConditionTutorialStage, ConditionTutorialStageState> conditionStageDictionary;

    /// <summary>
    /// Bit set of completed condition tutorials. It changes only on server replies;
    /// SaveConditonTutorialState sends this value ORed with new bits.
    /// </summary>
    private uint conditionTutorialFlag = 0;
    /// <summary>
    /// Item whose content panel is open. ExitContentPanel takes it, clears the field and finishes
    /// the item.
    /// </summary>
    private ITutorialItem currentProcessingItem;

    /// <summary>
    /// Drag-hand animation state. While handIsDrag is set, Update moves dragHand from
    /// startDragPoint toward handDragTarget over one dragTimer period, then switches between moving
    /// and holding each time the timer ends.
    /// </summary>
    private bool handIsDrag;
    private Transform handDragTarget;
    private Timer dragTimer;
    private bool isDraging;
    private Vector3 startDragPoint;
    /// <summary>
    /// Pending delayed exit. A new DelayExitContentPanel call stops it, so only one exit runs at a
    /// time.
    /// </summary>
    private Coroutine exitContentCoroutine;
    /// <summary>
    /// Set in Awake and cleared in OnDisable. The nested step classes call the manager through it
    /// directly.
    /// </summary>
    private static TutorialGuideManager instance;

    private bool levelOverlapPanelEnabled = false;
    /// <summary>
    /// Setting it to false replays every queued conflicting registration and then clears the queue.
    /// Assigning the current value does nothing.
    /// </summary>
    public bool LevelOverlapPanelEnabled
    {
        get
        {
            return levelOverlapPanelEnabled;
        }
        set
        {
            if(levelOverlapPanelEnabled == value)
                return;
            levelOverlapPanelEnabled = value;
            if(levelOverlapPanelEnabled == false)
            {
                // The field is already false here, so the replayed registrations take the direct
                // path instead of queueing again.
                foreach(var item in pendingConflictActions)
                {
                    item.Invoke();
                }
                pendingConflictActions.Clear();
            }
        }
    }

    public GuideStageType CurrentStage
    {
        get
        {
            return currentStage;
        }
    }

    /// <summary>
    /// While true, registrations are queued and the mask is shown, made transparent unless
    /// useOpaqueMask is set. Switching to false replays the queued registrations and then hides the
    /// mask. Assigning the current value has no effect.
    /// </summary>
    public bool UnlockingSystem
    {
        get
        {
            return unlockingSystem;
        }
        set
        {
            if(unlockingSystem == value) return;
            unlockingSystem = value;
            if(unlockingSystem == false)
            {
                // unlockingSystem is already false during this replay, so the re-issued
                // registrations are not queued a second time.
                foreach (var item in pendingRegisterActions)
                {
                    item.Invoke();
                }
                pendingRegisterActions.Clear();
            }

            mask.gameObject.SetActive(unlockingSystem);
            if (!useOpaqueMask)
            {
                EnableTransparenMask(unlockingSystem);
            }
            else
            {
                mask.color = originalMaskColor;
            }

        }
    }

    public static TutorialGuideManager Instance
    {
        get
        {
            // Unity's overloaded bool test treats a destroyed object as false, so a destroyed or
            // cleared instance leads to a new search of the scene.
            if (!instance)
            {
                instance = FindObjectOfType<TutorialGuideManager>();
            }
            return instance;
        }
    }

    #region Init

    void Awake()
    {
        // Created here so that Update and SetPositionData always find a timer. The queues are also
        // created before any property setter can replay them.
        this.dragTimer = new Timer(1f, false);
        originalMaskColor = mask.color;
        pendingRegisterActions = new Queue<Action>();
        pendingConflictActions = new Queue<Action>();
        DontDestroyOnLoad(this.gameObject);
        // Emptying the lists before SetupTutorialStageState leaves both dictionaries empty, so
        // every registration lookup fails.
        if (disableForceTutorial)
        {
            tutorialConfigData = new List<TutorialStageState>();
            conditionTutorialConfig = new List<ConditionTutorialStageState>();
            unlockSystemData = new List<UnlockSystemConfig>();
        }
        // Built here too, because a flag reply (an online login asks for one) may come before Init.
        SetupTutorialStageState();
        instance = this;
        // Subscribes only if a ClientService instance already exists at this point.
        RegisterClientService();
    }

    void OnDisable()
    {
        // Clearing the static field lets Instance search the scene again after this object is
        // disabled.
        instance = null;
    }

    void OnDestroy()
    {
        UnregisterClientService();
    }

    void Update()
    {
        // Runs only while a drag target is set and the drag hand is visible; SetPositionData sets
        // both.
        if (handIsDrag && handDragTarget != null && dragHand.gameObject.activeSelf)
        {
            dragTimer.Update();
            if(isDraging)
            {
                dragHand.transform.position = Vector3.Lerp(startDragPoint, handDragTarget.position, dragTimer.NormalizedTime);
            }
            // Each timer end switches between sliding and pausing at the target, so the hand
            // repeatedly slides from startDragPoint to the target.
            if(dragTimer.IsEnd)
            {
                dragTimer.Reset();
                isDraging = !isDraging;
            }
        }
    }


    /// <summary>
    /// Rebuilds both lookups from the inspector lists; it is called from Awake and again from Init.
    /// The dictionaries hold the same state objects as the lists, so a change made through either
    /// one is seen by both.
    /// </summary>
    private void SetupTutorialStageState()
    {
        stageDictionary = new Dictionary<GuideStageType, TutorialStageState>();
        foreach (var item in tutorialConfigData)
        {
            stageDictionary.Add(item.stage, item);
        }
        conditionStageDictionary = new Dictionary<ConditionTutorialStage, ConditionTutorialStageState>();
        foreach (var item in conditionTutorialConfig)
        {
            conditionStageDictionary.Add(item.stage, item);
        }
    }

    void RegisterClientService()
    {
        var service = ClientService.Instance;
        if (service != null)
        {
            service.ReplySetTutorialStateEvent += Client_ReplySetTutorialStateEvent;
            service.ReplyGetTutorialStateEvent += Client_ReplyGetTutorialStateEvent;
			
            service.ReplySetTutorialFlagEvent += Client_ReplySetTutorialFlagEvent;
            service.ReplyGetTutorialFlagEvent += Client_ReplyGetTutorialFlagEvent;
		}
    }

    /// <summary>
    /// Rebuilds all condition tutorials from the server flag. A step is Completed when its
    /// ralateConditionStage shares any bit with the flag, and Uncompleted otherwise. For example,
    /// flag 5 with step bits 4 gives 4, so the step is Completed; step bits 2 give 0, so it stays
    /// Uncompleted. Unlock entries are recomputed the same way from systemType.
    /// </summary>
    private void Client_ReplyGetTutorialFlagEvent(uint flag)
    {
        conditionTutorialFlag = flag;
        foreach (var item in conditionStageDictionary)
        {
            foreach (var subItem in item.Value.stepList)
            {
                if((subItem.ralateConditionStage & (ConditionTutorialStage)flag) != 0)
                {
                    subItem.State = MissionState.Completed;
                }
                else
                {
                    subItem.State = MissionState.Uncompleted;
                }
            }

            item.Value.InitStageData();


            // Needed because InitStageData always points at index 0, whether or not that step is
            // done. This moves the cursor to the first open step.
            if (item.Value.currentStepInfo != null && item.Value.currentStepInfo.State == MissionState.Completed)
            {
                item.Value.MoveNextStep();
            }
        }
        foreach (var item in unlockSystemData)
        {
            if (((ConditionTutorialStage)flag & item.systemType) != 0)
            {
                item.unlocked = true;
            }
            else
            {
                item.unlocked = false;
            }
        }
    }

    /// <summary>
    /// Adopts the new flag only on success, so a failed save keeps the previous bits.
    /// </summary>
    private void Client_ReplySetTutorialFlagEvent(MissionResult result, uint flag)
    {
        if(result == MissionResult.Success)
        {
            conditionTutorialFlag = flag;
        }
    }

    /// <summary>
    /// Initial stage load. isInit true lets RefreshTutorialData apply any overrider configured for
    /// this stage.
    /// </summary>
    private void Client_ReplyGetTutorialStateEvent(int state)
    {
        currentStage = (GuideStageType)state;
        RefreshTutorialData(true);
        if(enableDebug)
            Debug.Log("Current stage is "+currentStage);
    }

    void Client_ReplySetTutorialStateEvent(MissionResult result, int state)
    {
        // Reply to a stage advance. If the stage being left still reads Uncompleted, the new stage
        // is not adopted. Otherwise currentStage takes the reply's value and step states are
        // rebuilt. The pending level-node move runs in both cases.
        if (result == MissionResult.Success)
        {
            if(enableDebug)
                Debug.LogFormat("Current stage change from {0} to {1}", currentStage, (GuideStageType)state);

            
            TutorialStageState tutorialStageState = null;
            if(stageDictionary.TryGetValue(currentStage, out tutorialStageState))
            {
                //如果当前状态还没完成先放着
                if(tutorialStageState.State == MissionState.Uncompleted)
                {
                    if(autoMoveToLevelNodePanel)
                    {
                        MoveToLevelNodePanel();
                        autoMoveToLevelNodePanel = false;
                    }
                    return;
                }
            }

            currentStage = (GuideStageType)state;
            RefreshTutorialData();

            if(autoMoveToLevelNodePanel)
            {
                MoveToLevelNodePanel();
                autoMoveToLevelNodePanel = false;
            }
        }
    }

    void UnregisterClientService()
    {
        var service = ClientService.Instance;
        if (service != null)
        {
            service.ReplySetTutorialStateEvent -= Client_ReplySetTutorialStateEvent;
            service.ReplyGetTutorialStateEvent -= Client_ReplyGetTutorialStateEvent;
            service.ReplySetTutorialFlagEvent -= Client_ReplySetTutorialFlagEvent;
            service.ReplyGetTutorialFlagEvent -= Client_ReplyGetTutorialFlagEvent;
        }
    }

    /// <summary>
    /// Resets every guide stage from currentStage: earlier stages become all Completed, the current
    /// and later stages all Uncompleted, and every cursor moves to its first step. On the initial
    /// load, each matching overrider replaces the current stage's steps in turn, so the last match
    /// wins. Finally the current stage's first step is shown, if it exists.
    /// </summary>
    private void RefreshTutorialData(bool isInit = false)
    {
        foreach (var item in tutorialConfigData)
        {
            if (item.stage < currentStage)
            {
                item.InitStageData(MissionState.Completed);
            }
            else
            {
                item.InitStageData(MissionState.Uncompleted);
            }
            if(item.stage == currentStage && isInit)
            {
                foreach (var overrider in overriderConfig)
                {
                    if(overrider.stageType == currentStage)
                    {
                        // Replaces the list on the shared state object, so stageDictionary sees
                        // the new steps too. The new steps are then re-initialized as Uncompleted.
                        item.stepList = overrider.stepList;
                        item.InitStageData(MissionState.Uncompleted);
                    }
                }
            }
        }

        TutorialStageState tutorialStageState = null;
        if(!stageDictionary.TryGetValue(currentStage, out tutorialStageState) || tutorialStageState.currentStepInfo == null)
            return;

        // If no item has registered for this step yet, ApplyStepCommand returns at once, and the
        // step is shown later when its item registers.
        tutorialStageState.currentStepInfo.ApplyStepCommand();
    }

    /// <summary>
    /// Completes the condition stage's current step when childNode's step type matches it and,
    /// unless force is set, the step's target value has been reached. If the step is a save point
    /// its flag bits are saved, and the cursor then moves on. Reached through
    /// CompleteTutorialStageState for condition items.
    /// </summary>
    private void CompleteConditionTutorial(ITutorialItem childNode, bool force)
    {
        ConditionTutorialStageState tutorialStageState = null;
        if (!conditionStageDictionary.TryGetValue(childNode.ConditionStage, out tutorialStageState))
            return;
        if (tutorialStageState.currentStepInfo == null ||
            tutorialStageState.currentStepInfo.stepType != childNode.Step)
            return;
        if (!force && tutorialStageState.currentStepInfo.CheckConditionSatisfied() == false)
        {
            if(enableDebug)
                Debug.LogFormat("{0}/{1} completed , but other condition not satisfied ", childNode.Stage, childNode.Step);
            return;
        }
        if (enableDebug)
            Debug.LogFormat("{0}/{1} completed ", childNode.Stage, childNode.Step);
        childNode.EnableTutorial = false;
        tutorialStageState.currentStepInfo.State = MissionState.Completed;

        if(tutorialStageState.currentStepInfo.savePoint)
        {
            SaveConditonTutorialState(tutorialStageState.currentStepInfo.ralateConditionStage);
        }
        tutorialStageState.MoveNextStep();
    }

    /// <summary>
    /// Binds childNode to the first step of its condition stage that has the same step type and a
    /// matching extra condition. It copies the text, hints and completion settings onto the item,
    /// then refreshes the stage so the step can show or complete at once. Returns false when the
    /// stage is unknown, when a Completed step of that type comes before any match, when nothing
    /// matches, or when the matching step is already bound.
    /// </summary>
    private bool RegisterConditionChildNode(ITutorialItem childNode)
    {
        ConditionTutorialStageState tutorialStageState = null;
        if (!conditionStageDictionary.TryGetValue(childNode.ConditionStage, out tutorialStageState))
            return false;
        ConditionTutorialStepItem stepState = null;
        foreach (var item in tutorialStageState.stepList)
        {
            if (item.State == MissionState.Completed && item.stepType == childNode.Step)
            {
                return false;
            }
            if (item.stepType == childNode.Step && childNode.IsSameExtraCondition(item.extraValue))
            {
                stepState = item;
                break;
            }
        }
        // One item per step: a second item for an already bound step is rejected, not swapped in.
        if (stepState == null || stepState.tutorialItem != null)
        {
            return false;
        }
        stepState.tutorialItem = childNode;
        childNode.Content = GetTutorialContent(stepState);
        childNode.Hint = stepState.hint;
        childNode.HintAudio = stepState.hintAudio;
        childNode.HintPosition = stepState.hintPosition;

        // Starts disabled. RefreshConditionTutorialState enables or shows it only if its step is
        // the current one.
        childNode.EnableTutorial = false;
        childNode.ExtraConditionValue = stepState.extraValue;
        childNode.CompleteFunction = stepState.completeFunction;
        RefreshConditionTutorialState(childNode);
        return true;
    }

    /// <summary>
    /// Predicts whether a deferred registration would bind, using the same matching rules but
    /// changing nothing. RegisterTutorialChildNode returns this result when it queues a
    /// registration. In the condition branch the loop keeps the last match, while
    /// RegisterConditionChildNode stops at the first.
    /// </summary>
    private bool CheckRegisterSuccess(ITutorialItem childNode)
    {
        if(childNode.IsConditionTutorial)
        {
            ConditionTutorialStageState tutorialStageState = null;
            if (!conditionStageDictionary.TryGetValue(childNode.ConditionStage, out tutorialStageState))
                return false;
            ConditionTutorialStepItem stepState = null;
            foreach (var item in tutorialStageState.stepList)
            {
                if (item.State == MissionState.Completed && item.stepType == childNode.Step)
                {
                    return false;
                }
                if (item.stepType == childNode.Step && childNode.IsSameExtraCondition(item.extraValue))
                {
                    stepState = item;
                }
            }
            if (stepState == null || stepState.tutorialItem != null)
            {
                return false;
            }
        }
        else
        {
            TutorialStageState tutorialStageState = null;
            if(!stageDictionary.TryGetValue(childNode.Stage, out tutorialStageState))
                return false;
            TutorialGuideStepItem stepState = null;
            foreach (var item in tutorialStageState.stepList)
            {
                if (item.State == MissionState.Completed && item.stepType == childNode.Step)
                {
                    return false;
                }
                if (item.stepType == childNode.Step && childNode.IsSameExtraCondition(item.extraValue))
                {
                    stepState = item;
                }
            }

            if (stepState == null || stepState.tutorialItem != null)
            {
                return false;
            }
        }
        return true;
    }
#endregion


#region Common function

    /// <summary>
    /// Swaps the override step list into a condition stage whose flag bits are not yet set, moves
    /// the cursor to the first step and marks all the new steps Uncompleted. Stages already
    /// complete are left alone, as is every stage when forced tutorials are disabled. With several
    /// overriders for one stage, the last one wins.
    /// </summary>
    public void ReplaceWithOverrideConfig(ConditionTutorialStage stage)
    {
        if(CheckConditionStageStateComplete(stage) == true)
            return;
        foreach (var item in conditionOverriderConfig)
        {
            if(item.conditionStage == stage)
            {
                ConditionTutorialStageState tutorialStageState = null;
                if (!conditionStageDictionary.TryGetValue(stage, out tutorialStageState))
                    return;
                tutorialStageState.stepList = item.stepList;
                tutorialStageState.InitStageData();
                foreach (var subItem in tutorialStageState.stepList)
                {
                    subItem.State = MissionState.Uncompleted;
                }
            }
        }
    }

    /// <summary>
    /// Acts only when childNode is bound to its stage's current step, with the same step type and a
    /// matching extra condition. If the target is met, the current step and its autoSkipCount
    /// followers become Completed, any save points among them are saved, and the cursor moves on.
    /// Otherwise the item is shown: enabled directly when it has no content, completed at once if
    /// it has DisableView, or shown through the content panel.
    /// </summary>
    public void RefreshConditionTutorialState(ITutorialItem childNode)
    {
        ConditionTutorialStageState tutorialStageState = null;
        if (!conditionStageDictionary.TryGetValue(childNode.ConditionStage, out tutorialStageState))
            return;
        if (tutorialStageState.currentStepInfo == null ||
            tutorialStageState.currentStepInfo.stepType != childNode.Step)
            return;

        if(!childNode.IsSameExtraCondition(tutorialStageState.currentStepInfo.extraValue))
            return;
        
        if (tutorialStageState.currentStepInfo.CheckConditionSatisfied() == true)
        {
            for (var i = tutorialStageState.currentIndex;
                        i <= tutorialStageState.currentIndex + tutorialStageState.currentStepInfo.autoSkipCount;
                        i++)
            {
                tutorialStageState.stepList[i].State = MissionState.Completed;
                if (tutorialStageState.stepList[i].savePoint)
                {
                    SaveConditonTutorialState(tutorialStageState.stepList[i].ralateConditionStage);
                }
            }
            // Leaves the cursor on the last skipped step, so MoveNextStep's first increment lands
            // just past the block. For example, index 2 with autoSkipCount 2 marks steps 2 to 4,
            // and MoveNextStep continues from 5.
            tutorialStageState.currentIndex += tutorialStageState.currentStepInfo.autoSkipCount;
            childNode.EnableTutorial = false;
            tutorialStageState.MoveNextStep();
        }
        else
        {
            if (String.IsNullOrEmpty(childNode.Content) || tutorialStageState.currentStepInfo.disableContent)
            {
                childNode.EnableTutorial = true;
                if (childNode.DisableView)
                {
                    CompleteTutorialStageState(childNode);
                    childNode.EnableTutorial = false;
                }
            }
            else
            {
                EnableContentPanel(childNode);
            }
        }
    }

    /// <summary>
    /// Guide-stage counterpart of RefreshConditionTutorialState, limited to items of the current
    /// stage. After completing steps and advancing, it asks the server for the next stage once the
    /// stage's State reads Completed. When the target is not yet met, an item without content is
    /// only enabled; DisableView is not checked on this path.
    /// </summary>
    public void RefreshTutorialStageState(ITutorialItem childNode)
    {
        if (currentStage != childNode.Stage)
            return;
        TutorialStageState tutorialStageState = null;
        if(!stageDictionary.TryGetValue(currentStage, out tutorialStageState))
            return;
        
        if (tutorialStageState.currentStepInfo == null || 
            tutorialStageState.currentStepInfo.stepType != childNode.Step)
            return;

        if(!childNode.IsSameExtraCondition(tutorialStageState.currentStepInfo.extraValue))
            return;

        if (tutorialStageState.currentStepInfo.CheckConditionSatisfied() == true)
        {
            for (var i = tutorialStageState.currentIndex;
                        i <= tutorialStageState.currentIndex + tutorialStageState.currentStepInfo.autoSkipCount;
                        i++)
            {
                tutorialStageState.stepList[i].State = MissionState.Completed;
            }
            tutorialStageState.currentIndex += tutorialStageState.currentStepInfo.autoSkipCount;
            childNode.EnableTutorial = false;
            tutorialStageState.MoveNextStep();
            // State treats a leading open Low step as done, so the stage can be reported finished
            // while such a step remains.
            if (tutorialStageState.State == MissionState.Completed)
            {
                // Requests the next enum value. currentStage itself changes only when
                // Client_ReplySetTutorialStateEvent receives a successful reply.
                ClientService.Instance.ServerService.SetTutorialState((int)currentStage + 1);
            }
        }
        else
        {
            if (String.IsNullOrEmpty(childNode.Content) || tutorialStageState.currentStepInfo.disableContent)
            {
                childNode.EnableTutorial = true;
            }
            else
            {
                EnableContentPanel(childNode);
            }
        }
    }
#endregion


#region Mask control

    /// <summary>
    /// Opens the content panel with the item's text and hides the tap hand, drag hand and mask
    /// while it is open. The item is remembered so that ExitContentPanel can finish it, and any
    /// Animator under the panel gets its Open parameter set.
    /// </summary>
    public void EnableContentPanel(ITutorialItem tutorialItem)
    {
        currentProcessingItem = tutorialItem;
        contentPanel.SetActive(true);
        contentText.text = currentProcessingItem.Content;
        hand.gameObject.SetActive(false);
        dragHand.gameObject.SetActive(false);
        mask.gameObject.SetActive(false);
        var animator = contentPanel.GetComponentInChildren<Animator>();
        if (animator)
        {
            animator.SetBool("Open", true);
        }

        if (tutorialItem.EnableHightLight)
        {
            tutorialItem.EnableHightLight = true;
        }
    }

    /// <summary>
    /// Starts the close animation and schedules deactivation after delayExitContentTime. Any
    /// pending exit is stopped first, so the remembered item is finished only once.
    /// </summary>
    public void DelayExitContentPanel()
    {
        var animator = contentPanel.GetComponentInChildren<Animator>();
        if (animator)
        {
            animator.SetBool("Open", false);
        }
        if (exitContentCoroutine != null)
        {
            StopCoroutine(exitContentCoroutine);
        }
        exitContentCoroutine = StartCoroutine(ExitContentPanel());
    }

    /// <summary>
    /// After the delay, hides the panel and hands control back to the remembered item: a
    /// highlighted item loses its highlight, any other item is enabled. An item with DisableView is
    /// then completed with force, skipping the target-value check, and disabled again.
    /// </summary>
    public IEnumerator ExitContentPanel()
    {
        yield return new WaitForSeconds(delayExitContentTime);
        contentPanel.SetActive(false);

        if(currentProcessingItem != null)
        {
            var item = currentProcessingItem;
            // Cleared before completion runs, so an EnableContentPanel call made while completing
            // (for the next step) keeps its new item.
            currentProcessingItem = null;
            if (item.EnableHightLight)
            {
                item.EnableHightLight = false;
            }
            else
            {
                item.EnableTutorial = true;
            }
            if (item.DisableView)
            {
                instance.CompleteTutorialStageState(item, true);
                item.EnableTutorial = false;
            }
        }
    }

    /// <summary>
    /// Sends the current flag with the stage's bits added. conditionTutorialFlag changes only when
    /// the reply reports success.
    /// </summary>
    public void SaveConditonTutorialState(ConditionTutorialStage stage)
    {
        Debug.Log("Save stage info " + stage.ToString());
        var flag = conditionTutorialFlag | (uint)stage;
        ClientService.Instance.ServerService.SetTutorialFlag(flag);
    }



    /// <summary>
    /// True when any bit of stage is set in the stored flag. Always true when forced tutorials are
    /// disabled.
    /// </summary>
    public bool CheckConditionStageStateComplete(ConditionTutorialStage stage)
    {
        if (disableForceTutorial)
            return true;
        return (conditionTutorialFlag & (uint)stage) != 0;
    }
    
    /// <summary>
    /// Relies on enum order: stages below currentStage are finished, the current stage is not.
    /// </summary>
    public bool CheckStageComplete(GuideStageType stage)
    {
        return currentStage > stage;
    }

    public void ForceSaveUnlockCharacter()
    {
    }

    /// <summary>
    /// Sets extraCondition on every unlock entry whose systemType equals stage.
    /// </summary>
    public void ForceEnableCondition(ConditionTutorialStage stage)
    {
        foreach (var item in unlockSystemData)
        {
            if (item.systemType == stage)
            {
                item.extraCondition = true;
            }
        }
    }

    /// <summary>
    /// Returns the targetLevel of the first unlock entry for the system, or 0 when no entry
    /// matches.
    /// </summary>
    public int GetUnlockCondition(ConditionTutorialStage stage)
    {
        foreach (var item in unlockSystemData)
        {
            if (item.systemType == stage)
            {
                return item.targetLevel;
            }
        }
        return 0;
    }

    public ConditionTutorialStage SaveUnlockSystemInfo(int currentLevel)
    {
        foreach (var item in unlockSystemData)
        {
        }
        return ConditionTutorialStage.None;
    }

#endregion


#region Community function
    /// <summary>
    /// Rebuilds the lookups, which Clean empties, and requests the stage and the flag from the
    /// server. The two replies drive RefreshTutorialData and the condition reset.
    /// </summary>
    public void Init()
    {
        this.SetupTutorialStageState();
        var service = Gravity.Farm.ClientService.Instance;
        service.ServerService.GetTutorialState();
        service.ServerService.GetTutorialFlag();
    }

    /// <summary>
    /// Resets runtime state for a new session. Queued actions are dropped, not replayed. The
    /// emptied dictionaries make registrations fail until Init rebuilds them. Fields are set
    /// directly, which skips the property setters and their replay and mask side effects.
    /// </summary>
    public void Clean()
    {
        if(pendingRegisterActions != null)
            this.pendingRegisterActions.Clear();
        if (pendingConflictActions != null)
            this.pendingConflictActions.Clear();
        if(stageDictionary != null) 
            this.stageDictionary.Clear();
        if(conditionStageDictionary != null)
            this.conditionStageDictionary.Clear();
        this.conditionTutorialFlag = 0;
        this.useOpaqueMask = false;
        this.autoMoveToLevelNodePanel = false;
        this.unlockingSystem = false;
        this.currentStage = GuideStageType.None;
        this.currentProcessingItem = null;
        this.levelOverlapPanelEnabled = false;
    }

    /// <summary>
    /// Maps a world point seen by camera to the same screen position under renderCamera. The screen
    /// depth is dropped before converting back to world space, and z is then set to distance.
    /// </summary>
    public Vector3 TransformPosition(Vector3 position,Camera camera)
    {
        var node = camera.WorldToScreenPoint(position);
        node.z = 0;
        var real = renderCamera.ScreenToWorldPoint(node);
        real.z = distance;

        return real;
    }

    /// <summary>
    /// True hides the mask visually by setting its alpha to zero while leaving it active; false
    /// restores the color captured in Awake.
    /// </summary>
    public void EnableTransparenMask(bool flag)
    {
        if (flag)
        {
            var tmp = mask.color;
            tmp.a = 0;
            mask.color = tmp;
        }
        else
        {
            mask.color = originalMaskColor;
        }
    }

    public void DisableHand()
    {
        dragHand.gameObject.SetActive(false);
        hand.gameObject.SetActive(false);
        mask.gameObject.SetActive(false);
    }

    /// <summary>
    /// SetPositionData的基础设置逻辑，用于设置非mask的提示物体
    /// </summary>
    public void SetPositionIgnoreHand(Vector3 position, Transform other, bool beforeContent = false)
    {
        // Moves the object under renderRoot and copies renderRoot's layer to the whole subtree,
        // inactive children included, so renderCamera draws it. beforeContent makes it the last
        // sibling; otherwise it takes sibling index 1.
        other.SetParent(renderRoot);
        if (beforeContent)
        {
            other.SetAsLastSibling();
        }
        else
        {
            other.SetSiblingIndex(1);
        }
        
        other.transform.position = position;
        other.transform.localScale = Vector3.one;

        foreach (var item in other.GetComponentsInChildren<Transform>(true))
        {
            item.gameObject.layer = renderRoot.gameObject.layer;
        }
    }

    /// <summary>
    /// 设置位置数据而且顺便开关手mask，负责绝大多数点击事件的设置
    /// </summary>
    public void SetPositionData(Vector3 position, Transform other, bool needHand, Transform dragTarget)
    {
        // Same placement as SetPositionIgnoreHand, always at sibling index 1.
        other.SetParent(renderRoot);
        other.SetSiblingIndex(1);
        other.transform.position = position;
        other.transform.localScale = Vector3.one;

        foreach (var item in other.GetComponentsInChildren<Transform>(true))
        {
            item.gameObject.layer = renderRoot.gameObject.layer;
        }


        // The hand and mask are set up only when the tap hand is not already active; dragHand is
        // not tested. The mask is shown even when no hand is needed.
        if (!hand.gameObject.activeInHierarchy)
        {
            if (needHand)
            {
                // A drag target selects the drag hand, which Update then slides from position
                // toward the target. Without one, the tap hand sits at position.
                if(dragTarget != null)
                {
                    handIsDrag = true;
                    handDragTarget = dragTarget;
                    isDraging = true;
                    dragTimer.Reset();

                    startDragPoint = position;
                    dragHand.transform.position = position;
                    dragHand.gameObject.SetActive(true);
                }
                else
                {
                    handIsDrag = false;
                    hand.transform.position = position;
                    hand.gameObject.SetActive(true);
                }
            }
            mask.gameObject.SetActive(true);
        }
    }

    public void SetHint(string hint, Vector2 position)
    {
        if (hintText != null)
        {
            // hint is a localization key and is looked up before display. position is local to
            // hintNode's parent.
            hintText.text = Localization.Instance.Get(hint);
        }

        if (hintNode != null)
        {
            hintNode.transform.localPosition = position;
        }
    }

    public void ResetToLevelPanel()
    {
        TutorialStageState tutorialStageState = null;
        if (!stageDictionary.TryGetValue(currentStage, out tutorialStageState))
            return;
    }

    public void ResetToLevelNodePanel()
    {
        TutorialStageState tutorialStageState = null;
        if(!stageDictionary.TryGetValue(currentStage, out tutorialStageState))
            return;
    }

    public void MoveToLevelNodePanel()
    {
    }

    public void ResetToChallengeButton()
    {
        TutorialStageState tutorialStageState = null;
        if (!stageDictionary.TryGetValue(currentStage, out tutorialStageState))
            return;
    }

    /// <summary>
    /// Entry point when an item reports completion. Condition items go to
    /// CompleteConditionTutorial. Guide items count only for the current stage and current step
    /// type, and, unless force is set, only once the target value is reached. The step is marked
    /// Completed and the cursor advances while any step is still open. If State then reads
    /// Completed, the next stage is requested from the server.
    /// </summary>
    public void CompleteTutorialStageState(ITutorialItem childNode, bool force = false)
    {
        if(childNode.IsConditionTutorial)
        {
            CompleteConditionTutorial(childNode, force);
            return;
        }
        if (currentStage != childNode.Stage)
            return;
        TutorialStageState tutorialStageState = null;
        if(!stageDictionary.TryGetValue(currentStage, out tutorialStageState))
            return;
        if (tutorialStageState.currentStepInfo == null ||
            tutorialStageState.currentStepInfo.stepType != childNode.Step)
            return;
        if (!force && tutorialStageState.currentStepInfo.CheckConditionSatisfied() == false)
        {
            if(enableDebug)
                Debug.LogFormat("{0}/{1} completed , but other condition not satisfied ", childNode.Stage, childNode.Step);
            return;
        }
        if (enableDebug)
            Debug.LogFormat("{0}/{1} completed ", childNode.Stage, childNode.Step);
        childNode.EnableTutorial = false;
        tutorialStageState.currentStepInfo.State = MissionState.Completed;
        
        // Checking RealState lets the cursor keep advancing to open Low steps even after State
        // already reads Completed. Once every step is done, the cursor stays where it is.
        if (tutorialStageState.RealState != MissionState.Completed)
        {
            tutorialStageState.MoveNextStep();
        }
        // Checked after advancing, because MoveNextStep may have completed further satisfied
        // steps.
        if (tutorialStageState.State == MissionState.Completed)
        {
            ClientService.Instance.ServerService.SetTutorialState((int)currentStage + 1);
        }
    }

    /// <summary>
    /// Unbinds childNode only from a step it is actually bound to. Step and stage states are left
    /// unchanged.
    /// </summary>
    public void UnRegisterConditionChildNode(ITutorialItem childNode)
    {
        ConditionTutorialStageState tutorialStageState = null;
        if (!conditionStageDictionary.TryGetValue(childNode.ConditionStage, out tutorialStageState))
            return;
        ConditionTutorialStepItem stepState = null;
        foreach (var item in tutorialStageState.stepList)
        {
            if (item.stepType == childNode.Step && item.tutorialItem == childNode)
            {
                stepState = item;
            }
        }

        if (stepState == null || stepState.tutorialItem != childNode)
        {
            return;
        }
        stepState.tutorialItem = null;
    }

    private bool CheckConflictWithLevelPanel(ITutorialItem childNode)
    {
        return false;
    }

    public bool RegisterTutorialChildNode(ITutorialItem childNode)
    {
        if(UnlockingSystem == true)
        {
            // The queued replay calls this method again, so the item goes through the same checks
            // once unlocking ends.
            pendingRegisterActions.Enqueue(() =>
            {
                RegisterTutorialChildNode(childNode);
            });
            return CheckRegisterSuccess(childNode);
        }
        if(LevelOverlapPanelEnabled && CheckConflictWithLevelPanel(childNode) == true)
        {
            pendingConflictActions.Enqueue(() =>
            {
                RegisterTutorialChildNode(childNode);
            });
            return CheckRegisterSuccess(childNode);
        }

        // Condition items take their own path. Guide items below bind to a matching step of their
        // own stage, which need not be the current stage.
        if(childNode.IsConditionTutorial)
        {
            return RegisterConditionChildNode(childNode);
        }

        TutorialStageState tutorialStageState = null;
        if(!stageDictionary.TryGetValue(childNode.Stage, out tutorialStageState))
            return false;
        TutorialGuideStepItem stepState = null;
        foreach (var item in tutorialStageState.stepList)
        {
            // A Completed step of the same type seen before a match stops registration, so
            // finished steps do not show again.
            if (item.State == MissionState.Completed && item.stepType == childNode.Step)
            {
                return false;
            }
            // The loop has no break, so among several matching steps the last one in the list is
            // bound.
            if (item.stepType == childNode.Step && childNode.IsSameExtraCondition(item.extraValue))
            {
                stepState = item;
            }
        }

        if (stepState == null || stepState.tutorialItem != null)
        {
            return false;
        }
        stepState.tutorialItem = childNode;
        childNode.Hint = stepState.hint;
        childNode.HintAudio = stepState.hintAudio;
        childNode.HintPosition = stepState.hintPosition;
        childNode.Content = GetTutorialContent(stepState);

        childNode.EnableTutorial = false;
        childNode.ExtraConditionValue = stepState.extraValue;
        childNode.CompleteFunction = stepState.completeFunction;
        // Acts only if this item's stage and step are the current ones. Otherwise the item stays
        // disabled until MoveNextStep reaches its step and calls ApplyStepCommand.
        RefreshTutorialStageState(childNode);
        return true;
    }

    /// <summary>
    /// 为子级取消注册一个tutorial node
    /// </summary>
    public void UnRegisterTutorialChildNode(ITutorialItem childNode)
    {
        if(childNode.IsConditionTutorial)
        {
            UnRegisterConditionChildNode(childNode);
            return;
        }
        TutorialStageState tutorialStageState = null;
        if(!stageDictionary.TryGetValue(childNode.Stage, out tutorialStageState))
            return;
        TutorialGuideStepItem stepState = null;
        foreach (var item in tutorialStageState.stepList)
        {
            if (item.stepType == childNode.Step && item.tutorialItem == childNode)
            {
                stepState = item;
            }
        }

        if (stepState == null || stepState.tutorialItem != childNode)
        {
            return;
        }
        stepState.tutorialItem = null;
    }

    public string GetTutorialContent(TutorialGuideStepItem item)
    {
        string content = string.Empty;
        content = string.Format("{0}{1}", TutorialLoacalize, item.stepType.ToString());
        return Localization.Instance.Get(content);
    }

    /// <summary>
    /// Falls back to the step's configured content when the localized text is null or empty, so a
    /// condition step can be authored without a localization entry.
    /// </summary>
    public string GetTutorialContent(ConditionTutorialStepItem item)
    {
        string content = string.Empty;
        content = string.Format("{0}{1}", TutorialLoacalize, item.stepType.ToString());
        var localizaContent = Localization.Instance.Get(content);
        if(String.IsNullOrEmpty(localizaContent))
            localizaContent = item.content;
        return localizaContent;
    }

    /// <summary>
    /// Inspector helper that replaces the stage list with one empty stage for each GuideStageType
    /// value except None, discarding any configured steps.
    /// </summary>
    [ContextMenu("Init Stage List")]
    void InitStageList()
    {
        tutorialConfigData = new List<TutorialStageState>();
        foreach (GuideStageType item in Enum.GetValues(typeof(GuideStageType)))
        {
            if(item != GuideStageType.None)
                tutorialConfigData.Add(new TutorialStageState(item));
        }
    }

    /// <summary>
    /// 导出教学配置的多语言key
    /// </summary>
    static void OutputTutorialKey()
    {
        // Writes to the console every localization key that a step can request. ClickAvatar gets
        // three keys, with the suffixes 1, 2 and 3, instead of one.
        StringBuilder strBuilder = new StringBuilder();
        foreach (var item in Enum.GetNames(typeof(GuideStepType)))
        {
            if(item == "ClickAvatar")
            {
                strBuilder.AppendLine(string.Format("{0}{1}{2}", TutorialLoacalize, item,"1"));
                strBuilder.AppendLine(string.Format("{0}{1}{2}", TutorialLoacalize, item,"2"));
                strBuilder.AppendLine(string.Format("{0}{1}{2}", TutorialLoacalize, item,"3"));
            }
            else
                strBuilder.AppendLine(string.Format("{0}{1}", TutorialLoacalize, item));
        }
        Console.Write(strBuilder.ToString());
    }
#endregion

}
