// Stands in for the anti-cheat plug-in's ObscuredLong (CodeStage.AntiCheat.ObscuredTypes): a long
// kept in memory XOR'ed with a random key of its own, converted to and from long implicitly.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredLong : IEquatable<ObscuredLong>
    {
        readonly long cryptoKey;
        readonly long hiddenValue;

        ObscuredLong(long value)
        {
            cryptoKey = Random.Shared.NextInt64();
            hiddenValue = value ^ cryptoKey;
        }

        long Value { get { return hiddenValue ^ cryptoKey; } }

        public static implicit operator ObscuredLong(long value) { return new ObscuredLong(value); }
        public static implicit operator long(ObscuredLong value) { return value.Value; }

        // The game's SetProperty compares through EqualityComparer, so equal values must compare equal.
        public bool Equals(ObscuredLong other) { return Value == other.Value; }
    }
}
