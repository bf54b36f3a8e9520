// Stand-in for PlayMaker (Hutong Games): the FSM graphs are prefab data and are not written; an FSM records the events
// sent to it (LastEvent; Engine.FsmEvent is told) and creates its variables by name on first use.
using System.Collections.Generic;
using UnityEngine;
using UnityStub;

/// <summary>
/// Each PlayMakerFSM lazily creates one Fsm that keeps its owner, so that Event can hand both the
/// owner and the event name to the Engine.FsmEvent hook; unlike PlayMaker, sending an event runs no
/// states or transitions here.
/// </summary>
public class PlayMakerFSM : MonoBehaviour
{
	HutongGames.PlayMaker.Fsm m_fsm;
	public HutongGames.PlayMaker.Fsm Fsm { get { return m_fsm ??= new HutongGames.PlayMaker.Fsm(this); } }
	public void SendEvent(string eventName) { Fsm.Event(eventName); }
}

namespace HutongGames.PlayMaker
{
	public class Fsm
	{
		readonly PlayMakerFSM owner;
		internal Fsm(PlayMakerFSM owner) { this.owner = owner; }
		public FsmVariables Variables { get; } = new FsmVariables();
		public string LastEvent { get; private set; }

		public void Event(string fsmEventName)
		{
			LastEvent = fsmEventName;
			Engine.FsmEvent?.Invoke(owner, fsmEventName);
		}
	}

	public class FsmVariables
	{
		readonly Dictionary<string, NamedVariable> all = new Dictionary<string, NamedVariable>();

		T Get<T>(string name) where T : NamedVariable, new()
		{
			if (!all.TryGetValue(name, out var v)) all[name] = v = new T { Name = name };
			return (T)v;
		}
		public FsmString GetFsmString(string name) { return Get<FsmString>(name); }
		public FsmFloat GetFsmFloat(string name) { return Get<FsmFloat>(name); }
		public FsmInt GetFsmInt(string name) { return Get<FsmInt>(name); }
		public FsmBool GetFsmBool(string name) { return Get<FsmBool>(name); }
		public FsmGameObject GetFsmGameObject(string name) { return Get<FsmGameObject>(name); }
		public FsmTexture GetFsmTexture(string name) { return Get<FsmTexture>(name); }
		public FsmVector3 GetFsmVector3(string name) { return Get<FsmVector3>(name); }
	}

	public abstract class NamedVariable
	{
		public string Name { get; internal set; }
	}

	public class FsmString : NamedVariable { public string Value { get; set; } = ""; }
	public class FsmFloat : NamedVariable { public float Value { get; set; } }
	public class FsmInt : NamedVariable { public int Value { get; set; } }
	public class FsmBool : NamedVariable { public bool Value { get; set; } }
	public class FsmGameObject : NamedVariable { public GameObject Value { get; set; } }
	public class FsmTexture : NamedVariable { public Texture Value { get; set; } }
	public class FsmVector3 : NamedVariable { public Vector3 Value { get; set; } }
}
