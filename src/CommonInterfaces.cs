/*
 * Contracts for ad and analytics providers, game-data modifiers, pooled and recyclable instances,
 * states, tasks and UI fly items. They hold only signatures, so implementations decide all
 * behaviour.
 */
using System;
using UnityEngine;
using Gravity.Farm;

public interface IAdProvider
{
    bool IsReady { get; }
    /// <summary>
    /// A C# event reaches only handlers attached at the moment it fires. A handler therefore has to
    /// be subscribed before Show or ShowImmediately to receive that call's AdsResult.
    /// </summary>
    event Action<AdsResult> CloseEvent;
    void Show(string adGroupID, AdsType adsType);
    void ShowImmediately(string adGroupID, AdsType adsType);
    void CloseImmediately(string adSceneID);
    bool IsRewardVideoAvailable(string adGroupID);
}

public interface IAnalyticsProvider
{
    bool EnableDebug { get; set; }
    void SendEvent(object obj);
    void SendStandardEvent(object obj);
}

public interface IDataModifier
{
    /// <summary>
    /// Modify returns nothing, so a modifier can act only by changing the GameDataSourceModel
    /// passed in.
    /// </summary>
    void Modify(GameDataSourceModel sourceModel);
}

public interface IDynamicGroupElement
{
    void Kill();
}

public interface IInstanceContainer
{
    void Recycle(GameObject instance);
}

public interface IItemModel
{
    ItemType ItemType { get; }
    string AssetName { get; }
    string ItemIcon { get; }
    string GradeName { get; }
}

public interface IJumpOverElement
{
    bool CanJumpOver { get; }
}

public interface IMoveGameElement
{
    void StopMove();
    bool IgoreKillEvent { set; }
}

public interface IRecyclableInstance
{
    void ActiveInstance();
    void DeActiveInstance();
    GameObject GameObject { get; }
}

public interface IState
{
    void OnEnter();
    void OnExit();
    void OnStateChange(string newState);
    void Update();
    void FixedUpdate();
    string Name { get; }
    string HierachicalName { get; }
}

public interface ITask
{
    /// <summary>
    /// StartTask returns nothing, so callers can follow the task only by polling Progress and
    /// IsDone.
    /// </summary>
    float Progress { get; }
    bool IsDone { get; }
    void StartTask();
}

public interface ITriggeredGameElement
{
    GameObject Trigger { get; }
    GameObject GameObject { get; }
    void OnTriggered();
}

public interface IUIFlyItem
{
    BooleanEvent TriggerEvent { get; set; }
    int FlyCount { get; set; }
    string IconName { get; set; }
    UIItemFlyManager.TargetType FlyItemType { get; set; }
    bool FlyDown { get; set; }
}
