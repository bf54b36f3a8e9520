/*
 * Hashes a password as SHA-256 over its UTF-8 bytes, Base64-encodes the digest, then URL-escapes
 * it.
 */
using UnityEngine;

using System.Text;
using System.Security.Cryptography;

public class scr_PasswordEnc : MonoBehaviour {

	public static string GetEncPassword(string arg_OriginPassword)
	{
		var sha = System.Security.Cryptography.SHA256.Create();
		var enc = new System.Text.UTF8Encoding();
		var bytes = enc.GetBytes(arg_OriginPassword);
		var hashBytes = sha.ComputeHash(bytes);
		var result = System.Convert.ToBase64String(hashBytes);

		// Escaping keeps Base64's '+', '/' and '=' intact inside URLs.
		return WWW.EscapeURL(result);
	}
}
