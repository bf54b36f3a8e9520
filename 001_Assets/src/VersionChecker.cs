/*
 * Downloads a version config file from a server base address, reads the value attribute of the
 * first version element, and passes a result code to a callback. The app check reports 0 when the
 * version differs, 1 when it matches, 2 when the server value is "0" or the download fails, and 3
 * when the server value is "1". The consent check reports -1, 0 or 1 together with a version
 * string. Both run as coroutines, so the callback fires on a later frame, not before the public
 * method returns.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Xml;

public class VersionChecker : MonoBehaviour 
{
	public delegate void delegate_Result(int arg_Result);
	public delegate void delegate_ConResult(int arg_Result, string arg_Version);
	
	public void IsAvailableVersion(string arg_IP, string arg_CurrentVersion, delegate_Result arg_del_Result)
	{
		StartCoroutine(cor_IsAvailableVersion(arg_IP, arg_CurrentVersion, arg_del_Result));
	}
	
	IEnumerator cor_IsAvailableVersion(string arg_IP, string arg_CurrentVersion, delegate_Result arg_del_Result)
	{
		// The base address is joined directly to the file name, so it must end with a separator;
		// the random key changes the URL so a cached copy is not served.
		WWW www_PatchList = new WWW(arg_IP + "Version.cfg" + "?key=" + UnityEngine.Random.Range(0,10000));
		yield return www_PatchList;	
		if(!string.IsNullOrEmpty(www_PatchList.error)){		// 버전 파일을 받지 못하면 서버의 "0" 과 같이 처리
			arg_del_Result(2);
			yield break;
		}
		
		XmlDocument xmldoc_Server = new XmlDocument();
		// A null resolver keeps the parser from fetching external entities or DTDs.
		xmldoc_Server.XmlResolver = null;
		xmldoc_Server.LoadXml(www_PatchList.text);
		
		XmlNodeList nlst_Version = xmldoc_Server.SelectNodes("//version");
		// If no version element or value attribute exists, this throws and the callback is not
		// invoked.
		string Version = nlst_Version.Item(0).Attributes.GetNamedItem("value").Value;
		
		// "0" and "1" are tested before the equality check, so they act as server switches even
		// when the client version is "0" or "1".
		if(Version.Equals("0")){		// 업그레이드 할 수 없도록
			arg_del_Result(2);
		}
		else if(Version.Equals("1")){	
			arg_del_Result(3);
		}
		else if(arg_CurrentVersion.Equals(Version))
		{
			arg_del_Result(1);			// 버전 같음
		}
		else
		{
			arg_del_Result(0);			// 버전 다름
		}
	}
	
	
	public void IsAvailableConVersion(string arg_IP, string arg_CurrentVersion, delegate_ConResult arg_del_Result)
	{
		StartCoroutine(cor_IsAvailableConVersion(arg_IP, arg_CurrentVersion, arg_del_Result));
	}
	
	IEnumerator cor_IsAvailableConVersion(string arg_IP, string arg_CurrentVersion, delegate_ConResult arg_del_Result)
	{
		WWW www_PatchList = new WWW(arg_IP + "Con_Version.cfg" + "?key=" + UnityEngine.Random.Range(0,1000000000));
		yield return www_PatchList;	
		// On failure, -1 is reported together with the caller's own version.
		if(!string.IsNullOrEmpty(www_PatchList.error)){		// 버전 파일을 받지 못하면 서버의 "0" 과 같이 처리, 동의한 버전은 그대로
			arg_del_Result(-1, arg_CurrentVersion);
			yield break;
		}
		
		XmlDocument xmldoc_Server = new XmlDocument();
		xmldoc_Server.XmlResolver = null;
		xmldoc_Server.LoadXml(www_PatchList.text);
		
		XmlNodeList nlst_Version = xmldoc_Server.SelectNodes("//version");
		string Version = nlst_Version.Item(0).Attributes.GetNamedItem("value").Value;
		
		// Equality is tested first here, so a client whose version is "0" gets 1 rather than -1.
		if(arg_CurrentVersion.Equals(Version))
		{
			arg_del_Result(1, Version);			// 버전 같음
		}
		else if(Version.Equals("0")){		// 업그레이드 할 수 없도록
			arg_del_Result(-1, Version);
		}
		else
		{
			arg_del_Result(0, Version);			// 버전 다름
		}
	}
}
