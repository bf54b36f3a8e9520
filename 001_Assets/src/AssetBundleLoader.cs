using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

// 리소스 서버의 업데이트 목록(한 줄에 "번들이름<TAB>버전")에 따라 바뀐 번들만 받아 persistentDataPath 에 저장한다.
public class AssetBundleLoader : MonoBehaviour {
	public delegate void dlg_LoadAB(AssetBundle tmp_AssetBundle);
	
	private string folderUrl;
	private string listFile;
	private Action onError;
	private bool force;
	private bool loading;
	private string currentName;
	private WWW currentWWW;
	private int loadedNumber;
	private int totalNumber = -1;		// 목록을 받기 전에는 -1
	
	public void SetUpdateListFile (string serverUrl, string folder, string updateListFile) {
		this.folderUrl = string.Format("{0}/{1}/Android/", serverUrl, folder);
		this.listFile = updateListFile;
	}
	
	// 목록을 받아 바뀐 번들을 받는다. 실패하면 onError 를 부른다.
	public void LoadAssetBundles (Action onError) {
		this.onError = onError;
		this.force = false;
		StartLoading();
	}
	
	// 강제 로딩 : 캐시와 상관없이 목록의 번들을 모두 받는다. 이미 목록을 골라 받는 중이면 처음부터 다시 받는다.
	public void ForceLoadAssetBundles () {
		this.force = true;
		if (!this.loading || this.totalNumber >= 0) {
			StopCoroutine("LoadUpdateList");
			StartLoading();
		}
	}
	
	public string GetCurrentLoadingFile_Name () {
		return this.currentName;
	}
	
	public float GetCurrentLoadingFile_Progress () {
		return this.currentWWW != null ? this.currentWWW.progress : 0;
	}
	
	public int GetLoadedFileNumber () {
		return this.loadedNumber;
	}
	
	public int GetTotalFileNumberToLoad () {
		return this.totalNumber;
	}
	
	// iOS : 받은 번들을 iCloud 백업에서 제외한다.
	public void MarkingBackupSkipAttr () {
#if UNITY_IPHONE
		foreach (string path in Directory.GetFiles(Application.persistentDataPath, "*.unity3d")) {
			iPhone.SetNoBackupFlag(path);
		}
#endif
	}
	
	// 캐시에서 번들을 읽는다. 캐시에 없으면 먼저 받는다.
	public void GetSingleAssetBundle (string fileName, dlg_LoadAB onLoaded) {
		StartCoroutine(LoadSingle(fileName, onLoaded));
	}
	
	private void StartLoading () {
		this.loading = true;
		this.loadedNumber = 0;
		this.totalNumber = -1;
		StartCoroutine("LoadUpdateList");
	}
	
	private IEnumerator LoadUpdateList () {
		WWW www_List = new WWW(this.folderUrl + this.listFile);
		yield return www_List;
		if (!string.IsNullOrEmpty(www_List.error)) {
			Fail();
			yield break;
		}
		
		List<string[]> toLoad = new List<string[]>();
		foreach (string line in www_List.text.Split('\n')) {
			string[] nameVersion = line.Trim().Split('\t');
			if (nameVersion.Length == 2 && (this.force || PlayerPrefs.GetString(nameVersion[0]) != nameVersion[1] || !File.Exists(CachePath(nameVersion[0])))) {
				toLoad.Add(nameVersion);
			}
		}
		this.totalNumber = toLoad.Count;
		
		foreach (string[] nameVersion in toLoad) {
			this.currentName = nameVersion[0];
			this.currentWWW = new WWW(this.folderUrl + nameVersion[0]);
			yield return this.currentWWW;
			if (!string.IsNullOrEmpty(this.currentWWW.error)) {
				Fail();
				yield break;
			}
			File.WriteAllBytes(CachePath(nameVersion[0]), this.currentWWW.bytes);
			PlayerPrefs.SetString(nameVersion[0], nameVersion[1]);
			this.loadedNumber++;
		}
		this.currentName = null;
		this.currentWWW = null;
		this.loading = false;
	}
	
	private void Fail () {
		this.currentName = null;
		this.currentWWW = null;
		this.loading = false;
		this.onError();
	}
	
	private IEnumerator LoadSingle (string fileName, dlg_LoadAB onLoaded) {
		if (!File.Exists(CachePath(fileName))) {
			WWW www_Download = new WWW(string.Format("{0}/{1}/Android/{2}", Memory.Instance.serverUrl_Resource, Memory.Instance.AssetBundlesFolder, fileName));
			yield return www_Download;
			if (string.IsNullOrEmpty(www_Download.error)) {
				File.WriteAllBytes(CachePath(fileName), www_Download.bytes);
			}
		}
		WWW www_Cache = new WWW("file://" + CachePath(fileName));
		yield return www_Cache;
		onLoaded(www_Cache.assetBundle);
	}
	
	private static string CachePath (string fileName) {
		return string.Format("{0}/{1}", Application.persistentDataPath, fileName);
	}
}
