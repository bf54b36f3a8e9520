/*
 * Posts forms with HttpRequester.Post and reads the reply with XmlSerializer into type T. A
 * network error, a serializer failure or a null result calls the error callback with UnkownFailed
 * and a message. Request_None_Data is the case where T is Result. It routes both the server's
 * result code and any failure into one callback, so the caller tells them apart by the code.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

public class HttpRequester_ForStructure : MonoBehaviour
{
public delegate void Response_Success_Function<T>(T arg_Result);
public delegate void Response_Error_Function(int arg_Result, string arg_Message);

// Request_None_Data 의 응답 <Result><result/><message/></Result>
public struct Result
{
	public int result;
	public string message;
}

/// <summary>
/// 폼 데이터를 POST 로 보내고 응답 XML 을 T 로 읽어 넘겨준다. 통신, 해석 실패는 arg_Error 로
/// </summary>
public void Request_For_Structured<T>( string arg_URL, Dictionary<string, string> arg_Form, Response_Success_Function<T> arg_Success, Response_Error_Function arg_Error )
{
	StartCoroutine( cor_Request_For_Structured<T>( arg_URL, arg_Form, arg_Success, arg_Error ) );
}

/// <summary>
/// 결과 코드와 메세지만 돌려받는다
/// </summary>
public void Request_None_Data( string arg_URL, Dictionary<string, string> arg_Form, Response_Error_Function arg_Done )
{
	// arg_Done receives result and message on success, and UnkownFailed with error text on
	// failure.
	Request_For_Structured<Result>( arg_URL, arg_Form, (Result arg_Result)=>{ arg_Done( arg_Result.result, arg_Result.message ); }, arg_Done );
}

IEnumerator cor_Request_For_Structured<T>( string arg_URL, Dictionary<string, string> arg_Form, Response_Success_Function<T> arg_Success, Response_Error_Function arg_Error )
{
	WWW www = HttpRequester.Post( arg_URL, arg_Form );
	yield return www;

	if( !string.IsNullOrEmpty( www.error ) )
	{
		arg_Error( (int)GlobalConsts.ErrorNumber.UnkownFailed, www.error );
		www.Dispose();
		yield break;
	}

	object result;
	try
	{
		// XmlSerializer wraps parse errors, including a root element that doesn't match T, in
		// InvalidOperationException.
		result = new XmlSerializer( typeof(T) ).Deserialize( new StringReader( www.text ) );
	}
	catch( InvalidOperationException e )
	{
		arg_Error( (int)GlobalConsts.ErrorNumber.UnkownFailed, e.Message );
		www.Dispose();
		yield break;
	}
	if( result == null )		// 다른 루트 요소 (오류 응답)
	{
		// The raw reply body is passed on as the message.
		arg_Error( (int)GlobalConsts.ErrorNumber.UnkownFailed, www.text );
		www.Dispose();
		yield break;
	}
	arg_Success( (T)result );
	www.Dispose();
}
}
