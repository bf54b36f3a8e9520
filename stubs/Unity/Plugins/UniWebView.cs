// Stand-in for UniWebView (onevcat, 1.x/2.x API): no web view here; calls are logged and no page ever finishes loading.
using UnityEngine;
using UnityStub;

public class UniWebViewEdgeInsets
{
	public int top, left, bottom, right;
	public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight) { top = aTop; left = aLeft; bottom = aBottom; right = aRight; }
}

public class UniWebView : MonoBehaviour
{
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
#pragma warning disable CS0067
	public event LoadCompleteDelegate OnLoadComplete;
#pragma warning restore CS0067

	public bool loadOnStart;
	public bool autoShowWhenLoadComplete;
	public bool backButtonEnable { get; set; } = true;
	public UniWebViewEdgeInsets insets { get; set; } = new UniWebViewEdgeInsets(0, 0, 0, 0);

	void Log(string call, params object[] args) { Engine.Bridge("sdk", "UniWebView", call, args); }
	public void SetDefaultSize(int width, int height) { Log("SetDefaultSize", width, height); }
	/// <summary>
	/// Load only logs the URL; unlike UniWebView, no page ever loads and OnLoadComplete is never
	/// raised.
	/// </summary>
	public void Load(string url) { Log("Load", url); }
	public void Show() { Log("Show"); }
	public void Hide() { Log("Hide"); }
}
