/*
 * Holds stored values in memory in four dictionaries, one each for int, float, string and bool,
 * and converts them to and from a single byte array. Each typed setter and getter first calls the
 * StorageBase hook, which logs, and then reads or writes its own dictionary; the generic
 * StorageBase methods choose the hook by the value's type. GetAsByteArray writes the bool, int,
 * float and string sections in that order, each as an Int32 count followed by its entries.
 * LoadFromBytes must read them back in exactly that order, and subclasses handle storing the array
 * itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public abstract class BinaryStorageBase : StorageBase
{
    /// <summary>
    /// One key can appear in more than one dictionary, because each setter writes only to its own
    /// type's map.
    /// </summary>
    private Dictionary<string, int> _intValues = new Dictionary<string, int>();
    private Dictionary<string, float> _floatValues = new Dictionary<string, float>();
    private Dictionary<string, string> _stringValues = new Dictionary<string, string>();
    private Dictionary<string, bool> _boolValues = new Dictionary<string, bool>();

    protected BinaryStorageBase()
    {
    }

    public override void DeleteKey(string key)
    {
        base.DeleteKey(key);
        // The dictionaries are checked in the order int, float, string, bool, and only the first
        // one holding the key loses it. The same key stored under another type survives.
        if (_intValues.ContainsKey(key))
        {
            Log("DeleteKey", "key '" + key + "' from 'int' collection.");
            _intValues.Remove(key);
        }
        else if (_floatValues.ContainsKey(key))
        {
            Log("DeleteKey", "key '" + key + "' from 'float' collection.");
            _floatValues.Remove(key);
        }
        else if (_stringValues.ContainsKey(key))
        {
            Log("DeleteKey", "key '" + key + "' from 'string' collection.");
            _stringValues.Remove(key);
        }
        else if (_boolValues.ContainsKey(key))
        {
            Log("DeleteKey", "key '" + key + "' from 'bool' collection.");
            _boolValues.Remove(key);
        }
    }

    public override void Clear()
    {
        base.Clear();
        _intValues.Clear();
        _floatValues.Clear();
        _stringValues.Clear();
        _boolValues.Clear();
    }

    protected override bool IsHasKey(string key)
    {
        // Returns true when any of the four dictionaries holds the key, not necessarily the one
        // for the type being read.
        return base.IsHasKey(key) && CheckKeyContains(key);
    }

    protected override void SetInt(string key, int value)
    {
        base.SetInt(key, value);
        _intValues[key] = value;
    }

    protected override void SetFloat(string key, float value)
    {
        base.SetFloat(key, value);
        _floatValues[key] = value;
    }

    protected override void SetString(string key, string value)
    {
        base.SetString(key, value);
        _stringValues[key] = value;
    }

    protected override void SetBool(string key, bool value)
    {
        base.SetBool(key, value);
        _boolValues[key] = value;
    }

    protected override int GetInt(string key)
    {
        base.GetInt(key);
        // Indexes the dictionary directly. If IsHasKey passed only because the key exists under
        // another type, this throws KeyNotFoundException, and the same is true of the other
        // getters.
        return _intValues[key];
    }

    protected override float GetFloat(string key)
    {
        base.GetFloat(key);
        return _floatValues[key];
    }

    protected override string GetString(string key)
    {
        base.GetString(key);
        return _stringValues[key];
    }

    protected override bool GetBool(string key)
    {
        base.GetBool(key);
        return _boolValues[key];
    }

    protected bool CheckKeyContains(string key)
    {
        Log("CheckKeyContains() key: " + key);
        if (_intValues.ContainsKey(key))
        {
            return true;
        }

        if (_floatValues.ContainsKey(key))
        {
            return true;
        }

        if (_stringValues.ContainsKey(key))
        {
            return true;
        }

        if (_boolValues.ContainsKey(key))
        {
            return true;
        }

        return false;
    }

    public byte[] GetAsByteArray()
    {
        Log("GetAsByteArray");
        List<byte> bytes = new List<byte>();

        // Empty storage serializes to 16 bytes, which are four Int32 zero counts. An int entry
        // adds its key's bytes from GetBytesWithLenght plus 4 value bytes; a bool entry adds 1
        // value byte.
        bytes.AddRange(BitConverter.GetBytes(_boolValues.Count));
        bytes.AddRange(GetBytesFromDictionary(_boolValues));
        bytes.AddRange(BitConverter.GetBytes(_intValues.Count));
        bytes.AddRange(GetBytesFromDictionary(_intValues));
        bytes.AddRange(BitConverter.GetBytes(_floatValues.Count));
        bytes.AddRange(GetBytesFromDictionary(_floatValues));
        bytes.AddRange(BitConverter.GetBytes(_stringValues.Count));
        bytes.AddRange(GetBytesFromDictionary(_stringValues));

        return bytes.ToArray();
    }

    protected byte[] PackData(byte[] data)
    {
        // Returns the data unchanged. Save applies this before writing and Load applies UnpackData
        // after reading, so the two methods must stay inverses of each other.
        return data;

    }

    protected byte[] UnpackData(byte[] cryptoData)
    {
        return cryptoData;
    }

    public void LoadFromBytes(byte[] bytes)
    {
        Log("LoadFromBytes");
        // Each section replaces its dictionary outright. If reading throws partway, from truncated
        // data or from a duplicate key reaching Add, earlier sections stay loaded and later ones
        // keep their old contents; BinaryStorage.Load then clears everything.
        using (var memStream = new MemoryStream(bytes))
        {
            using (var reader = new BinaryReader(memStream))
            {
                _boolValues = ReadBoolValues(reader);
                _intValues = ReadIntValues(reader);
                _floatValues = ReadFloatValues(reader);
                _stringValues = ReadStringValues(reader);
            }
        }
    }

    private Dictionary<string, float> ReadFloatValues(BinaryReader binaryReader)
    {
        Log("ReadIntValues");
        Dictionary<string, float> values = new Dictionary<string, float>();
        int vCount = binaryReader.ReadInt32();
        for (int vIndex = 0; vIndex < vCount; vIndex++)
        {

            // Each key is stored as an Int32 length followed by text read through GetString, which
            // has to match what GetBytesWithLenght writes.
            int vKeyLenght = binaryReader.ReadInt32();
            string vKeyValue = binaryReader.GetString(vKeyLenght);

            // A float is read back from the 4 raw bytes BitConverter wrote. At the end of the
            // stream ReadBytes returns fewer bytes, and ToSingle then throws.
            byte[] vValueBytes = binaryReader.ReadBytes(4);

            float vValue = BitConverter.ToSingle(vValueBytes, 0);

            values.Add(vKeyValue, vValue);

        }
        return values;
    }

    private Dictionary<string, int> ReadIntValues(BinaryReader binaryReader)
    {
        Log("ReadFloatValues");
        Dictionary<string, int> values = new Dictionary<string, int>();
        int vCount = binaryReader.ReadInt32();
        for (int vIndex = 0; vIndex < vCount; vIndex++)
        {

            int vKeyLenght = binaryReader.ReadInt32();
            string vKeyValue = binaryReader.GetString(vKeyLenght);

            int vValue = binaryReader.ReadInt32();

            values.Add(vKeyValue, vValue);

        }
        return values;
    }

    private Dictionary<string, string> ReadStringValues(BinaryReader binaryReader)
    {
        Log("ReadStringValues");
        Dictionary<string, string> values = new Dictionary<string, string>();
        int vCount = binaryReader.ReadInt32();
        for (int vIndex = 0; vIndex < vCount; vIndex++)
        {

            int vKeyLenght = binaryReader.ReadInt32();
            string vKeyValue = binaryReader.GetString(vKeyLenght);

            // A string value carries its own Int32 length and is read the same way as its key.
            int vValueLenght = binaryReader.ReadInt32();
            string vValue = binaryReader.GetString(vValueLenght);

            values.Add(vKeyValue, vValue);
        }
        return values;
    }

    private Dictionary<string, bool> ReadBoolValues(BinaryReader binaryReader)
    {
        Log("ReadStringValues");
        Dictionary<string, bool> values = new Dictionary<string, bool>();
        int vCount = binaryReader.ReadInt32();
        for (int vIndex = 0; vIndex < vCount; vIndex++)
        {

            int vKeyLenght = binaryReader.ReadInt32();
            string vKeyValue = binaryReader.GetString(vKeyLenght);

            // A bool takes one byte, matching the single byte that BitConverter.GetBytes(bool)
            // produces.
            byte[] vValueBytes = binaryReader.ReadBytes(1);

            bool vValue = BitConverter.ToBoolean(vValueBytes,0);

            values.Add(vKeyValue, vValue);
        }
        return values;
    }

    private byte[] GetBytesFromDictionary(Dictionary<string, string> dict)
    {
        Log("GetBytesFromDictionary", "vtype: string");
        List<byte> bytes = new List<byte>();
        foreach (KeyValuePair<string, string> vI in dict)
        {
            // The key and the value are each written with GetBytesWithLenght, matching the two
            // length-then-text reads in ReadStringValues.
            bytes.AddRange(vI.Key.GetBytesWithLenght());
            bytes.AddRange(vI.Value.GetBytesWithLenght());
        }
        return bytes.ToArray();
    }

    private byte[] GetBytesFromDictionary(Dictionary<string, int> dict)
    {
        Log("GetBytesFromDictionary", "vtype: int");
        List<byte> bytes = new List<byte>();
        foreach (KeyValuePair<string, int> vI in dict)
        {
            bytes.AddRange(vI.Key.GetBytesWithLenght());
            bytes.AddRange(BitConverter.GetBytes(vI.Value));
        }
        return bytes.ToArray();
    }

    private byte[] GetBytesFromDictionary(Dictionary<string, float> dict)
    {
        Log("GetBytesFromDictionary", "vtype: float");
        List<byte> bytes = new List<byte>();
        foreach (KeyValuePair<string, float> vI in dict)
        {
            bytes.AddRange(vI.Key.GetBytesWithLenght());
            bytes.AddRange(BitConverter.GetBytes(vI.Value));
        }
        return bytes.ToArray();
    }

    private byte[] GetBytesFromDictionary(Dictionary<string, bool> dict)
    {
        Log("GetBytesFromDictionary", "vtype: bool");
        List<byte> bytes = new List<byte>();
        foreach (KeyValuePair<string, bool> vI in dict)
        {
            bytes.AddRange(vI.Key.GetBytesWithLenght());
            bytes.AddRange(BitConverter.GetBytes(vI.Value));
        }
        return bytes.ToArray();
    }

}
