/*
 * Interface that a native tracking bridge implements: initialize with a key, set a mode, then
 * report app, session, commerce, member, page, search and custom events, mostly passed as JSON
 * strings; the opt-out URL is returned through a callback.
 */
using System;

namespace Nex8Tracking.Internal.Native
{
    interface ITracking
    {
        void InitializeTracker(string sdkKey);
        void SetTrackingMode(int trackingMode);
        void OpenedApp();
        void OptOutTracking();
        void GetOptOutUrl(Action<string> callback);
        void StartSession();
        void EndSession();
        void DisplayedItems(string jsonString);
        void AddedToShippingCart(string jsonString);
        void BoughtItems(string jsonString);
        void RegisteredMember(string jsonString);
        void LoggedIn(string jsonString);
        void PageView(string urlScheme);
        void SearchedItems(string keyWord);
        void CustomEvent(string eventKey, string jsonString);
    }
}
