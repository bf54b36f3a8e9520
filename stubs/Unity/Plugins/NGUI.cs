// Stand-in for NGUI 3.0.x (Tasharen Entertainment): the widgets keep what the game writes and reads back (label text,
// sprite name, input value, toggle, slider/scroll bar value, texture); layout (grid, panels, springs) is inert.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	[field: SerializeField] public int width { get; set; } = 100;
	[field: SerializeField] public int height { get; set; } = 100;
	[field: SerializeField] public int depth { get; set; }
}

public class UILabel : UIWidget
{
	[field: SerializeField] public string text { get; set; } = "";
}

public class UISprite : UIWidget
{
	[field: SerializeField] public string spriteName { get; set; } = "";
}

public class UITexture : UIWidget
{
	[field: SerializeField] public Texture mainTexture { get; set; }
}

public class UIWidgetContainer : MonoBehaviour { }

public class UIInput : UIWidgetContainer
{
	[field: SerializeField] public string value { get; set; } = "";
	public string text { get { return value; } set { this.value = value; } }
}

public class UIGrid : UIWidgetContainer
{
	public bool repositionNow;
	public void Reposition() { repositionNow = false; }
}

public class UIToggle : UIWidgetContainer
{
	public bool startsActive;
	[field: SerializeField] public bool value { get; set; }
	public bool isChecked { get { return value; } set { this.value = value; } }
}

public class UIProgressBar : UIWidgetContainer
{
	[field: SerializeField] public float value { get; set; }
}

public class UISlider : UIProgressBar { }

public class UIScrollBar : UIProgressBar { }

public class UIPanel : MonoBehaviour
{
	[field: SerializeField] public int depth { get; set; }
	[field: SerializeField] public Vector4 clipRange { get; set; }
}

public class UIDraggablePanel : MonoBehaviour
{
	public Vector3 scale;
	// NGUI's UIDraggablePanel requires a UIPanel on its object
	public UIPanel panel { get { return GetComponent<UIPanel>() ?? gameObject.AddComponent<UIPanel>(); } }
	public void ResetPosition() { }
}

public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
}
