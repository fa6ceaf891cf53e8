using System;
using System.Collections.Generic;
using Lidgren.Network;
using Newtonsoft.Json;

namespace Gravity.Farm
{
    /// <summary>
    /// Wire forms of the game's types: DateTime and TimeSpan as 64-bit values, payload classes as
    /// JSON text, messages through their own Serialize, and message dictionaries as the entries
    /// changed since the last write.
    /// </summary>
    public static class NetBufferExtensions
    {
        public static void Write(this NetBuffer buffer, DateTime value)
        {
            buffer.Write(value.ToBinary());
        }

        public static DateTime ReadDateTime(this NetBuffer buffer)
        {
            return DateTime.FromBinary(buffer.ReadInt64());
        }

        public static void Write(this NetBuffer buffer, TimeSpan value)
        {
            buffer.Write(value.Ticks);
        }

        public static TimeSpan ReadTimeSpan(this NetBuffer buffer)
        {
            return TimeSpan.FromTicks(buffer.ReadInt64());
        }

        public static void WriteObject(this NetBuffer buffer, object obj)
        {
            buffer.Write(JsonConvert.SerializeObject(obj));
        }

        public static object ReadObject(this NetBuffer buffer, Type type)
        {
            return JsonConvert.DeserializeObject(buffer.ReadString(), type);
        }

        public static void WriteMessage(this NetBuffer buffer, IMessage message)
        {
            message.Serialize(buffer);
        }

        public static void ReadMessage(this NetBuffer buffer, IMessage message)
        {
            message.Deserialize(buffer);
        }

        /// <summary>
        /// The server document's fields and entries changed since the previous call, as the
        /// client's message reads them.
        /// </summary>
        public static NetBuffer GetMessageBuffer(this IMessage message)
        {
            var buffer = new NetBuffer();
            message.Serialize(buffer);
            return buffer;
        }

        /// <summary>
        /// Writes the entries of live that differ from shadow, the copy of what was last written,
        /// and brings shadow up to date. A removed key is written as 0 and the key; a new or
        /// replaced value as 1, the key and all its fields; a value with changed fields as 1, the
        /// key and those fields.
        /// </summary>
        public static void WriteMessageDictionaryDelta<TKey, TValue>(this NetBuffer buffer, IDictionary<TKey, TValue> live, IDictionary<TKey, TValue> shadow)
            where TValue : IMessage
        {
            var removed = new List<TKey>();
            foreach (var key in shadow.Keys)
            {
                if (!live.ContainsKey(key))
                {
                    removed.Add(key);
                }
            }

            var changed = new List<KeyValuePair<TKey, TValue>>();
            foreach (var entry in live)
            {
                TValue sent;
                var markable = entry.Value as IMarkable;
                if (!shadow.TryGetValue(entry.Key, out sent) || !ReferenceEquals(sent, entry.Value))
                {
                    if (markable != null)
                    {
                        markable.DirtyFlags = -1;
                    }
                    changed.Add(entry);
                }
                else if (markable == null || markable.DirtyFlags != 0)
                {
                    changed.Add(entry);
                }
            }

            buffer.Write(removed.Count + changed.Count);
            foreach (var key in removed)
            {
                buffer.Write((byte)0);
                WriteKey(buffer, key);
                shadow.Remove(key);
            }
            foreach (var entry in changed)
            {
                buffer.Write((byte)1);
                WriteKey(buffer, entry.Key);
                entry.Value.Serialize(buffer);
                shadow[entry.Key] = entry.Value;
            }
        }

        /// <summary>
        /// Applies what WriteMessageDictionaryDelta wrote. A value already held under its key reads
        /// the fields into that same object, so whoever listens to it keeps listening.
        /// </summary>
        public static void ReadMessageDictionaryDelta<TKey, TValue>(this NetBuffer buffer, IDictionary<TKey, TValue> live)
            where TValue : IMessage, new()
        {
            int count = buffer.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                byte kind = buffer.ReadByte();
                TKey key = ReadKey<TKey>(buffer);
                if (kind == 0)
                {
                    live.Remove(key);
                    continue;
                }

                TValue value;
                if (live.TryGetValue(key, out value))
                {
                    value.Deserialize(buffer);
                }
                else
                {
                    value = new TValue();
                    value.Deserialize(buffer);
                    live.Add(key, value);
                }
            }
        }

        private static void WriteKey<TKey>(NetBuffer buffer, TKey key)
        {
            object boxed = key;
            if (boxed is int)
            {
                buffer.Write((int)boxed);
            }
            else if (boxed is string)
            {
                buffer.Write((string)boxed);
            }
            else
            {
                throw new NotSupportedException("Dictionary key type " + typeof(TKey));
            }
        }

        private static TKey ReadKey<TKey>(NetBuffer buffer)
        {
            if (typeof(TKey) == typeof(int))
            {
                return (TKey)(object)buffer.ReadInt32();
            }
            if (typeof(TKey) == typeof(string))
            {
                return (TKey)(object)buffer.ReadString();
            }
            throw new NotSupportedException("Dictionary key type " + typeof(TKey));
        }
    }
}
