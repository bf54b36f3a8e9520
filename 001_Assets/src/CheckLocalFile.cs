/*
 * Checks in a coroutine whether a URL loads without error, and reports the answer through a
 * callback so the caller is not blocked.
 */
using UnityEngine;
using System;
using System.Collections;

public class CheckLocalFile : MonoBehaviour
{
	// fileUrl ("file://...") 을 읽을 수 있으면 true
	public void CheckFile(string fileUrl, Action<bool> onResult)
	{
		StartCoroutine(Check(fileUrl, onResult));
	}

	private IEnumerator Check(string fileUrl, Action<bool> onResult)
	{
		WWW www = new WWW(fileUrl);
		yield return www;
		// Any non-empty error string gives false.
		onResult(string.IsNullOrEmpty(www.error));
	}
}
