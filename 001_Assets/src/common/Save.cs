/*
 * Writes values straight to PlayerPrefs. Bools are stored as 1 or 0, and arrays as one string
 * joined with '|'.
 */
using UnityEngine;

// PlayerPrefs 쓰기 (형식은 Load 와 같다)
public static class Save {

	public static void SaveBool(string key, bool value){
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}

	public static void SaveInt(string key, int value){
		PlayerPrefs.SetInt(key, value);
	}

	public static void SaveString(string key, string value){
		PlayerPrefs.SetString(key, value);
	}

	public static void SaveStringArray(string key, string[] values){
		PlayerPrefs.SetString(key, string.Join("|", values));
	}

	public static void SaveBoolArray(string key, bool[] values){
		// Example: {true, false, true} is stored as "1|0|1".
		string[] items = new string[values.Length];
		for( int i = 0; i < values.Length; i++ ){
			items[i] = values[i] ? "1" : "0";
		}
		SaveStringArray(key, items);
	}

	public static void Delete(string key){
		PlayerPrefs.DeleteKey(key);
	}

	public static void DeleteAll(){
		PlayerPrefs.DeleteAll();
	}
}
