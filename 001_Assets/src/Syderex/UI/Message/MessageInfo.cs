using UnityEngine;

namespace Syderex.UI.Message
{
    // 메시지를 보낸 창 (OnMessageShow 의 args)
    public class MessageInfo
    {
        /// <summary>
        /// Null unless the sender sets it.
        /// </summary>
        public GameObject m_Sender;
    }
}
