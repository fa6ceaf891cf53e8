/*
 * Sends analytics events to WBServiceProvider.SendEvent as a name plus string fields. An enum or
 * string event is sent as its own text with a null dictionary; any other object is sent under its
 * type name, with every public instance field turned into text by ToString (a null field into an
 * empty string). SendStandardEvent does nothing.
 */
using System.Collections.Generic;
using System.Reflection;
using Gravity;
using Gravity.Platform.Android;
using UnityEngine;

public class VIAnalyticsProvider : IAnalyticsProvider
{
    /// <summary>
    /// 是否需要Debug（Log）
    /// </summary>
    bool enableDebug;

    WBServiceProvider serviceProvider;

    public bool EnableDebug
    {
        get;
        set;
    }

    public VIAnalyticsProvider()
    {
        serviceProvider = WBServiceProvider.Instance;
    }

    public void SendEvent(object obj)
    {
        if (EnableDebug)
        {
            Debug.LogFormat("SendUnityEvent. event={0}", obj.ToJson());
        }

        var type = obj.GetType();

        Dictionary<string, string> dict = null;
        string eventName = null;

        //检测是否Enum 或者 string
        if (type.IsEnum || type == typeof(string))
        {
            //是Enum或者string，那么直接传入字符串
            eventName = obj.ToString();
        }
        else
        {
            //不是Enum或者string，那么使用event的类型作为类名，然后把公共字段的值转成字符串放入字典
            eventName = type.Name;
            dict = new Dictionary<string, string>();
            FieldInfo[] fieldInfos = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
            foreach (var fieldInfo in fieldInfos)
            {
                var fieldType = fieldInfo.FieldType;
                var fieldName = fieldInfo.Name;
                // A field left null is sent as an empty string.
                var value = System.Convert.ToString(fieldInfo.GetValue(obj));
                if (fieldType.IsEnum)
                {
                    value = value.ToString();
                }
                dict.Add(fieldName, value);
            }
        }

        serviceProvider.SendEvent(eventName, dict);
    }

    public void SendStandardEvent(object obj)
    {
    }
}
