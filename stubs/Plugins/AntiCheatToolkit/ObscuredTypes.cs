// Stands in for Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat.ObscuredTypes): value types that keep their
// value hidden (bit-rotated or xor-ed) next to a plain decoy copy; reading a value whose decoy was changed reports
// tampering to ObscuredCheatingDetector. Only implicit conversions to and from the plain type (no other numeric
// conversions), ++ on ObscuredInt, == on ObscuredInt and ObscuredString, also with the plain type (ObscuredFloat and
// ObscuredBool compare as their plain value), ToString of the plain value. Not IConvertible, so
// Convert.ChangeType(boxed, typeof(ObscuredX)) hands the box back. Leaves out crypto keys, randomisation and
// the vendor's serialization.
using System;
using System.Numerics;
using CodeStage.AntiCheat.Detectors;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        [SerializeField] private int _hidden;
        [SerializeField] private int _decoy;

        private ObscuredInt(int value)
        {
            _hidden = (int)BitOperations.RotateLeft((uint)value, 13);
            _decoy = value;
        }

        private int Value
        {
            get
            {
                int value = (int)BitOperations.RotateRight((uint)_hidden, 13);
                ObscuredCheatingDetector.Check(value == _decoy);
                return value;
            }
        }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.Value; }
        public static ObscuredInt operator ++(ObscuredInt value) { return new ObscuredInt(value.Value + 1); }
        public static bool operator ==(ObscuredInt a, ObscuredInt b) { return a.Value == b.Value; }
        public static bool operator !=(ObscuredInt a, ObscuredInt b) { return a.Value != b.Value; }
        public bool Equals(ObscuredInt other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is ObscuredInt && Equals((ObscuredInt)obj); }
        public override int GetHashCode() { return Value; }
        public override string ToString() { return Value.ToString(); }
    }

    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>
    {
        [SerializeField] private int _hidden;
        [SerializeField] private float _decoy;

        private ObscuredFloat(float value)
        {
            _hidden = (int)BitOperations.RotateLeft((uint)BitConverter.SingleToInt32Bits(value), 11);
            _decoy = value;
        }

        private float Value
        {
            get
            {
                int bits = (int)BitOperations.RotateRight((uint)_hidden, 11);
                ObscuredCheatingDetector.Check(bits == BitConverter.SingleToInt32Bits(_decoy));
                return BitConverter.Int32BitsToSingle(bits);
            }
        }

        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
        public static implicit operator float(ObscuredFloat value) { return value.Value; }
        public bool Equals(ObscuredFloat other) { return Value.Equals(other.Value); }
        public override bool Equals(object obj) { return obj is ObscuredFloat && Equals((ObscuredFloat)obj); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(); }
    }

    [Serializable]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        private const int TrueMark = 0x2D;

        [SerializeField] private int _hidden;
        [SerializeField] private bool _decoy;

        private ObscuredBool(bool value)
        {
            _hidden = value ? TrueMark : 0;
            _decoy = value;
        }

        private bool Value
        {
            get
            {
                bool value = _hidden == TrueMark;
                ObscuredCheatingDetector.Check(value == _decoy);
                return value;
            }
        }

        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool value) { return value.Value; }
        public bool Equals(ObscuredBool other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is ObscuredBool && Equals((ObscuredBool)obj); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(); }
    }

    /// <summary>
    /// A struct here, whereas the vendor's ObscuredString is a class: an unset field is not a null
    /// reference but a value that reads as a null string, and assigning one copies the struct
    /// rather than sharing an object.
    /// </summary>
    [Serializable]
    public struct ObscuredString : IEquatable<ObscuredString>
    {
        private const char Mask = '\u5A3C';

        [SerializeField] private char[] _hidden;
        [SerializeField] private string _decoy;

        private ObscuredString(string value)
        {
            _hidden = Flip(value == null ? null : value.ToCharArray());
            _decoy = value;
        }

        private string Value
        {
            get
            {
                string value = _hidden == null ? null : new string(Flip((char[])_hidden.Clone()));
                ObscuredCheatingDetector.Check(value == _decoy);
                return value;
            }
        }

        private static char[] Flip(char[] chars)
        {
            for (int i = 0; chars != null && i < chars.Length; i++)
            {
                chars[i] ^= Mask;
            }
            return chars;
        }

        public static implicit operator ObscuredString(string value) { return new ObscuredString(value); }
        public static implicit operator string(ObscuredString value) { return value.Value; }
        public static bool operator ==(ObscuredString a, ObscuredString b) { return a.Value == b.Value; }
        public static bool operator !=(ObscuredString a, ObscuredString b) { return a.Value != b.Value; }
        public bool Equals(ObscuredString other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is ObscuredString && Equals((ObscuredString)obj); }
        public override int GetHashCode() { return Value == null ? 0 : Value.GetHashCode(); }
        public override string ToString() { return Value; }
    }
}
