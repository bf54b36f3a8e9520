/*
 * An empty MonoBehaviour whose Start and Update hooks do nothing.
 */
using UnityEngine;

public class Garden_PotBuy : MonoBehaviour {
	
	void Start ()
	{

	}
	
	void Update () {
	}	
}
