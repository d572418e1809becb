// Stand-in for CodeStage Anti-Cheat Toolkit's obscured types: each keeps its value and converts
// to and from the plain type as the game's code uses it. Nothing is hidden in memory.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        private readonly int value;

        private ObscuredInt(int value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.value;
        }

        public static ObscuredInt operator ++(ObscuredInt value)
        {
            return new ObscuredInt((int)(value.value + 1));
        }

        public static ObscuredInt operator --(ObscuredInt value)
        {
            return new ObscuredInt((int)(value.value - 1));
        }

        public bool Equals(ObscuredInt other)
        {
            return this.value.Equals(other.value);
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredInt other && this.Equals(other);
        }

        public override int GetHashCode()
        {
            return this.value.GetHashCode();
        }

        public override string ToString()
        {
            return this.value.ToString();
        }
    }

    [Serializable]
    public struct ObscuredUInt : IEquatable<ObscuredUInt>
    {
        private readonly uint value;

        private ObscuredUInt(uint value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredUInt(uint value)
        {
            return new ObscuredUInt(value);
        }

        public static implicit operator uint(ObscuredUInt value)
        {
            return value.value;
        }

        public static ObscuredUInt operator ++(ObscuredUInt value)
        {
            return new ObscuredUInt((uint)(value.value + 1));
        }

        public static ObscuredUInt operator --(ObscuredUInt value)
        {
            return new ObscuredUInt((uint)(value.value - 1));
        }

        public bool Equals(ObscuredUInt other)
        {
            return this.value.Equals(other.value);
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredUInt other && this.Equals(other);
        }

        public override int GetHashCode()
        {
            return this.value.GetHashCode();
        }

        public override string ToString()
        {
            return this.value.ToString();
        }
    }

    [Serializable]
    public struct ObscuredLong : IEquatable<ObscuredLong>
    {
        private readonly long value;

        private ObscuredLong(long value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredLong(long value)
        {
            return new ObscuredLong(value);
        }

        public static implicit operator long(ObscuredLong value)
        {
            return value.value;
        }

        public static ObscuredLong operator ++(ObscuredLong value)
        {
            return new ObscuredLong((long)(value.value + 1));
        }

        public static ObscuredLong operator --(ObscuredLong value)
        {
            return new ObscuredLong((long)(value.value - 1));
        }

        public bool Equals(ObscuredLong other)
        {
            return this.value.Equals(other.value);
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredLong other && this.Equals(other);
        }

        public override int GetHashCode()
        {
            return this.value.GetHashCode();
        }

        public override string ToString()
        {
            return this.value.ToString();
        }
    }

    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>
    {
        private readonly float value;

        private ObscuredFloat(float value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredFloat(float value)
        {
            return new ObscuredFloat(value);
        }

        public static implicit operator float(ObscuredFloat value)
        {
            return value.value;
        }

        public static ObscuredFloat operator ++(ObscuredFloat value)
        {
            return new ObscuredFloat((float)(value.value + 1));
        }

        public static ObscuredFloat operator --(ObscuredFloat value)
        {
            return new ObscuredFloat((float)(value.value - 1));
        }

        public bool Equals(ObscuredFloat other)
        {
            return this.value.Equals(other.value);
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredFloat other && this.Equals(other);
        }

        public override int GetHashCode()
        {
            return this.value.GetHashCode();
        }

        public override string ToString()
        {
            return this.value.ToString();
        }
    }

    [Serializable]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        private readonly bool value;

        private ObscuredBool(bool value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredBool(bool value)
        {
            return new ObscuredBool(value);
        }

        public static implicit operator bool(ObscuredBool value)
        {
            return value.value;
        }

        public bool Equals(ObscuredBool other)
        {
            return this.value.Equals(other.value);
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredBool other && this.Equals(other);
        }

        public override int GetHashCode()
        {
            return this.value.GetHashCode();
        }

        public override string ToString()
        {
            return this.value.ToString();
        }
    }

    [Serializable]
    public sealed class ObscuredString : IEquatable<ObscuredString>
    {
        private readonly string value;

        private ObscuredString(string value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredString(string value)
        {
            return value == null ? null : new ObscuredString(value);
        }

        public static implicit operator string(ObscuredString value)
        {
            return ReferenceEquals(value, null) ? null : value.value;
        }

        public static bool operator ==(ObscuredString a, ObscuredString b)
        {
            return (string)a == (string)b;
        }

        public static bool operator !=(ObscuredString a, ObscuredString b)
        {
            return !(a == b);
        }

        public bool Equals(ObscuredString other)
        {
            return !ReferenceEquals(other, null) && this.value == other.value;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as ObscuredString);
        }

        public override int GetHashCode()
        {
            return this.value.GetHashCode();
        }

        public override string ToString()
        {
            return this.value;
        }
    }
}
