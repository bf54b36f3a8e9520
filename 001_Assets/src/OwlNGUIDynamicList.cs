using UnityEngine;
using System;
using System.Collections.Generic;

//	list control : one item object (from ItemPrefab, under ItemParent) per index 0..Capacity-1
public class OwlNGUIDynamicList : MonoBehaviour {

	public GameObject ItemPrefab;
	public GameObject ItemParent;
	public int Capacity;

	public event Action<GameObject, int> OnListItemUpdated;
	public event Action OnListInitialised;

	private List<GameObject> items = new List<GameObject>();
	private bool initialised;

	//	raised once, after the owners subscribed in their Start
	void Update () {
		// Raised in the first Update. A subscriber added after that frame never receives it.
		if ( !initialised ) {
			initialised = true;
			if ( OnListInitialised != null ) {
				OnListInitialised();
			}
		}
	}

	//	make the item count follow Capacity and update every item
	public void RefreshListItems () {
		// Existing items keep their index. Growing appends at the end, shrinking destroys from the
		// end, and a Capacity of 0 or less empties the list. Every remaining item is updated,
		// changed or not.
		while ( items.Count < Capacity ) {
			GameObject item = Instantiate( ItemPrefab ) as GameObject;
			item.transform.parent = ItemParent.transform;
			items.Add( item );
		}
		while ( items.Count > Capacity ) {
			Destroy( items[items.Count - 1] );
			items.RemoveAt( items.Count - 1 );
		}
		for ( int i = 0; i < items.Count; i++ ) {
			if ( OnListItemUpdated != null ) {
				OnListItemUpdated( items[i], i );
			}
		}
	}

	public bool IsListItemVisible ( int index ) {
		// Returns false for an out-of-range index, while GetListItemAt throws.
		return index >= 0 && index < items.Count && items[index].activeSelf;
	}

	public GameObject GetListItemAt ( int index ) {
		return items[index];
	}
}
