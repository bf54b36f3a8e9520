using UnityEngine;

//	marker component that Update_GameStart keeps on its object (no members are used)
public class ConnectInfo : MonoBehaviour {
}
