using System.IO;
using UnityEngine;

// 이미지를 PNG 로 남기고 기기의 트위터 공유 창에 넘긴다
public static class SPShareUtility
{
    public static void TwitterShare(string text, Texture2D image)
    {
        string path = string.Format("{0}/{1}", Application.persistentDataPath, "twitter_share.png");
        // The same file name is reused on every share, so each call overwrites the previous image.
        File.WriteAllBytes(path, image.EncodeToPNG());
        script_bridge_Util.CallActivity("TwitterShare", text, path);
    }
}
