/*
 * Extension shortcuts that run Json.NET's default settings on any object or JSON string.
 */
using Newtonsoft.Json;

namespace Gravity
{
    public static class JsonExtensions
    {
        public static string ToJson(this object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T FromJson<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
