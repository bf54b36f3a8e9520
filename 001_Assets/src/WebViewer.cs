/*
 * Wraps a UniWebView instantiated from Main_Control's web_view prefab. Create sets the URL and
 * margin before Start runs, and Start configures the view and loads the page. The view is shown
 * only after a successful load. The close button or Escape hides and destroys it.
 */
using UnityEngine;

public class WebViewer : MonoBehaviour {

	public static string GameObjectName;
	public string TargetUrl{ get; set; }
	public Rect Margin { get; set; }

	public bool IsShown{ get; protected set; }

	public static WebViewer Create(string target_url, Rect margin){
		var obj = Instantiate(Main_Control.GetInstance().web_view) as GameObject;
		var com = obj.GetComponent<WebViewer>();
		com.TargetUrl = target_url;
		com.Margin = margin;
		// Stores the name of the most recent instance so GetInstance can find it with
		// GameObject.Find.
		GameObjectName = obj.name;
		return com;
	}

	public static WebViewer GetInstance(){
		var obj = GameObject.Find(GameObjectName);
		if(obj == null) return null;
		return obj.GetComponent<WebViewer>();
	}

	// Use this for initialization
	void Start () {
		IsShown = false;

		var view = GetComponent<UniWebView>();
		view.backButtonEnable = false;
		view.SetDefaultSize(720, 1152);
		// The Rect fields are reused as insets: y, x, height and width are passed in the
		// constructor's top, left, bottom, right order.
		view.insets = new UniWebViewEdgeInsets((int)Margin.y, (int)Margin.x, (int)Margin.height, (int)Margin.width);
		view.loadOnStart = false;
		view.autoShowWhenLoadComplete = false;
		view.OnLoadComplete += (delegate(UniWebView webView, bool success, string errorMessage) {
			if(success){
				webView.Show();
				IsShown = true;
			}
		});

		view.Load(TargetUrl);
	}

	void Update(){
		// GetKey is true on every frame the key is held.
		if(Input.GetKey(KeyCode.Escape)){
			OnTouchCloseButton();
		}
	}

	public void OnTouchCloseButton () {
		Debug.Log("WebViewer.OnTouchCloseButton");
		var webView = GetComponent<UniWebView>();
		webView.Hide();
		IsShown = false;
		Destroy(this.gameObject);
	}
}
