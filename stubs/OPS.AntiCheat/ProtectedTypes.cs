// Stand-in for OPS.AntiCheat.Field's protected value types: each holds its plain value and converts
// to and from it implicitly, so arithmetic, comparison and formatting work as on the plain type.
using System;

namespace OPS.AntiCheat.Field
{
    /// <summary>
    /// These structs keep the plain value in m_Value, unlike the library's protected types, which
    /// hold it masked in memory and report a changed value through FieldCheatDetector; nothing here
    /// masks or checks it, so no field ever raises a detection.
    /// </summary>
    [Serializable]
    public struct ProtectedInt32 : IEquatable<ProtectedInt32>
    {
        int m_Value;
        public ProtectedInt32(int value) { m_Value = value; }
        public static implicit operator ProtectedInt32(int value) => new ProtectedInt32(value);
        public static implicit operator int(ProtectedInt32 p) => p.m_Value;
        public static ProtectedInt32 operator ++(ProtectedInt32 p) => new ProtectedInt32(p.m_Value + 1);
        public bool Equals(ProtectedInt32 other) => m_Value == other.m_Value;
        public override bool Equals(object obj) => obj is ProtectedInt32 p ? Equals(p) : obj is int i && i == m_Value;
        public override int GetHashCode() => m_Value.GetHashCode();
        public override string ToString() => m_Value.ToString();
    }

    [Serializable]
    public struct ProtectedFloat : IEquatable<ProtectedFloat>
    {
        float m_Value;
        public ProtectedFloat(float value) { m_Value = value; }
        public static implicit operator ProtectedFloat(float value) => new ProtectedFloat(value);
        public static implicit operator float(ProtectedFloat p) => p.m_Value;
        public bool Equals(ProtectedFloat other) => m_Value.Equals(other.m_Value);
        public override bool Equals(object obj) => obj is ProtectedFloat p ? Equals(p) : obj is float f && f.Equals(m_Value);
        public override int GetHashCode() => m_Value.GetHashCode();
        public override string ToString() => m_Value.ToString();
    }

    [Serializable]
    public struct ProtectedDouble : IEquatable<ProtectedDouble>
    {
        double m_Value;
        public ProtectedDouble(double value) { m_Value = value; }
        public static implicit operator ProtectedDouble(double value) => new ProtectedDouble(value);
        public static implicit operator double(ProtectedDouble p) => p.m_Value;
        public bool Equals(ProtectedDouble other) => m_Value.Equals(other.m_Value);
        public override bool Equals(object obj) => obj is ProtectedDouble p ? Equals(p) : obj is double d && d.Equals(m_Value);
        public override int GetHashCode() => m_Value.GetHashCode();
        public override string ToString() => m_Value.ToString();
    }

    [Serializable]
    public struct ProtectedBool : IEquatable<ProtectedBool>
    {
        bool m_Value;
        public ProtectedBool(bool value) { m_Value = value; }
        public static implicit operator ProtectedBool(bool value) => new ProtectedBool(value);
        public static implicit operator bool(ProtectedBool p) => p.m_Value;
        public bool Equals(ProtectedBool other) => m_Value == other.m_Value;
        public override bool Equals(object obj) => obj is ProtectedBool p ? Equals(p) : obj is bool b && b == m_Value;
        public override int GetHashCode() => m_Value.GetHashCode();
        public override string ToString() => m_Value.ToString();
    }

    [Serializable]
    public struct ProtectedString : IEquatable<ProtectedString>
    {
        string m_Value;
        public ProtectedString(string value) { m_Value = value; }
        public static implicit operator ProtectedString(string value) => new ProtectedString(value);
        public static implicit operator string(ProtectedString p) => p.m_Value;
        public bool Equals(ProtectedString other) => m_Value == other.m_Value;
        public override bool Equals(object obj) => obj is ProtectedString p ? Equals(p) : obj is string s && s == m_Value;
        public override int GetHashCode() => m_Value?.GetHashCode() ?? 0;
        public override string ToString() => m_Value ?? "";
    }
}
