/*
 * Holds one persisted value of the kind chosen by dataType, stored under dataKey. LoadData reads
 * it from GameDataManager into the matching field and SaveData writes that field back; each uses
 * only the field that dataType selects. UpdateValue instead sets whichever field matches the
 * runtime type of its argument, whatever dataType says, so a value of another kind is kept but
 * never saved.
 */
using UnityEngine;
using System;

public class SavedData : MonoBehaviour {
    public string dataKey;
	
	public enum SavedDataType { Bool, Float, Int, String, Vector3 }
	public SavedDataType dataType;
	
	public bool boolValue;
	public float floatValue;
	public int intValue;
	public string stringValue = string.Empty;
	public Vector3 vector3Value = Vector3.zero;
	
	// Use this for initialization
	void Start() {
	}
	
	public void UpdateValue(object value) {
		
		// Null or a value of any other type matches no branch and changes nothing.
		if (value is bool) {
			boolValue = (bool)Convert.ChangeType(value, typeof(bool));
		} else if (value is float) {
			// Only a boxed float matches here; a double such as 1.0 matches no branch and is
			// ignored.
			floatValue = (float)Convert.ChangeType(value, typeof(float));
		} else if (value is int) {
			intValue = (int)Convert.ChangeType(value, typeof(int));
		} else if (value is string) {
			stringValue = (string)Convert.ChangeType(value, typeof(string));
		} else if (value is Vector3) {
			vector3Value = (Vector3)Convert.ChangeType(value, typeof(Vector3));
		}
	}
	
	public void LoadData() {
		// A dataType outside the five enum values matches no case and leaves every field
		// unchanged.
		switch (dataType) {
			case SavedDataType.Bool:
				boolValue = GameDataManager.Instance.GetSavedValue<bool>(dataKey);
				break;
			case SavedDataType.Float:
				floatValue = GameDataManager.Instance.GetSavedValue<float>(dataKey);
				break;
			case SavedDataType.Int:
				intValue = GameDataManager.Instance.GetSavedValue<int>(dataKey);
				break;
			case SavedDataType.String:
				stringValue = GameDataManager.Instance.GetSavedValue<string>(dataKey);
				break;
			case SavedDataType.Vector3:
				vector3Value = GameDataManager.Instance.GetSavedValue<Vector3>(dataKey);
				break;			
		} 
	}
	
	public void SaveData() {
		// The stored kind follows dataType, so loading must use the same dataType and dataKey that
		// saving used.
		switch (dataType) {
			case SavedDataType.Bool:
				GameDataManager.Instance.SaveValue<bool>(dataKey, boolValue);
				break;
			case SavedDataType.Float:
				GameDataManager.Instance.SaveValue<float>(dataKey, floatValue);
				break;
			case SavedDataType.Int:
				GameDataManager.Instance.SaveValue<int>(dataKey, intValue);
				break;
			case SavedDataType.String:
				GameDataManager.Instance.SaveValue<string>(dataKey, stringValue);
				break;
			case SavedDataType.Vector3:
				GameDataManager.Instance.SaveValue<Vector3>(dataKey, vector3Value);
				break;			
		}
	}
}
