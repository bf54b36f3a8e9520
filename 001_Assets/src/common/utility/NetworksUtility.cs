/*
 * Wraps server POST requests. QueryToServer prefixes the relative path with
 * Memory.Instance.serverUrl and turns alternating key/value arguments into a dictionary. It hands
 * these to the shared requester in UnDisposableObjectsManager along with the success and failure
 * delegates. ERROR_CODE gives local names to several GlobalConsts error numbers.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Veltalor
{
public class NetworksUtility : MonoBehaviour
{
public enum ERROR_CODE
{
	COMMON_SUCCEEDED = (int)GlobalConsts.ErrorNumber.Success,
	LOGIN_NG_INVALID_API = (int)GlobalConsts.ErrorNumber.Invalid_UUID,
	RECOMMEND_REGISTER_TARGET_USER_PUBLIC_SERIAL_NOT_FOUND = (int)GlobalConsts.ErrorNumber.RECOMMAND_FAIELD_REGISTER_TARGET_NOT_EXISTS,
	RECOMMEND_REGISTER_TARGET_USER_PUBLIC_SERIAL_IS_ALREADY_RECEIVED = (int)GlobalConsts.ErrorNumber.RECOMMEND_FAIELD_REGISTER_TARGET_ALREADY_RECOMMENDED,
}

/// <summary>
/// HttpRequesterを使用しサーバにPOSTを送信する
/// </summary>
/// <param name="arg_URL">送り先URL</param>
/// <param name="arg_Complete">成功時の処理</param>
/// <param name="arg_Failed">失敗時の処理</param>
/// <param name="arg_Params">送信時のPOST値{Key, Value, Key, Value...}</param>
public static void QueryToServer<Result>( string arg_URL, HttpRequester_ForStructure.Response_Success_Function<Result> arg_Complete, HttpRequester_ForStructure.Response_Error_Function arg_Failed, params string[] arg_Params )
{
	// URLを生成する
	arg_URL = string.Format( "{0}/{1}", Memory.Instance.serverUrl, arg_URL );

	// 送信する値の辞書型を生成する
	Dictionary<string, string> arg_Dic = new Dictionary<string, string>();

	// Arguments are read two at a time, so an odd trailing one is ignored: 5 params give 2 pairs.
	// A repeated key throws from Dictionary.Add.
	for( int i=0; i<arg_Params.Length/2; i++ )
	{
		int get_KeyIndex   = i * 2 + 0;

		arg_Dic.Add( arg_Params[get_KeyIndex], arg_Params[get_KeyIndex+1] );
	}

	// サーバー通信を開始する
	UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<Result>( arg_URL, arg_Dic, arg_Complete, arg_Failed );
}
}
}
