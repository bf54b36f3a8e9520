// Stand-in for UnityEngine.Object, GameObject, Component, Behaviour and Transform: identity with Unity's fake null after
// Destroy, the scene registry (Find), components per object, activation, SendMessage, the transform hierarchy.
// Objects marked lenient (placeholders for the absent scene/prefab data) never miss a component or a child.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityStub;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		internal int id = ++lastId;
		internal bool m_destroyed;
		string m_name = "";

		public virtual string name { get { return m_name; } set { m_name = value; } }
		public int GetInstanceID() { return id; }

		static bool Dead(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
		public static bool operator ==(Object x, Object y)
		{
			bool xd = Dead(x), yd = Dead(y);
			return xd || yd ? xd && yd : ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public override bool Equals(object o) { return o is Object u ? this == u : o == null && m_destroyed; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return m_destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

		internal Object ShallowCopy()
		{
			var copy = (Object)MemberwiseClone();
			copy.id = ++lastId;
			return copy;
		}

		public static void Destroy(Object obj) { if (!ReferenceEquals(obj, null)) Engine.QueueDestroy(obj); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.dontDestroy = true;
		}
		public static Object Instantiate(Object original) { return Serializer.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Serializer.Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Serializer.Clone(original, null, null); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool m_active = true, dontDestroy, lenient, asset;
		internal int phDepth;   // placeholder nesting, caps the automatic filling
		readonly Transform m_transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			this.asset = asset;
			m_transform = new Transform { go = this };
			comps.Add(m_transform);
			if (!asset) Engine.objects.Add(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return m_active; } }
		public bool activeInHierarchy { get { return m_active && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public void SetActive(bool value)
		{
			if (m_active == value) return;
			bool was = activeInHierarchy;
			m_active = value;
			if (!was && activeInHierarchy) Engine.FlushAwake();
			else if (was && !activeInHierarchy) Engine.PruneCoroutines();
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
			// A lenient object never misses: a concrete type it lacks is added on the spot and
			// returned. Unity's GetComponent returns null for a component the object does not
			// have.
			return lenient && !type.IsAbstract ? AddComponent(type) : null;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			comps.Add(c);
			Engine.Added(c);
			return c;
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			var found = FindInChildren(typeof(T));
			// When nothing is found, a lenient object adds the component to itself rather than to
			// a child. Unity returns null.
			return (T)(found ?? (lenient ? AddComponent(typeof(T)) : null));
		}
		Component FindInChildren(Type type)
		{
			if (!activeInHierarchy) return null;
			foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
			foreach (var t in m_transform.children) { var c = t.gameObject.FindInChildren(type); if (c != null) return c; }
			return null;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (var c in comps.ToArray())
				if (c is MonoBehaviour b && !b.m_destroyed) received |= Engine.Send(b, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Engine.Write(string.Format("ERROR: SendMessage {0} has no receiver! (object {1})", methodName, name));
		}

		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				var parts = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (var g in Engine.objects.ToArray())
				{
					if (g.name != parts[0] || !g.activeInHierarchy || (name.StartsWith("/") && g.transform.parent != null)) continue;
					var t = g.transform;
					for (int i = 1; i < parts.Length && t != null; i++) t = t.children.FirstOrDefault(c => c.name == parts[i] && c.gameObject.m_active);
					if (t != null) return t.gameObject;
				}
				return null;
			}
			foreach (var g in Engine.objects) if (g.name == name && g.activeInHierarchy) return g;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public bool isActiveAndEnabled { get { return m_enabled && go.activeInHierarchy; } }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Quaternion rotation { get; set; } = Quaternion.identity;
		/// <summary>
		/// Stored apart from rotation, so setting one leaves the other as it was. In Unity both
		/// read and write the same orientation.
		/// </summary>
		public Vector3 eulerAngles { get; set; }
		// world position = parent's world position + local position (rotation and scale are not applied)
		public Vector3 position
		{
			get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
			set { localPosition = m_parent == null ? value : value - m_parent.position; }
		}

		public Transform parent
		{
			get { return m_parent; }
			set
			{
				var pos = position;
				bool was = go.activeInHierarchy;
				Detach();
				if (value != null) Attach(value);
				position = pos;
				if (!was && go.activeInHierarchy) Engine.FlushAwake();
				else if (was && !go.activeInHierarchy) Engine.PruneCoroutines();
			}
		}
		internal void Attach(Transform p) { m_parent = p; p.children.Add(this); }
		internal void Detach() { m_parent?.children.Remove(this); m_parent = null; }

		public Transform root { get { return m_parent == null ? this : m_parent.root; } }
		public int childCount { get { return children.Count; } }

		/// <summary>
		/// On a lenient object, an index past the end first creates blank children named by their
		/// position. For example, with two children, GetChild(3) adds "2" and "3". Unity creates
		/// nothing and throws for any index out of range.
		/// </summary>
		public Transform GetChild(int index)
		{
			while (index >= children.Count && go.lenient) Serializer.Blank(children.Count.ToString(), this);
			if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
			return children[index];
		}

		public Transform FindChild(string name) { return Find(name); }
		public Transform Find(string name)
		{
			var t = this;
			foreach (var part in name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				var next = t.children.FirstOrDefault(c => c.name == part);
				// A lenient object makes a blank child for a missing path part, so the lookup
				// succeeds. Unity's Transform.Find returns null for a missing child.
				if (next == null && t.go.lenient) next = Serializer.Blank(part, t).transform;
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		/// <summary>
		/// Adds the step to localPosition without turning it by the object's rotation. Unity's
		/// Translate moves along the object's own axes by default.
		/// </summary>
		public void Translate(Vector3 translation) { localPosition += translation; }

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}
}
