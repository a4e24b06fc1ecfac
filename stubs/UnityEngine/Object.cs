// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Transform, Behaviour, MonoBehaviour, ScriptableObject, attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		/// <summary>
		/// Stays readable and writable after Destroy, whereas Unity throws when a destroyed
		/// object's name is read.
		/// </summary>
		public virtual string name { get; set; } = "";
		internal static bool Dead(Object o) => (object)o == null || o.destroyed;
		public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);
		public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && destroyed);
		public override int GetHashCode() => base.GetHashCode();

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj) => EngineHost.MarkDestroy(obj);
		/// <summary>
		/// Marks the GameObject to be kept whether or not it is a root, with no warning. Unity
		/// keeps only root objects, with their children, and logs a warning when given a child.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) {
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if ((object)go != null) go.keep = true;
		}
		public static Object Instantiate(Object original) => EngineHost.Instantiate(original);
		public static Object[] FindObjectsOfType(Type type) => EngineHost.FindAll(type);
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> comps = new List<Component>();
		internal bool keep, prefab, self = true;
		public int layer;
		public Transform transform { get; }
		public GameObject(string name) {
			this.name = name;
			prefab = EngineHost.prefabDepth > 0;
			transform = new Transform { go = this };
			comps.Add(transform);
			EngineHost.all.Add(this);
		}
		public GameObject gameObject => this;
		public bool activeSelf => self;
		public bool activeInHierarchy {
			get {
				for (var t = transform; (object)t != null; t = t.up) if (!t.go.self) return false;
				return true;
			}
		}
		public void SetActive(bool value) {
			if (self == value) return;
			self = value;
			EngineHost.Changed(this);
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type componentType) => EngineHost.Add(this, componentType, true);
		public Component AddComponent(string className) {
			var t = EngineHost.FindType(className);
			if (t != null) return AddComponent(t);
			Debug.LogError("AddComponent: class '" + className + "' not found");
			return null;
		}
		public T GetComponent<T>() where T : Component {
			foreach (var c in comps) if (c is T r) return r;
			return null;
		}
		public T GetComponentInChildren<T>() where T : Component {
			var l = GetComponentsInChildren<T>();
			return l.Length > 0 ? l[0] : null;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component {
			var l = new List<T>();
			Collect(l, includeInactive, true);
			return l.ToArray();
		}
		void Collect<T>(List<T> l, bool inc, bool top) where T : Component {
			if (!inc && !(top ? activeInHierarchy : self)) return;
			foreach (var c in comps) if (c is T r) l.Add(r);
			foreach (var ch in transform.children) ch.go.Collect(l, inc, false);
		}
		public void SendMessage(string methodName, object value) => EngineHost.Send(this, methodName, value);
		public Renderer renderer => GetComponent<Renderer>();
		public Camera camera => GetComponent<Camera>();
		public Collider collider => GetComponent<Collider>();
		// Active objects only, in creation order; "A/B/C" matches the end of an object's path ("/A/B" the whole path).
		public static GameObject Find(string name) => EngineHost.Find(name);
	}

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go?.name; set => go.name = value; }
		public T GetComponent<T>() where T : Component => go.GetComponent<T>();
		public T GetComponentInChildren<T>() where T : Component => go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component => go.GetComponentsInChildren<T>(includeInactive);
		public Renderer renderer => go.renderer;
		public Collider collider => go.collider;
	}

	// No rotation or scale: world position = parent's world position + localPosition; eulerAngles is kept as set.
	public class Transform : Component {
		internal Transform up;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition, eulerAngles;
		public Vector3 position {
			get => (object)up == null ? localPosition : up.position + localPosition;
			set => localPosition = (object)up == null ? value : value - up.position;
		}
		// Keeps the world position, as Unity does.
		public Transform parent {
			get => up;
			set {
				var p = position;
				up?.children.Remove(this);
				up = value;
				value?.children.Add(this);
				position = p;
				EngineHost.Changed(go);
			}
		}
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		// Relative path of children's names; inactive children too.
		public Transform Find(string name) {
			var t = this;
			foreach (var n in name.Split('/')) if ((t = t.children.Find(c => c.name == n)) == null) return null;
			return t;
		}
	}

	public class Behaviour : Component {
		[SerializeField] bool m_Enabled = true;
		public bool enabled {
			get => m_Enabled;
			set {
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (this is MonoBehaviour b) EngineHost.Refresh(b);
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started, on, queued;
		public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCo(this, routine);
		public Coroutine StartCoroutine(string methodName, object value) => EngineHost.StartCo(this, methodName, value);
	}

	// As Unity: one made with new instead of CreateInstance has no engine side (== null) and a warning says so.
	public class ScriptableObject : Object {
		[ThreadStatic] static bool creating;
		public ScriptableObject() {
			if (creating) return;
			destroyed = true;
			Debug.LogWarning(GetType().Name + " must be instantiated using the ScriptableObject.CreateInstance method instead of new " + GetType().Name + ".");
		}
		public static T CreateInstance<T>() where T : ScriptableObject {
			creating = true;
			try { return (T)Activator.CreateInstance(typeof(T)); }
			finally { creating = false; }
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute {}
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute {}
}

namespace UnityEngine.Events {
	public delegate void UnityAction();
}
