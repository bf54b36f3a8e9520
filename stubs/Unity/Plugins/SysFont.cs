// Stand-in for SysFont (imkira/unity-sysfont): a label drawn with the OS font; it keeps its text, size and colour.
using UnityEngine;

public class SysFontText : MonoBehaviour
{
	[field: SerializeField] public string Text { get; set; } = "";
	[field: SerializeField] public int FontSize { get; set; } = 16;
	[field: SerializeField] public Color FontColor { get; set; } = Color.white;
}
