/*
 * Keeps one string per key as a text file named by the key under persistentDataPath. The AES
 * variants pass the text through SimpleAES on the way in and out.
 */
using System.IO;
using UnityEngine;

// 결제 복구용으로 기기에 남기는 값: persistentDataPath/<key> 파일 하나에 값 하나
public class LocalDataHandler
{
  public string Read(string key)
  {
    string path = this.PathOf(key);
    // A missing file reads as an empty string.
    return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
  }

  public string AESRead(string key)
  {
    return new SimpleAES().Decrypt(this.Read(key));
  }

  public void Write(string key, string value)
  {
    File.WriteAllText(this.PathOf(key), value);
  }

  public void AESWrite(string key, string value)
  {
    this.Write(key, new SimpleAES().Encrypt(value));
  }

  private string PathOf(string key)
  {
    return string.Format("{0}/{1}", Application.persistentDataPath, key);
  }
}
