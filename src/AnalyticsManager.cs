/*
 * A MonoBehaviour singleton that sends analytics events through an IAnalyticsProvider, either at
 * once or batched with repeats removed. PostEvent keeps only the latest event of each runtime
 * type; SendAll turns each into JSON, compares it with the JSON last seen for that type, sends
 * only when it differs, then empties the queue. SendEvent and SendStandardEvent check the event's
 * type before forwarding it. The instance is built on first access, survives scene loads, and is
 * forgotten when disabled so the next access builds a new one.
 */
using System;
using System.Collections.Generic;
using Gravity;
using UnityEngine;

public class AnalyticsManager : MonoBehaviour
{
    /// <summary>
    /// 是否需要Debug（Log）
    /// </summary>
    public bool enableDebug;

    /// <summary>
    /// 数据统计提供商
    /// </summary>
    [SerializeField]
    public AnalyticsProviderType providerType = AnalyticsProviderType.VIGame;
    IAnalyticsProvider currentProvider;


    /// <summary>
    /// 事件集合，同种类型的事件，后置的事件覆盖前置的事件
    /// </summary>
    Dictionary<Type, object> eventDictionary;

    /// <summary>
    /// 缓存表，用于检测两次相同事件
    /// </summary>
    Dictionary<Type, string> cachedDictionary;

    #region Singleton

    static AnalyticsManager instance = null;

    public static AnalyticsManager Instance
    {
        get
        {
            // Unity's overloaded bool check treats a destroyed component as false, so a destroyed
            // instance is replaced as well as a missing one.
            if (!instance)
            {
                instance = CreateInstance();
            }

            return instance;
        }
    }

    static AnalyticsManager CreateInstance()
    {
        GameObject obj = new GameObject("AnalyticsManager");

        //scene change instance null
        //(GameScene -> TitleScene -> GameScene)
        return obj.AddComponent<AnalyticsManager>();
    }

    void Awake()
    {
        // Awake runs inside AddComponent, so the provider and both dictionaries exist before
        // CreateInstance returns.
        CreateProvider();

        eventDictionary = new Dictionary<Type, object>();
        cachedDictionary = new Dictionary<Type, string>();

        DontDestroyOnLoad(gameObject);
    }

    private void OnDisable()
    {
        // Lets Instance create a fresh object the next time it is read after this one is disabled
        // or destroyed.
        instance = null;
    }
    #endregion

    /// <summary>
    /// 创建对应的Provider
    /// </summary>
    void CreateProvider()
    {
        currentProvider = new DummyAnalyticsProvider();
        currentProvider.EnableDebug = enableDebug;

        if (providerType == AnalyticsProviderType.VIGame)
        {
            currentProvider = new VIAnalyticsProvider();
            currentProvider.EnableDebug = enableDebug;
        }
    }

    /// <summary>
    /// 检查事件类型
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    bool CheckEventType(Type type)
    {
        // Checked in this order so primitives such as int or bool are rejected before the
        // value-type test; enums, strings, structs and classes pass. Example: 5 is rejected,
        // "Start" is accepted.
        if (type.IsPrimitive)
        {
            return false;
        }

        if (type.IsEnum || type == typeof(string))
        {
            return true;
        }

        if (type.IsValueType || type.IsClass)
        {
            return true;
        }

        return false;
    }

    #region Public API
    /// <summary>
    /// 只放入事件，不马上发送
    /// </summary>
    /// <param name="e"></param>
    public void PostEvent(object e)
    {
        if (e == null)
        {
            Debug.LogWarning("event is null");
            return;
        }

        var type = e.GetType();
        // Overwrites by type: posting two events of the same class before SendAll keeps only the
        // second.
        eventDictionary[type] = e;
    }

    /// <summary>
    /// 发送标准事件，不支持自定义
    /// </summary>
    /// <param name="e"></param>
    public void SendStandardEvent(object e)
    {
        if (e == null)
        {
            Debug.LogWarning("event is null");
            return;
        }

        var type = e.GetType();
        if (!CheckEventType(type))
        {
            Debug.LogErrorFormat("Invalid event type {0}", type);
            return;
        }

        currentProvider.SendStandardEvent(e);
    }

    /// <summary>
    /// 发送事件
    /// </summary>
    /// <param name="e"></param>
    public void SendEvent(object e)
    {
        if (e == null)
        {
            Debug.LogWarning("event is null");
            return;
        }

        var type = e.GetType();
        if (!CheckEventType(type))
        {
            Debug.LogErrorFormat("Invalid event type {0}", type);
            return;
        }

        currentProvider.SendEvent(e);
    }

    /// <summary>
    /// 发送并清楚放置的事件
    /// </summary>
    public void SendAll()
    {
        var it = eventDictionary.GetEnumerator();
        while (it.MoveNext())
        {
            var type = it.Current.Key;
            var e = it.Current.Value;

            // The JSON text is what duplicate detection compares, so two events with equal
            // serialized fields count as the same.
            var message = e.ToJson();

            //比较两次是否相同，如果是相同那么不发送，达到去重的效果
            var send = false;
            string cacheValue;
            if (!cachedDictionary.TryGetValue(type, out cacheValue))
            {
                send = true;
            }
            else
            {
                if (message != cacheValue)
                {
                    send = true;
                }
            }
            // Updated whether or not the event is sent and never cleared, so an identical event is
            // skipped in every later SendAll. Example: A{x=1} is sent, A{x=1} again is skipped,
            // A{x=2} is sent.
            cachedDictionary[type] = message;

            if (send)
            {
                // SendEvent still applies the type check, so a posted primitive is cached here but
                // logged as invalid instead of sent.
                SendEvent(e);
            }
        }

        // Cleared after the loop rather than inside it so the enumerator stays valid.
        eventDictionary.Clear();
    }

    #endregion
}
