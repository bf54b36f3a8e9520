using UnityEngine;

public class Logo_Scene : MonoBehaviour {
	// 스플래시 이후 업데이트 씬으로 이동
	void Start () {
		// Async load; the logo scene stays until 1_update is ready.
		Application.LoadLevelAsync("1_update");
	}
}
