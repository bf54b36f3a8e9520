/*
 * Interface for show and hide message callbacks, with a serializable enum naming each callback.
 */
using System;

namespace Syderex.UI.Message
{
    public interface IMessageReceivable
    {
        void OnMessageShow(object args);
        void OnMessageHide(object args);
    }

    [Serializable]
    public enum MessageTypeTraits
    {
        OnMessageShow = 0,
        OnMessageHide = 1,
    }
}
