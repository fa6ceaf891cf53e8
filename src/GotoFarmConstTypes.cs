using UnityEngine;
using UnityEngine.Events;
#if GotoLib_Object_Pool
using GotoLib.PoolingSystem;
using GotoLib.Utilities;
using GotoLib.Events;
#endif
using Gravity;
using Gravity.DataBinding;
using Gravity.Farm;

public interface ITutorialItem
{
    GuideStageType Stage { get; }
    GuideStepType Step { get; }
    int CurrentValue {get;}
    bool EnableTutorial {get; set;}
    string Hint {get; set;}
    string HintAudio {get; set; }
    Vector2 HintPosition {get; set;}
    string Content {get; set;}
    int ExtraConditionValue { set;}
    bool IsSameExtraCondition(int value);
    KPICompleteFunction CompleteFunction { set;}
    bool IsConditionTutorial {get;}
    ConditionTutorialStage ConditionStage {get;}
    bool DisableView { get;}
    bool EnableHightLight { get; set;}
}

public enum GuideStepType
{
    None = 0,
    ClickFarm = 1,
    ClickUnlockSpecies = 2,
    ChooseSpecies = 3,
    ClickShop = 4,
    ClickProduct1 = 5,
    ClickProduct2 = 6,
    ClickProduct3 = 7,
    Care = 8,
    Drag = 9,
    ClickStart = 10,
    Claim = 11,
    ClickSpecies = 12,
    ToCaterpillar = 13,
    ToBottle = 14,
}

public enum GuideStageType
{
    None,
    EnterFarm,
    UnlockSpecies,
    ChooseSpecies,
    Claim,
    ChoosePond,
    PondClaim,

    MaxCount,
}
