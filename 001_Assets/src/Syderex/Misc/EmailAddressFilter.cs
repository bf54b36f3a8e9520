using System.Text.RegularExpressions;
using UnityEngine;

namespace Syderex.Misc
{
    // 메일 주소 형식: 로컬부@도메인.최상위 (영숫자와 . _ % + -)
    public class EmailAddressFilter : MonoBehaviour
    {
        public bool IsValid(string address)
        {
            return Regex.IsMatch(address, @"^[A-Za-z0-9._%+-]+@[A-Za-z0-9-]+(\.[A-Za-z0-9-]+)+$");
        }
    }
}
