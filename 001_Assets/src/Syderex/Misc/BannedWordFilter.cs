/*
 * Checks text against banned words that are loaded once, on the first call, from a Resources text
 * asset. A match is any substring found after both sides are lowercased.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Syderex.Misc
{
    // 금지어 목록 (Resources 의 텍스트 ReferenceFilename, 한 줄에 한 단어) 의 말이 들어 있는지 (대소문자 무시)
    public class BannedWordFilter : MonoBehaviour
    {
        public string ReferenceFilename;

        private List<string> words;

        public bool IsContains(string text)
        {
            if (words == null)
            {
                words = new List<string>();
                foreach (string line in (Resources.Load(ReferenceFilename) as TextAsset).text.Split('\n'))
                {
                    // Trim drops a trailing \r, and blank lines are skipped because an empty word
                    // would be contained in every text.
                    string word = line.Trim().ToLower();
                    if (word.Length > 0)
                    {
                        words.Add(word);
                    }
                }
            }
            string lowered = text.ToLower();
            foreach (string word in words)
            {
                if (lowered.Contains(word))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
