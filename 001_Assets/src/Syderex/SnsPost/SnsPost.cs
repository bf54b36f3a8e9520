using UnityEngine;

namespace Syderex.SnsPost
{
    // SNS 에 글 올리기: 보내는 창을 열 뿐, 올리는 것은 사용자
    public class SnsPost : MonoBehaviour
    {
        // 기기의 Facebook 피드 창
        public void PostToFacebook(string name, string caption, string description, string picture, string source, string link)
        {
            // The arguments go by position to the native PostToFacebook handler, so their order
            // must match it.
            script_bridge_Util.CallActivity("PostToFacebook", name, caption, description, picture, source, link);
        }

        // message 는 부르는 쪽이 URL 인코딩해 둔다
        public void PostToLine(string message)
        {
            Application.OpenURL(string.Format("http://line.me/R/msg/text/?{0}", message));
        }

        public void PostToTwitter(string message)
        {
            // As with LINE, the message goes into the query as given, so the caller encodes it.
            Application.OpenURL(string.Format("https://twitter.com/intent/tweet?text={0}", message));
        }
    }
}
