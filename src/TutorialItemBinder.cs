/*
 * Attaches an on-screen element to a tutorial step and moves it onto the guide overlay while the
 * step is shown. Init runs once, either on the first Update with no blocking panel or after a
 * short frame countdown. It binds two data paths to CurrentValue and ExtraValue, registers with
 * TutorialGuideManager, and works out whether the extra comparison holds. When the manager
 * switches EnableTutorial, the element and its highlight targets are handed to the manager for
 * placement. Their parent, sibling index, layer and local transform are saved first so they can be
 * put back exactly. Registration is dropped on disable and retried on enable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Gravity.DataBinding;
using Gravity.Farm;
using UnityEngine;
using UnityEngine.UI;

public class TutorialItemBinder : MonoBehaviour, ITutorialItem
{
    /// <summary>
    /// Chooses how IsSameExtraCondition compares a queried value with the last value received from
    /// the extra-condition binding.
    /// </summary>
    public enum ConditionCheck
    {
        Equal,
        GreaterEqual,
        LessEqual
    }

    /// <summary>
    /// Saved placement of one highlight target, so the off branch of SetToTutorialPanel can put it
    /// back exactly as it was.
    /// </summary>
    public class TransformItem
    {
        public Transform parent;
        public int siblingIndex;
        public int layerIndex;
        public Vector3 localPosition;
        public Vector3 localScale;
        public int fxLayerIndex;
    }

    public GuideStageType stage;
    public GuideStepType step;

    /// <summary>
    /// Data path bound to CurrentValue; an empty path adds no binding.
    /// </summary>
    public string valuePath;
    /// <summary>
    /// Data path bound to ExtraValue; when empty, RecalculateCondition treats the extra condition
    /// as always met.
    /// </summary>
    public string extraConditionPath;
    public Text contentText;
    public Camera canvasCamera;
    public Transform targetView;

    public Transform dragTarget;
    /// <summary>
    /// Activated while the tutorial is on; falseTargets get the opposite state.
    /// </summary>
    public GameObject[] trueTargets;
    public GameObject[] falseTargets;
    public GameObject[] hightLightTargets;

    public bool disableTutorialView;
    public bool useTransparentMask;
    public bool isConditionTutorial;
    public ConditionTutorialStage conditionStage;

    public bool onlyContent;
    /// <summary>
    /// After a successful registration, moves pivot to the first sibling slot and zeroes its
    /// parent's local position.
    /// </summary>
    public bool setAtFirstSlibiling;
    public Transform pivot;
    public ConditionCheck conditioncCheck;
    public bool enableHightLight;
    /// <summary>
    /// Registration is only attempted while pivot is the first sibling; it also makes Init wait
    /// waitFrameCount frames.
    /// </summary>
    public bool onlyApplyFirstChild;
    public bool wait;

    /// <summary>
    /// While any of these panels is active in the hierarchy, Init returns early without marking
    /// itself done.
    /// </summary>
    [Header("Resolved Panels Conflict to Tutorial")]
    public GameObject[] conditionPanel;

    public bool needHand = true;
    /// <summary>
    /// With 2, Start sets the countdown to 2, the first Update lowers it to 1, and the second
    /// Update reaches 0 and calls Init.
    /// </summary>
    public int waitFrameCount = 2;
    private int currentFrame;

    private int currentValue;
    private bool enableTutorial;
    private string content;
    private string hint;
    private string hintAudio;
    private Vector2 hintPosition;
    private Func<bool> conditionFunc;
    /// <summary>
    /// Whether the completeFunc comparison currently holds; CurrentValue changes only reach the
    /// manager while this is true.
    /// </summary>
    private bool extraCondition;
    private int extraConditionValue;
    private KPICompleteFunction completeFunc;
    private int layerIndex;
    private int fxLayerIndex;
    private int sliblingIndex;
    /// <summary>
    /// Latest value delivered by the extra-condition binding, compared against extraConditionValue.
    /// </summary>
    private int runingTimeExtraValue;
    private IDataContext dataContext;
    private List<IBinding> bindingList;
    private Transform parentNode;
    private Dictionary<GameObject, TransformItem> hightLightItemDic;
    private Vector3 localPosition;
    private Vector3 localScale;
    private Quaternion localRotate;
    private bool init;
    /// <summary>
    /// True while the manager holds this item; the enable, disable and ExtraValue paths all check
    /// it before registering or unregistering again.
    /// </summary>
    private bool registerSuccess;
    private bool highLightEnabled;

    public GuideStageType Stage => stage;

    public GuideStepType Step => step;

    public Func<bool> ConditionFunc
    {
        get => conditionFunc;
        set => conditionFunc = value;
    }

    public int CurrentValue
    {
        get => currentValue;
        set
        {
            // Repeated values are ignored, so the manager is told about a change only once.
            if (currentValue == value)
            {
                return;
            }

            currentValue = value;

            // A new value completes the stage only while the extra comparison holds.
            if (!extraCondition)
            {
                return;
            }

            TutorialGuideManager.Instance.CompleteTutorialStageState(this);
        }
    }

    /// <summary>
    /// Reading returns the configured threshold, while writing receives the bound value and stores
    /// it in runingTimeExtraValue before re-testing the comparison.
    /// </summary>
    public int ExtraValue
    {
        get => extraConditionValue;
        set
        {
            if (onlyApplyFirstChild && pivot.GetSiblingIndex() != 0)
            {
                return;
            }

            runingTimeExtraValue = value;

            extraCondition = false;
            // Captured before the registration attempt below, so only an item that was already
            // registered asks the manager to refresh.
            var isChangeStageState = registerSuccess;
            if (gameObject.activeInHierarchy && !registerSuccess)
            {
                registerSuccess = TutorialGuideManager.Instance.RegisterTutorialChildNode(this);

                if (setAtFirstSlibiling && registerSuccess)
                {
                    pivot.parent.localPosition = Vector3.zero;
                    pivot.SetAsFirstSibling();
                }
            }

            // Compares the new value with the threshold, and extraCondition stays false unless a
            // case sets it. For example, with GreaterEqual and a threshold of 5, a value of 5
            // gives true and 4 gives false; Never always gives false and Always gives true.
            switch (completeFunc)
            {
                case KPICompleteFunction.Never:
                    extraCondition = false;
                    break;
                case KPICompleteFunction.Less:
                    if (value < extraConditionValue)
                    {
                        extraCondition = true;
                    }

                    break;
                case KPICompleteFunction.LessEqual:
                    if (value <= extraConditionValue)
                    {
                        extraCondition = true;
                    }

                    break;
                case KPICompleteFunction.Greater:
                    if (value > extraConditionValue)
                    {
                        extraCondition = true;
                    }

                    break;
                case KPICompleteFunction.GreaterEqual:
                    if (value >= extraConditionValue)
                    {
                        extraCondition = true;
                    }

                    break;
                case KPICompleteFunction.Equal:
                    if (value == extraConditionValue)
                    {
                        extraCondition = true;
                    }

                    break;
                case KPICompleteFunction.NotEqual:
                    if (value != extraConditionValue)
                    {
                        extraCondition = true;
                    }

                    break;
                case KPICompleteFunction.Always:
                    extraCondition = true;
                    break;
            }

            if (isChangeStageState)
            {
                // Condition tutorials are refreshed through their own manager call and skip the
                // stage refresh.
                if (isConditionTutorial)
                {
                    TutorialGuideManager.Instance.RefreshConditionTutorialState(this);
                    return;
                }

                TutorialGuideManager.Instance.RefreshTutorialStageState(this);
            }
        }
    }

    public bool EnableTutorial
    {
        get => enableTutorial;
        set
        {
            if (enableTutorial == value)
            {
                return;
            }

            enableTutorial = value;

            // Both target lists are switched before the element moves, so a shown or hidden child
            // is already in its new state when lifted.
            foreach (var item in trueTargets)
            {
                item.SetActive(enableTutorial);
            }

            foreach (var item in falseTargets)
            {
                item.SetActive(!enableTutorial);
            }

            SetToTutorialPanel(enableTutorial);
        }
    }

    public string Content
    {
        get => content;
        set
        {
            if (content == value)
            {
                return;
            }

            content = value;

            // An empty value is stored, but the label keeps its previous text.
            if (contentText && !string.IsNullOrEmpty(content))
            {
                contentText.text = content;
            }
        }
    }

    public string Hint
    {
        get => hint;
        set => hint = value;
    }

    public string HintAudio
    {
        get => hintAudio;
        set => hintAudio = value;
    }

    public Vector2 HintPosition
    {
        get => hintPosition;
        set => hintPosition = value;
    }

    public int ExtraConditionValue
    {
        get => extraConditionValue;
        set => extraConditionValue = value;
    }

    /// <summary>
    /// Setting this re-runs the comparison only while the condition is false; a condition that
    /// already holds stays true until the next ExtraValue.
    /// </summary>
    public KPICompleteFunction CompleteFunction
    {
        set
        {
            completeFunc = value;
            if (!extraCondition)
            {
                RecalculateCondition();
            }
        }
    }

    public bool IsConditionTutorial => isConditionTutorial;

    public ConditionTutorialStage ConditionStage => conditionStage;

    /// <summary>
    /// Acts only on items whose inspector flag enableHightLight is set, and never changes that
    /// flag. The getter returns the flag, which makes SetToTutorialPanel skip these items.
    /// </summary>
    public bool EnableHightLight
    {
        get => enableHightLight;
        set
        {
            if (enableHightLight)
            {
                SetHighLight(value);
            }
        }
    }

    /// <summary>
    /// Compares against the last bound extra value. For example, with GreaterEqual and a stored 7,
    /// asking for 5 gives true because 7 is at least 5, and asking for 9 gives false.
    /// </summary>
    public bool IsSameExtraCondition(int value)
    {
        switch (conditioncCheck)
        {
            case ConditionCheck.Equal:
                return value == runingTimeExtraValue;
            case ConditionCheck.GreaterEqual:
                return value <= runingTimeExtraValue;
            case ConditionCheck.LessEqual:
                return value >= runingTimeExtraValue;
        }

        return false;
    }

    public bool DisableView => onlyContent;

    #region unity

    /// <summary>
    /// The data context is looked up here so Init can add its bindings to it.
    /// </summary>
    private void Start()
    {
        hightLightItemDic = new Dictionary<GameObject, TransformItem>();

        dataContext = BindingUtility.FindDataContext(transform);

        if (onlyApplyFirstChild || wait)
        {
            currentFrame = waitFrameCount;
        }
    }

    private void OnDestroy()
    {
        if (dataContext != null)
        {
            dataContext.RemoveBinding(bindingList);
        }
    }

    /// <summary>
    /// With no countdown, Init is tried every frame; it returns immediately once done, and it
    /// retries while a conflicting panel is open.
    /// </summary>
    private void Update()
    {
        if (onlyApplyFirstChild || wait)
        {
            if (currentFrame > 0)
            {
                currentFrame--;
                if (currentFrame == 0)
                {
                    Init();
                }
            }
        }
        else
        {
            Init();
        }
    }

    /// <summary>
    /// Re-registers an item that was disabled after Init. It uses the same first-sibling gate as
    /// Init and then re-evaluates the stored extra value.
    /// </summary>
    private void OnEnable()
    {
        if (!init)
        {
            return;
        }

        if (registerSuccess)
        {
            return;
        }

        if (onlyApplyFirstChild && pivot.GetSiblingIndex() != 0)
        {
            return;
        }

        if (TutorialGuideManager.Instance)
        {
            registerSuccess = TutorialGuideManager.Instance.RegisterTutorialChildNode(this);

            if (setAtFirstSlibiling && registerSuccess)
            {
                pivot.parent.localPosition = Vector3.zero;
                pivot.SetAsFirstSibling();
            }
        }

        if (registerSuccess)
        {
            RecalculateCondition();
        }
    }

    private void LateUpdate()
    {
        var tutorialGuideMgr = TutorialGuideManager.Instance;
        var trans = transform;
        // While highlighted and moved away from its original parent, the element is placed each
        // frame at its saved local position within that parent, and the result is passed back to
        // the manager.
        if (highLightEnabled && trans.parent != parentNode && parentNode)
        {
            trans.position = parentNode.TransformPoint(localPosition);
            var oldDragTargetPosition = tutorialGuideMgr.TransformPosition(trans.position, canvasCamera);
            tutorialGuideMgr.SetPositionIgnoreHand(oldDragTargetPosition, trans, true);
        }
    }

    private void OnDisable()
    {
        if (!registerSuccess)
        {
            return;
        }

        if (TutorialGuideManager.Instance)
        {
            TutorialGuideManager.Instance.UnRegisterTutorialChildNode(this);
        }

        registerSuccess = false;
    }

    #endregion

    private IEnumerator AsynInit()
    {
        var count = waitFrameCount;
        while (count > 0)
        {
            count--;
            yield return null;
        }

        Init();
    }

    private void Init()
    {
        if (init)
        {
            return;
        }

        // Leaves init false, so the Update path can retry once the blocking panels close.
        if (!CheckPanelCondition())
        {
            return;
        }

        init = true;

        if (canvasCamera == null)
        {
            canvasCamera = FindCanvasCamera(transform);
        }

        // Starts as met, so a CurrentValue arriving before the extra comparison is evaluated can
        // still complete the stage.
        extraCondition = true;

        bindingList = new List<IBinding>();
        if (!string.IsNullOrEmpty(extraConditionPath))
        {
            // Binding targets are named by string and must match the ExtraValue and CurrentValue
            // properties above.
            bindingList.Add(new Binding(extraConditionPath, this, "ExtraValue"));
        }

        if (!string.IsNullOrEmpty(valuePath))
        {
            bindingList.Add(new Binding(valuePath, this, "CurrentValue"));
        }

        if (dataContext == null)
        {
            Debug.LogError("Failed to find DataContext", gameObject);
        }
        else
        {
            dataContext.AddBinding(bindingList);
        }

        // The ExtraValue setter can register this item too, so this only runs if no registration
        // has happened yet.
        if (!registerSuccess)
        {
            // A non-first child stays unregistered here, and OnEnable or a later ExtraValue can
            // register it instead.
            if (onlyApplyFirstChild && pivot.GetSiblingIndex() != 0)
            {
                return;
            }

            registerSuccess = TutorialGuideManager.Instance.RegisterTutorialChildNode(this);

            if (setAtFirstSlibiling && registerSuccess)
            {
                pivot.parent.localPosition = Vector3.zero;
                pivot.SetAsFirstSibling();
            }

            RecalculateCondition();
        }
    }

    /// <summary>
    /// Repeats the ExtraValue comparison using the stored runingTimeExtraValue. For example, with
    /// LessEqual, a threshold of 3 and a stored 0, the result is true.
    /// </summary>
    private void RecalculateCondition()
    {
        if (string.IsNullOrEmpty(extraConditionPath))
        {
            extraCondition = true;
            return;
        }

        extraCondition = false;
        switch (completeFunc)
        {
            case KPICompleteFunction.Never:
                extraCondition = false;
                break;
            case KPICompleteFunction.Less:
                if (runingTimeExtraValue < extraConditionValue)
                {
                    extraCondition = true;
                }

                break;
            case KPICompleteFunction.LessEqual:
                if (runingTimeExtraValue <= extraConditionValue)
                {
                    extraCondition = true;
                }

                break;
            case KPICompleteFunction.Greater:
                if (runingTimeExtraValue > extraConditionValue)
                {
                    extraCondition = true;
                }

                break;
            case KPICompleteFunction.GreaterEqual:
                if (runingTimeExtraValue >= extraConditionValue)
                {
                    extraCondition = true;
                }

                break;
            case KPICompleteFunction.Equal:
                if (runingTimeExtraValue == extraConditionValue)
                {
                    extraCondition = true;
                }

                break;
            case KPICompleteFunction.NotEqual:
                if (runingTimeExtraValue != extraConditionValue)
                {
                    extraCondition = true;
                }

                break;
            case KPICompleteFunction.Always:
                extraCondition = true;
                break;
        }
    }

    private Camera FindCanvasCamera(Transform current)
    {
        Canvas canvas = null;

        // Walks up the parents and stops at the first root canvas; if none is found, canvas ends
        // null and no camera is returned.
        while (current != null)
        {
            canvas = current.GetComponent<Canvas>();
            if (canvas != null && canvas.isRootCanvas)
            {
                break;
            }

            current = current.parent;
        }

        if (!canvas)
        {
            return null;
        }

        return canvas.worldCamera;
    }

    private void SetHighLight(bool flag)
    {
        var tutorialGuideMgr = TutorialGuideManager.Instance;

        var trans = transform;
        highLightEnabled = flag;

        // Saves parent, sibling index, layer and local position and scale, then hands the
        // transform to the manager without the pointing hand.
        if (flag)
        {
            sliblingIndex = trans.GetSiblingIndex();
            layerIndex = trans.gameObject.layer;
            parentNode = trans.parent;
            localPosition = trans.localPosition;
            localScale = trans.localScale;

            var dragTargetPosition = tutorialGuideMgr.TransformPosition(trans.position, canvasCamera);
            tutorialGuideMgr.SetPositionIgnoreHand(dragTargetPosition, trans, true);
        }
        else
        {
            // Restores the saved parent, sibling index and layer for the whole subtree. Rotation
            // is not saved, so it is reset to identity.
            trans.SetParent(parentNode);
            trans.SetSiblingIndex(sliblingIndex);

            foreach (var item in trans.GetComponentsInChildren<Transform>(true))
            {
                item.gameObject.layer = layerIndex;
            }

            trans.localPosition = localPosition;
            trans.localScale = localScale;
            trans.localRotation = Quaternion.identity;
        }
    }

    private void SetToTutorialPanel(bool flag)
    {
        // Items that opt out, or that use highlight mode, are never moved onto the panel.
        if (disableTutorialView || EnableHightLight)
        {
            return;
        }

        var tutorialGuideMgr = TutorialGuideManager.Instance;

        var trans = targetView ? targetView : transform;

        HorizontalOrVerticalLayoutGroup layout;
        if (flag)
        {
            sliblingIndex = trans.GetSiblingIndex();
            layerIndex = trans.gameObject.layer;
            parentNode = trans.parent;
            localPosition = trans.localPosition;
            localRotate = trans.localRotation;
            localScale = trans.localScale;

            // Only the first particle system found under the element sets fxLayerIndex; the
            // restore branch applies that layer to every particle system in the subtree.
            var particles = trans.GetComponentInChildren<ParticleSystem>(true);
            if (particles)
            {
                fxLayerIndex = particles.gameObject.layer;
            }

            var dragTargetPosition = tutorialGuideMgr.TransformPosition(trans.position, canvasCamera);
            tutorialGuideMgr.SetPositionData(dragTargetPosition, trans, needHand, dragTarget);

            tutorialGuideMgr.SetHint(hint, hintPosition);

            if (!string.IsNullOrEmpty(hintAudio))
            {
                GameAudioManager.SingleAudio(hintAudio);
            }

            // Each highlight target's placement is recorded in the dictionary before the manager
            // moves it, because the off branch reads it back by key.
            foreach (var item in hightLightTargets)
            {
                var transformItem = new TransformItem();

                transformItem.siblingIndex = item.transform.GetSiblingIndex();
                transformItem.layerIndex = item.layer;
                transformItem.parent = item.transform.parent;
                transformItem.localPosition = item.transform.localPosition;
                transformItem.localScale = item.transform.localScale;
                particles = item.transform.GetComponentInChildren<ParticleSystem>(true);
                if (particles)
                {
                    transformItem.fxLayerIndex = particles.gameObject.layer;
                }

                hightLightItemDic[item] = transformItem;

                var targetPosition = tutorialGuideMgr.TransformPosition(item.transform.position, canvasCamera);
                tutorialGuideMgr.SetPositionIgnoreHand(targetPosition, item.transform, false);
            }
        }
        else
        {
            tutorialGuideMgr.DisableHand();

            trans.SetParent(parentNode);
            trans.SetSiblingIndex(sliblingIndex);

            foreach (var item in trans.GetComponentsInChildren<Transform>(true))
            {
                // Particle-system objects get the saved effect layer back and everything else gets
                // the element's layer, so effects keep their own render layer.
                var p = item.GetComponent<ParticleSystem>();
                if (p)
                {
                    p.gameObject.layer = fxLayerIndex;
                }
                else
                {
                    item.gameObject.layer = layerIndex;
                }
            }

            trans.localRotation = localRotate;
            trans.localPosition = localPosition;
            trans.localScale = localScale;

            foreach (var item in hightLightTargets)
            {
                var t = hightLightItemDic[item];

                item.transform.SetParent(t.parent);
                item.transform.SetSiblingIndex(t.siblingIndex);
                foreach (var r in item.transform.GetComponentsInChildren<Transform>(true))
                {
                    var p = r.GetComponent<ParticleSystem>();
                    if (p)
                    {
                        p.gameObject.layer = t.fxLayerIndex;
                    }
                    else
                    {
                        r.gameObject.layer = t.layerIndex;
                    }
                }

                item.transform.localPosition = t.localPosition;
                item.transform.localScale = t.localScale;
                item.transform.localRotation = Quaternion.identity;
            }
        }

        if (useTransparentMask)
        {
            tutorialGuideMgr.EnableTransparenMask(flag);
        }

        // Disables the layout group while the element is lifted and re-enables it on restore,
        // which stops the group from re-arranging the remaining siblings in the meantime. It uses
        // pivot if set, otherwise the saved parent.
        layout = pivot
            ? pivot.GetComponent<HorizontalOrVerticalLayoutGroup>()
            : parentNode.transform.GetComponent<HorizontalOrVerticalLayoutGroup>();

        if (layout)
        {
            layout.enabled = !flag;
        }
    }

    private bool CheckPanelCondition()
    {
        // With no blocking panels configured, the check always passes.
        if (conditionPanel.Length == 0)
        {
            return true;
        }

        for (int i = 0; i < conditionPanel.Length; i++)
        {
            if (conditionPanel[i].activeInHierarchy)
            {
                return false;
            }
        }

        return true;
    }
}
