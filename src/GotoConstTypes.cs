using UnityEngine;
using UnityEngine.Events;
using System;
#if GotoLib_Object_Pool
using GotoLib.Utilities;
using GotoLib.PoolingSystem;
using GotoLib.Events;
#endif
using Gravity;
using Gravity.DataBinding;

[Flags]
public enum ConditionTutorialStage
{
    None = 0,
    EnterShop = 1 << 0,
    SellProduct = 1 << 1,
    Water = 1 << 2,
    Food = 1 << 3,
    Sunshine = 1 << 4,
    PondClean = 1 << 5,
    PondFood = 1 << 6,
    PondSunshine = 1 << 7,
    PondCook = 1 << 8,
    UnlockPond = 1 << 9,
    Invade = 1 << 10,
    PondInvade = 1 << 11,
    Destroy = 1 << 12,
    Caterpillar = 1 << 13,
}


public enum CookState
{
    BeforeCook,
    Cooking,
    Cooked,
    Finished,
}


public enum NestType
{
    Empty,
    Prepared,
    Occupy,
    HasEgg,
    Finish,
}


public enum MilkingState
{
    None,
    FirstStage,
    SecondStage,
    ThirdStage,
}

public enum ShellItemState
{
    Empty,
    Occupy,
    Happy,
    Gain,

}

public enum PestType
{
    Caterpillar,
    Locust,
    Spider,
    Mew,
}

public enum StepImportance
{
    Normal,
    Important,
    Low,
}

public enum MilkItemType
{
    Empty,
    Occupy,
    Tired,
    Comfortable,
    Prepared,
    Milking,
    Finish,
    Gain,
}
