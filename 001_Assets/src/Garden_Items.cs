/*
 * Empty component with no behaviour of its own.
 */
using UnityEngine;

public class Garden_Items : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
