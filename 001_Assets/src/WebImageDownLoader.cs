/*
 * Downloads images as Texture2D through coroutines. Load only fetches the image. Load_Cache first
 * reads savePath, and if that fails it calls LoadToSave, which downloads from url and writes the
 * bytes to savePath. LoadImage does the request and writes the file when savePath is set. It then
 * calls recProc on success or fail on error.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class WebImageDownLoader : MonoBehaviour {
	
	public delegate void delegate_RecProc (Texture2D arg_Texture);
	public delegate void delegate_Fail (string arg_Error);
	
	public void Load (string url, delegate_RecProc recProc, delegate_Fail fail) {
		StartCoroutine(LoadImage(url, null, recProc, fail));
	}
	
	// 저장해 둔 이미지(savePath = "file://...")를 읽는다. 없으면 url 에서 받아 저장한다.
	public void Load_Cache (string name, string savePath, string url, delegate_RecProc recProc, delegate_Fail fail) {
		// The error from the cache read is dropped, so fail only hears of a download failure.
		StartCoroutine(LoadImage(savePath, null, recProc, delegate(string error) {
			LoadToSave(name, savePath, url, recProc, fail);
		}));
	}
	
	// url 에서 받아 savePath 에 저장한다.
	public void LoadToSave (string name, string savePath, string url, delegate_RecProc recProc, delegate_Fail fail) {
		StartCoroutine(LoadImage(url, savePath, recProc, fail));
	}
	
	private IEnumerator LoadImage (string url, string savePath, delegate_RecProc recProc, delegate_Fail fail) {
		WWW www = new WWW(url);
		yield return www;
		if (!string.IsNullOrEmpty(www.error)) {
			fail(www.error);
			www.Dispose();
			yield break;
		}
		if (savePath != null) {
			File.WriteAllBytes(savePath.Replace("file://", string.Empty), www.bytes);
		}
		recProc(www.texture);
		www.Dispose();
	}
}
