/*
 * Reads PlayerPrefs values. A missing key gives 0, an empty string, false, or null for arrays.
 */
using UnityEngine;

// PlayerPrefs 읽기 (쓰기는 Save). 배열은 '|' 로 이은 문자열, bool 은 1/0.
public static class Load {

	public static bool LoadBool(string key){
		return PlayerPrefs.GetInt(key) == 1;
	}

	public static int LoadInt(string key){
		return PlayerPrefs.GetInt(key);
	}

	public static string LoadString(string key){
		return PlayerPrefs.GetString(key);
	}

	public static string[] LoadStringArray(string key){
		if( !PlayerPrefs.HasKey(key) ){
			return null;
		}
		// Example: "a|b" gives ["a","b"], and an empty string gives an empty array.
		return PlayerPrefs.GetString(key).Length == 0 ? new string[0] : PlayerPrefs.GetString(key).Split('|');
	}

	public static bool[] LoadBoolArray(string key){
		string[] items = LoadStringArray(key);
		if( items == null ){
			return null;
		}
		bool[] values = new bool[items.Length];
		for( int i = 0; i < items.Length; i++ ){
			// Any item other than "1" reads as false.
			values[i] = items[i] == "1";
		}
		return values;
	}
}
