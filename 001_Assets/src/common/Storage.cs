/*
 * Persists any serializable object with BinaryFormatter, in one of two ways. Save and Load keep it
 * as a Base64 string under a PlayerPrefs key. SaveDocument and LoadDocument keep it as a file in
 * Application.persistentDataPath. Both loads return default_value when the key or file is absent,
 * and return object, so callers must cast.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public static class Storage {

	public static void Save(string key, object data){
		using( MemoryStream stream = new MemoryStream() ){
			BinaryFormatter bf = new BinaryFormatter();
			bf.Serialize(stream, data);
			stream.Flush();
			stream.Position = 0;
			
			// PlayerPrefs holds strings, so the serialized bytes are Base64-encoded; Load decodes
			// them before deserializing.
			PlayerPrefs.SetString(key, Convert.ToBase64String(stream.ToArray()));
		}
	}
	
	public static object Load(string key, object default_value=null){
		if( PlayerPrefs.HasKey(key) ){
			byte[] bytes = Convert.FromBase64String( PlayerPrefs.GetString(key) );
			
			using ( MemoryStream stream = new MemoryStream(bytes) ){
				BinaryFormatter bf = new BinaryFormatter();
				stream.Seek(0, SeekOrigin.Begin);
				// The caller's cast succeeds only if the type requested matches the type that was
				// saved under this key.
				return bf.Deserialize(stream);
			}
		}
		
		return default_value;
	}
	
	public static void SaveDocument(string filename, object data){
		using( MemoryStream stream = new MemoryStream() ){
			BinaryFormatter bf = new BinaryFormatter();
			bf.Serialize(stream, data);
			stream.Flush();
			stream.Position = 0;
			
			string path = string.Format("{0}/{1}", Application.persistentDataPath, filename);
			
			// FileMode.Create overwrites any existing file with the same name.
			using( var file = new FileStream(path,FileMode.Create) ){
				file.Seek(0, SeekOrigin.Begin);
				
				var array= stream.ToArray();
				file.Write( array, 0, array.Length);
				file.Flush();
				file.Position = 0;
			}
		}
	}
	
	public static object LoadDocument(string filename, object default_value=null){
		string path = string.Format("{0}/{1}", Application.persistentDataPath, filename);
		
		if( File.Exists(path) ){
			using( var file = new FileStream(path,FileMode.Open) ){
				BinaryFormatter bf = new BinaryFormatter();
				file.Seek(0, SeekOrigin.Begin);
				return bf.Deserialize(file);
			}
		}
		
		return default_value;
	}
}
