// Stand-in for iTween (Pixelplacement): ScaleTo waits "delay", sends "onstart", waits "time" on the simulated clock,
// sets the final scale ("scale" or "x"/"y"/"z"), then sends "oncomplete" (to "<name>target", else the tweened object).
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public static void ScaleTo(GameObject target, Hashtable args)
	{
		var tween = target.AddComponent<iTween>();
		tween.StartCoroutine(tween.Scale(args));
	}

	IEnumerator Scale(Hashtable args)
	{
		float delay = Number(args, "delay", 0f), time = Number(args, "time", 1f);
		if (delay > 0) yield return new WaitForSeconds(delay);
		Send(args, "onstart");
		if (time > 0) yield return new WaitForSeconds(time);
		var scale = args["scale"] is Vector3 s ? s : transform.localScale;
		// Jumps straight to the end scale; iTween eases it in over the time instead.
		transform.localScale = new Vector3(Number(args, "x", scale.x), Number(args, "y", scale.y), Number(args, "z", scale.z));
		Send(args, "oncomplete");
		Destroy(this);
	}

	static float Number(Hashtable args, string key, float otherwise)
	{
		return args[key] == null ? otherwise : System.Convert.ToSingle(args[key]);
	}

	void Send(Hashtable args, string key)
	{
		if (!(args[key] is string method)) return;
		var target = args[key + "target"] as GameObject ?? gameObject;
		target.SendMessage(method, args[key + "params"], SendMessageOptions.DontRequireReceiver);
	}
}
