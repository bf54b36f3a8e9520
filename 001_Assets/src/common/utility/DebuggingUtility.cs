/*
 * Log joins a tagged title and each message into one newline-separated string.
 */
using UnityEngine;

namespace Veltalor
{
public class DebuggingUtility : MonoBehaviour
{
public static void Log( string arg_Title, params string[] arg_Message )
{
	string arg_String = "[Veltalor] " + arg_Title;

	for( int i=0; i<arg_Message.Length; i++ )
	{
		arg_String = arg_String + "\n" + arg_Message[i];
	}
}
}
}
