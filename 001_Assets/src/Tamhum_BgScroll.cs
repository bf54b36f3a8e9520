using UnityEngine;

public class Tamhum_BgScroll : MonoBehaviour {
	public Vector3 speed;
	
	private Vector3 postion;
	// Use this for initialization
	void Start () {
	 	postion = transform.localPosition;	
	}
	
	// Update is called once per frame
	void Update () {
		transform.Translate(speed);
		// Once x reaches -375, jump back to the starting position to loop.
		if( transform.localPosition.x <= -375.0f)
		{
			transform.localPosition = postion;
		}
	}
}
