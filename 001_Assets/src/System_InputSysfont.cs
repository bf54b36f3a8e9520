/*
 * Sets a SysFontText on Start from msystem.TextLoad when DefaultTextIndex is positive, and again
 * later through SetValue.
 */
using UnityEngine;

public class System_InputSysfont : MonoBehaviour {

	public int						DefaultTextIndex;
	public SysFontText				SysFont;
	// Use this for initialization
	void Start () {
		if ( DefaultTextIndex > 0 ) {
			SysFont.Text		= msystem.TextLoad( DefaultTextIndex );	
		}
	}
	
	public void SetValue ( string a_value ) {
		SysFont.Text	= a_value;
	
	}
	
}
