/*
 * Posts dictionary fields as a form through WWW and hands the reply to callbacks as an
 * XmlDocument. Request_Form starts a coroutine that waits for the request. A network error or a
 * body that isn't well-formed XML calls the error handler with no details. Post is static, so
 * HttpRequester_ForStructure reuses it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class HttpRequester : MonoBehaviour
{
public delegate void delegate_RecProc(XmlDocument arg_Xml);
public delegate void delegate_ErrorHandler();

/// <summary>
/// 폼 데이터를 POST 로 보내고 응답 XML 문서를 넘겨준다
/// </summary>
public void Request_Form( string arg_URL, Dictionary<string, string> arg_Form, delegate_RecProc arg_RecProc, delegate_ErrorHandler arg_Error )
{
	StartCoroutine( cor_Request_Form( arg_URL, arg_Form, arg_RecProc, arg_Error ) );
}

IEnumerator cor_Request_Form( string arg_URL, Dictionary<string, string> arg_Form, delegate_RecProc arg_RecProc, delegate_ErrorHandler arg_Error )
{
	WWW www = Post( arg_URL, arg_Form );
	yield return www;

	if( !string.IsNullOrEmpty( www.error ) )
	{
		arg_Error();
		www.Dispose();
		yield break;
	}

	XmlDocument xmldoc = new XmlDocument();
	try
	{
		xmldoc.LoadXml( www.text );
	}
	catch( XmlException )
	{
		arg_Error();
		www.Dispose();
		yield break;
	}
	// The callback runs before Dispose, and www is disposed on every path.
	arg_RecProc( xmldoc );
	www.Dispose();
}

/// <summary>
/// 사전의 값을 폼 필드로 POST 한다
/// </summary>
public static WWW Post( string arg_URL, Dictionary<string, string> arg_Form )
{
	WWWForm form = new WWWForm();
	foreach( KeyValuePair<string, string> pair in arg_Form )
		form.AddField( pair.Key, pair.Value );

	return new WWW( arg_URL, form );
}
}
