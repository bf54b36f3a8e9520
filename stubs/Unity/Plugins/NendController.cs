// Stand-in for NendController (the wrapper around the Nend ad banner): calls are logged.
using UnityEngine;
using UnityStub;

public class NendController : MonoBehaviour
{
	public void DestroyNendBanner() { Engine.Bridge("sdk", "NendController", "DestroyNendBanner", null); }
}
