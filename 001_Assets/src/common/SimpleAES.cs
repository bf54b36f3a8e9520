/*
 * Encrypts a string as UTF-8 bytes with AES and returns Base64. Decrypt reverses both steps with
 * the same built-in key and IV.
 */
using System;
using System.Security.Cryptography;
using System.Text;

// 고정 키/IV 의 AES: 같은 평문은 늘 같은 암호문 (PlayerPrefs 키 이름으로도 쓴다)
public class SimpleAES {
	/// <summary>
	/// 32 bytes, so AES-256.
	/// </summary>
	static readonly byte[] Key = { 50, 162, 112, 39, 44, 69, 107, 50, 69, 235, 49, 158, 62, 121, 175, 157, 225, 94, 184, 162, 244, 114, 213, 101, 65, 107, 28, 173, 237, 182, 79, 193 };
	/// <summary>
	/// 16 bytes, the AES block size required for the IV.
	/// </summary>
	static readonly byte[] Vector = { 146, 64, 191, 111, 23, 3, 113, 119, 231, 121, 252, 112, 79, 32, 114, 156 };

	public string Encrypt(string plain){
		byte[] bytes = Encoding.UTF8.GetBytes(plain);
		return Convert.ToBase64String(Aes.Create().CreateEncryptor(Key, Vector).TransformFinalBlock(bytes, 0, bytes.Length));
	}

	public string Decrypt(string cipher){
		byte[] bytes = Convert.FromBase64String(cipher);
		return Encoding.UTF8.GetString(Aes.Create().CreateDecryptor(Key, Vector).TransformFinalBlock(bytes, 0, bytes.Length));
	}
}
