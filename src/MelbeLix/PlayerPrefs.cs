/*
 * Keeps typed values in an in-memory Hashtable keyed by string and persists them to one file. Save
 * packs every non-null entry into a single string holding the escaped key, the encoded value and
 * the runtime type name. It stores that string in the SaveData singleton and writes it with
 * BinaryFormatter, and Load reverses these steps and replaces the table's contents. The static
 * constructor loads an existing file on first use of the class. Encode and GetTypeValue must agree
 * on type names, because the name that PackData writes selects the decoder on load.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelbeLix
{
/// <summary>
///  Provides Save and Load for floats, ints, strings, bools, DateTime's, Vector3's, Quaternions lists of the above.
///     Use PlayerPrefs.Save for all fields that will change midplay
/// </summary>
public static class PlayerPrefs
{
    /// <summary>
    /// Stored separators carry a space on each side (" ; " and " : "), while escaping targets the
    /// bare characters; an escaped "\;" or "\:" has a backslash, not a space, before it and so can
    /// never form a separator.
    /// </summary>
    private const string PARAMETERS_SEPERATOR = ";";
    private const string KEY_VALUE_SEPERATOR = ":";

    private static Hashtable playerPrefsHashtable = new Hashtable();
    public static string PackedData = string.Empty;
    /// <summary>
    /// Set by each call that changes the table; Save returns without writing while it is false.
    /// </summary>
    private static bool hashTableChanged = false;

    /// <summary>
    /// Field initializers run before the static constructor body, so the path is ready when the
    /// constructor checks for the file.
    /// </summary>
    private static readonly string saveFilePath = Application.persistentDataPath + "/save.data";

    /// <summary>
    /// Runs on first use of the class; a load failure is logged and swallowed, so later calls still
    /// work on whatever the table holds.
    /// </summary>
    static PlayerPrefs() {
      if (File.Exists(saveFilePath)) {
          try {
              Load();
          } catch (Exception e) {
              Debug.LogError("PlayerPrefs(): Could not load the save file '" + saveFilePath + "': " + e.Message);
          }
      }
    }

    public static bool HasKey(string key) {
        return playerPrefsHashtable.ContainsKey(key);
    }

    public static void Save<T>(string key, T value) {
        if (!playerPrefsHashtable.ContainsKey(key))
            playerPrefsHashtable.Add(key, value);
        else
            playerPrefsHashtable[key] = value;
        hashTableChanged = true;
    }

    /// <summary>
    /// A missing key gives default(T); a stored value is cast to T, so asking for a different type
    /// throws InvalidCastException, e.g. Load&lt;float&gt; on a stored int.
    /// </summary>
    public static T Load<T>(string key) {
        if (playerPrefsHashtable.ContainsKey(key))
            return (T)playerPrefsHashtable[key];

        return default(T);
    }

    /// <summary>
    /// Unlike Load&lt;T&gt;(key), a missing key is inserted with defaultValue and marked changed,
    /// so the next Save writes the default.
    /// </summary>
    public static T Load<T>(string key, T defaultValue) {
        if (playerPrefsHashtable.ContainsKey(key))
          return (T)playerPrefsHashtable[key];
        else {
          playerPrefsHashtable.Add(key, defaultValue);
          hashTableChanged = true;
          return defaultValue;
        }
    }

    public static void Delete(string key) {
        if (!playerPrefsHashtable.ContainsKey(key)) {
            Debug.LogWarning("PlayerPrefs.Delete(): Tried to remove key that doesn't exist '" + key + "'");
            return;
        }

        playerPrefsHashtable.Remove(key);
        hashTableChanged = true;
    }

    public static void Clear() {
        playerPrefsHashtable.Clear();
        hashTableChanged = true;
    }

    public static void Save() {
        Save(saveFilePath);
    }

    /// <summary>
    /// FileMode.Create replaces any existing file at filePath.
    /// </summary>
    public static void Save(string filePath) {
        if(!hashTableChanged)
            return;
        PackData();
        SaveData.Instance.PackedData = PackedData;
        Stream stream = File.Open(filePath, FileMode.Create);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new VersionDeserializationBinder();
        bf.Serialize(stream, SaveData.Instance);
        stream.Close();
        Debug.Log("Writing Save Data to " + filePath);
    }

    public static void Load() {
        Load(saveFilePath);
    }

    /// <summary>
    /// If deserialization throws, the exception escapes after the stream is closed and the table
    /// keeps its old entries, since it is cleared only after a successful read.
    /// </summary>
    public static void Load(string filePath) {
        Debug.Log("Loading Save File at: " + filePath);
        Stream stream = File.Open(filePath, FileMode.Open);
        try {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new VersionDeserializationBinder();
            // BinaryFormatter builds a new SaveData through its serialization constructor; only
            // its PackedData is used, and the singleton is left as it was.
            SaveData saveData = (SaveData)bf.Deserialize(stream);
            PackedData = saveData.PackedData;
        } finally {
            stream.Close();
        }
        if (playerPrefsHashtable.Count > 0)
            playerPrefsHashtable.Clear();
        UnpackData();
    }

    //----Helper Functions----
    private static void PackData() {
        // Entries come out in Hashtable order, not insertion order. Example: key "hp" with int 5
        // packs as "hp : 5 : System.Int32".
        IDictionaryEnumerator keyEnumerator = playerPrefsHashtable.GetEnumerator();
        PackedData = string.Empty;
        while (keyEnumerator.MoveNext()) {
            // A null value has no type to pack; it is left out and loads as the default.
            if(keyEnumerator.Value == null)
                continue;
            if(PackedData != string.Empty)
                PackedData += " ; ";
            PackedData += EscapeNonSeperators(keyEnumerator.Key.ToString()) + " : " + EscapeNonSeperators(Encode(keyEnumerator.Value)) + " : " + keyEnumerator.Value.GetType();
        }
    }

    private static void UnpackData() {
        // Null or empty packed data leaves the table empty.
        if (string.IsNullOrEmpty(PackedData))
            return;
        string[] parameters = PackedData.Split(new string[] { " ; " }, System.StringSplitOptions.None);
        for (int i = 0; i < parameters.Length; ++i) {
            string[] parameterContents = parameters[i].Split(new string[] { " : " }, System.StringSplitOptions.None);
            // Parts 0 to 2 are read unconditionally, so an entry with fewer than three parts
            // throws IndexOutOfRangeException; for an unknown type GetTypeValue returns null,
            // which is stored under the key.
            playerPrefsHashtable.Add(DeEscapeNonSeperators(parameterContents[0]), GetTypeValue(parameterContents[2], DeEscapeNonSeperators(parameterContents[1])));
            if (parameterContents.Length > 3)
                Debug.LogWarning("PlayerPrefs::UnpackData() parameterContent has " + parameterContents.Length + " elements");
        }
    }

    /// <summary>
    /// Example: "a:b;c" becomes "a\:b\;c", and DeEscapeNonSeperators turns it back.
    /// </summary>
    private static string EscapeNonSeperators(string inputToEscape) {
        inputToEscape = inputToEscape.Replace(KEY_VALUE_SEPERATOR, "\\" + KEY_VALUE_SEPERATOR);
        inputToEscape = inputToEscape.Replace(PARAMETERS_SEPERATOR, "\\" + PARAMETERS_SEPERATOR);
        return inputToEscape;
    }

    private static string DeEscapeNonSeperators(string inputToDeEscape) {
        inputToDeEscape = inputToDeEscape.Replace("\\" + KEY_VALUE_SEPERATOR, KEY_VALUE_SEPERATOR);
        inputToDeEscape = inputToDeEscape.Replace("\\" + PARAMETERS_SEPERATOR, PARAMETERS_SEPERATOR);
        return inputToDeEscape;
    }

    /// <summary>
    /// Names match Type.ToString of the values PackData saw; Vector3 and Quaternion data was
    /// written as Serial wrappers by Encode, so it is decoded as a wrapper and then unwrapped.
    /// </summary>
    public static object GetTypeValue(string typeName, string value) {
        switch(typeName) {
            case "System.String": return value;
            case "System.Single": return Convert.ToSingle(value);
            case "System.Int32": return Convert.ToInt32(value);
            case "System.Boolean": return Convert.ToBoolean(value);
            case "System.DateTime": return Convert.ToDateTime(value);
            case "UnityEngine.Vector3": return Decode<Vector3Serial>(value).Vector3;
            case "UnityEngine.Quaternion": return Decode<QuaternionSerial>(value).Quaternion;
            case "System.Collections.Generic.List`1[System.String]": return Decode<List<string>>(value);
            case "System.Collections.Generic.List`1[System.Single]": return Decode<List<float>>(value);
            case "System.Collections.Generic.List`1[System.Int32]": return Decode<List<int>>(value);
            case "System.Collections.Generic.List`1[System.Boolean]": return Decode<List<bool>>(value);
            case "System.Collections.Generic.List`1[System.DateTime]": return Decode<List<DateTime>>(value);
            case "System.Collections.Generic.List`1[UnityEngine.Vector3]": return Vector3Serial.DeserializeList(Decode<List<Vector3Serial>>(value));
            case "System.Collections.Generic.List`1[UnityEngine.Quaternion]": return QuaternionSerial.DeserializeList(Decode<List<QuaternionSerial>>(value));
            default: Debug.LogError("Unsupported type: " + typeName); break;
        }
        return null;
    }

    /// <summary>
    /// String, int, bool, float and DateTime become ToString text read back with Convert; Vector3
    /// and Quaternion values and lists are first swapped for Serial wrappers, and everything
    /// non-primitive becomes Base64 of BinaryFormatter bytes, whose alphabet holds no ':' or ';'.
    /// </summary>
    public static string Encode(object data) {
        if(data is Vector3)
            data = new Vector3Serial().Fill((Vector3)data);
        else if(data is List<Vector3>)
            data = Vector3Serial.SerializeList((List<Vector3>)data);
        else if(data is Quaternion)
            data = new QuaternionSerial().Fill((Quaternion)data);
        else if(data is List<Quaternion>)
            data = QuaternionSerial.SerializeList((List<Quaternion>)data);
        if(data is string || data is int || data is bool || data is float || data is DateTime)
            return data.ToString();
        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new VersionDeserializationBinder();
        MemoryStream ms = new MemoryStream();
        bf.Serialize(ms, data);
        return Convert.ToBase64String(ms.GetBuffer());
    }

    /// <summary>
    /// The inverse of Encode's binary branch; T must match the serialized object's type or the cast
    /// throws.
    /// </summary>
    public static T Decode<T>(string data) {
        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new VersionDeserializationBinder();
        MemoryStream ms = new MemoryStream(Convert.FromBase64String(data));
        return (T)bf.Deserialize(ms);
    }
}

[Serializable]
public class SaveData : ISerializable {
    private static volatile SaveData _instance;
    private static object _lock = new object();

    /// <summary>
    /// The check-lock-check on a volatile field creates exactly one instance even when several
    /// threads ask at once.
    /// </summary>
    public static SaveData Instance {
        get {
            if (_instance == null) {
                lock (_lock) {
                    if (_instance == null)
                        _instance = new SaveData();
                }
            }
            return _instance;
        }
    }

    public string PackedData;

    private SaveData () {
    }

    /// <summary>
    /// BinaryFormatter calls this constructor; it reads the one "PackedData" entry that
    /// GetObjectData writes, so the two names must stay equal.
    /// </summary>
    private SaveData (SerializationInfo info, StreamingContext ctxt) {
        PackedData = (string)info.GetValue("PackedData", typeof(string));
    }

    public void GetObjectData (SerializationInfo info, StreamingContext ctxt) {
        info.AddValue ("PackedData", this.PackedData);
    }
}
}
