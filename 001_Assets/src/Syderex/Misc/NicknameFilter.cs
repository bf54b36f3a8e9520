namespace Syderex.Misc
{
    // 닉네임: 10 자 이내, 글자와 숫자만 (공백, 기호, 그림 문자는 안 된다)
    public static class NicknameFilter
    {
        public static readonly int MAX_LENGTH = 10;

        public static bool IsValid(string nickname)
        {
            // An empty name passes. Surrogate halves fail IsLetterOrDigit, so emoji are rejected.
            if (nickname.Length > MAX_LENGTH)
            {
                return false;
            }
            foreach (char c in nickname)
            {
                if (!char.IsLetterOrDigit(c))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
