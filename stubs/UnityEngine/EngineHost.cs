// Stand-in for the Unity engine (UnityEngine): EngineHost, the host's side of the engine (objects, lifecycle, frames, levels, input, GUI record, log).
// Host calls (example and tests):
//   Reset()                          forget every object, level, resource, log line, input, GUI state and time; new temp PersistentDataPath
//   PersistentDataPath {get; set;}   Application.persistentDataPath
//   SystemLanguage                   Application.systemLanguage (English unless set)
//   RegisterLevel(name, build)       Application.LoadLevel(name) builds it with build() inside Build()
//   RegisterResource(path, obj)      Resources.Load(path) gives obj (give it a prefab)
//   Build(build)                     scene-load semantics: Awake/OnEnable of what build() creates wait until it returns, then run in creation order
//   MakePrefab(name, fill)           new root GameObject(name), then fill(root); every object made meanwhile is a prefab: outside the scene
//                                    (no calls, not found by Find/FindObjectsOfType/Raycast), copied by Object.Instantiate. Returns root.
//   LoadLevel(name)                  performs a level load now (what a pending Application.LoadLevel does at the end of a frame)
//   Frame(dt = 1/60f), Frames(n), RunUntil(cond, maxFrames) (true once cond holds, checked before each frame)
//   MousePosition, MouseHeld, MouseUp (cleared after each Frame), Touches: the input that the frames read (a press begins
//                                    in the first frame MouseHeld is set after a frame without it)
//   Drawn: what the last OnGUI pass drew: "Label:<text>", "Button:<text>", "Window:<title>", "Texture:<texture name>"
//   ClickGui(text): in the next Frame's OnGUI pass the first GUI/GUILayout.Button with that text returns true once
//                   (not while GUI.enabled is false); the click is dropped after that pass
//   Log: every Debug line ("Warning: ", "Error: ", "Exception: Type: message" prefixes); exceptions thrown by engine
//        callbacks are caught and logged so.
//   OpenedUrls: Application.OpenURL record
// A frame: time advances (deltaTime = dt * timeScale); Start of enabled behaviours not yet started; Update; coroutines
// resume (null: next frame, WaitForSeconds: scaled time, Coroutine: when it ends, WWW: when done); OnGUI; Destroy()ed
// objects go; then a pending Application.LoadLevel: roots not kept by DontDestroyOnLoad are destroyed, the registered
// level is built (unregistered: nothing, error logged), objects it Destroy()ed go, and OnLevelWasLoaded(level index
// in registration order, -1 unregistered) is sent to every live behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
	public static class EngineHost {
		public static string PersistentDataPath { get; set; }
		public static SystemLanguage SystemLanguage;
		public static Vector3 MousePosition;
		public static bool MouseHeld, MouseUp;
		public static readonly List<Touch> Touches = new List<Touch>();
		public static readonly List<string> Drawn = new List<string>(), Log = new List<string>(), OpenedUrls = new List<string>();

		internal static readonly List<GameObject> all = new List<GameObject>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		internal static int prefabDepth, frame;
		internal static double time, realFrames;
		internal static readonly System.Diagnostics.Stopwatch clock = new System.Diagnostics.Stopwatch();
		internal static string pendingLevel;
		internal static bool heldBefore;
		static string click;
		static int defer;
		static readonly List<MonoBehaviour> queue = new List<MonoBehaviour>();
		static readonly List<Object> doomed = new List<Object>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<(string name, Action build)> levels = new List<(string, Action)>();
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static EngineHost() { Reset(); }

		public static void Reset() {
			foreach (var go in all) { go.destroyed = true; foreach (var c in go.comps) c.destroyed = true; }
			all.Clear(); resources.Clear(); queue.Clear(); doomed.Clear(); routines.Clear(); levels.Clear();
			Touches.Clear(); Drawn.Clear(); Log.Clear(); OpenedUrls.Clear();
			MousePosition = Vector3.zero;
			MouseHeld = MouseUp = heldBefore = false;
			click = pendingLevel = null;
			prefabDepth = defer = frame = 0;
			time = realFrames = 0;
			clock.Restart();
			Time.deltaTime = 0;
			Time.timeScale = 1;
			Application.loadedLevelName = "";
			SystemLanguage = SystemLanguage.English;
			Random.rng = new System.Random();
			GUI.skin = null;
			GUI.enabled = true;
			GUI.color = Color.white;
			PersistentDataPath = Path.Combine(Path.GetTempPath(), "enginehost-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(PersistentDataPath);
		}

		public static void RegisterResource(string path, Object obj) => resources[path] = obj;
		public static void RegisterLevel(string name, Action build) {
			int i = levels.FindIndex(l => l.name == name);
			if (i >= 0) levels[i] = (name, build); else levels.Add((name, build));
		}

		public static void Build(Action build) {
			defer++;
			try { build(); }
			finally { if (--defer == 0) Flush(); }
		}
		static void Flush() {
			while (queue.Count > 0) {
				var q = queue.ToArray();
				queue.Clear();
				foreach (var b in q) { b.queued = false; Wake(b); }
			}
		}

		public static GameObject MakePrefab(string name, Action<GameObject> fill) {
			prefabDepth++;
			try { var go = new GameObject(name); fill?.Invoke(go); return go; }
			finally { prefabDepth--; }
		}

		public static void ClickGui(string text) => click = text;
		internal static bool Button(string text) {
			Drawn.Add("Button:" + text);
			if (!GUI.enabled || click == null || click != text) return false;
			click = null;
			return true;
		}

		internal static void Write(string line) => Log.Add(line);
		static void Fail(Exception e) {
			if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
			Debug.LogException(e);
		}

		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
		public static bool RunUntil(Func<bool> cond, int maxFrames) {
			for (int i = 0; i < maxFrames; i++) { if (cond()) return true; Frame(); }
			return cond();
		}

		public static void Frame(float dt = 1f / 60f) {
			frame++;
			realFrames += dt;
			Time.deltaTime = dt * Time.timeScale;
			time += Time.deltaTime;
			for (int i = 0; i < all.Count; i++)
				foreach (var c in all[i].comps.ToArray())
					if (c is MonoBehaviour b && b.on && !b.started) { b.started = true; Call(b, "Start"); }
			foreach (var b in Behaviours()) if (b.on && b.started) Call(b, "Update");
			foreach (var c in routines.ToArray()) if (!c.done && c.frame < frame && Ready(c)) Step(c);
			Drawn.Clear();
			foreach (var b in Behaviours())
				if (b.on && b.started && Method(b.GetType(), "OnGUI", false) != null) {
					GUI.skin = null;
					GUI.enabled = true;
					GUI.color = Color.white;
					Call(b, "OnGUI");
				}
			click = null;
			DestroyPending();
			if (pendingLevel != null) { var l = pendingLevel; pendingLevel = null; LoadLevel(l); }
			MouseUp = false;
			heldBefore = MouseHeld;
		}

		public static void LoadLevel(string name) {
			foreach (var go in all.ToArray()) if ((object)go.transform.up == null && !go.keep && !go.prefab) DestroyNow(go);
			int index = levels.FindIndex(l => l.name == name);
			Application.loadedLevelName = name;
			if (index >= 0) Build(levels[index].build);
			else Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			DestroyPending();
			foreach (var b in Behaviours()) if (!b.destroyed && Live(b.go)) Call(b, "OnLevelWasLoaded", index, true);
		}

		static List<MonoBehaviour> Behaviours() {
			var l = new List<MonoBehaviour>();
			foreach (var go in all) foreach (var c in go.comps) if (c is MonoBehaviour b) l.Add(b);
			return l;
		}

		// Active in the hierarchy, in the scene (not a prefab), not destroyed.
		internal static bool Live(GameObject go) {
			if (Object.Dead(go)) return false;
			for (var t = go.transform; (object)t != null; t = t.up) if (!t.go.self || t.go.prefab) return false;
			return true;
		}

		// --- lifecycle ---
		internal static Component Add(GameObject go, Type type, bool fill) {
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform)) {
				Debug.LogError("AddComponent: cannot add " + type);
				return null;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = go;
			go.comps.Add(c);
			if (fill) Defaults(c, 0);
			if (c is MonoBehaviour b) Wake(b);
			return c;
		}
		internal static void Wake(MonoBehaviour b) {
			if (b.awoken || b.destroyed || !Live(b.go)) return;
			if (defer > 0) { if (!b.queued) { b.queued = true; queue.Add(b); } return; }
			b.awoken = true;
			Call(b, "Awake");
			Refresh(b);
		}
		// Sends OnEnable / OnDisable when "awake, enabled and live" changes.
		internal static void Refresh(MonoBehaviour b) {
			bool on = b.awoken && !b.destroyed && b.enabled && Live(b.go);
			if (on == b.on) return;
			b.on = on;
			Call(b, on ? "OnEnable" : "OnDisable");
		}
		internal static void Changed(GameObject go) {
			bool live = Live(go);
			foreach (var c in go.comps.ToArray())
				if (c is MonoBehaviour b) {
					if (b.awoken) Refresh(b); else Wake(b);
					if (!live) StopCo(b);
				}
			foreach (var t in go.transform.children.ToArray()) Changed(t.go);
		}

		static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
		// A method of that name, any visibility, taking one parameter if withArg (else none), or else the other.
		internal static MethodInfo Method(Type type, string name, bool withArg) {
			if (methods.TryGetValue((type, name, withArg), out var m)) return m;
			MethodInfo other = null;
			for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
				foreach (var x in t.GetMethods(Members)) {
					if (x.Name != name || x.IsGenericMethodDefinition) continue;
					int n = x.GetParameters().Length;
					if (n == (withArg ? 1 : 0)) { m = x; break; }
					if (n <= 1 && other == null) other = x;
				}
			return methods[(type, name, withArg)] = m ?? other;
		}
		internal static bool Call(MonoBehaviour b, string name, object arg = null, bool withArg = false) {
			var m = Method(b.GetType(), name, withArg);
			if (m == null) return false;
			try {
				var r = m.Invoke(b, m.GetParameters().Length == 1 ? new[] { arg } : null);
				if (r is IEnumerator e) StartCo(b, e);
			} catch (Exception e) { Fail(e); }
			return true;
		}
		internal static void Send(GameObject go, string name, object arg) {
			bool any = false;
			if (Live(go)) foreach (var c in go.comps.ToArray()) if (c is MonoBehaviour b && !b.destroyed) any |= Call(b, name, arg, true);
			if (!any) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// --- coroutines ---
		internal static Coroutine StartCo(MonoBehaviour b, IEnumerator routine) {
			if (b.destroyed || !Live(b.go)) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { routine = routine, owner = b };
			routines.Add(c);
			Step(c);
			return c;
		}
		internal static Coroutine StartCo(MonoBehaviour b, string name, object arg) {
			var m = Method(b.GetType(), name, true);
			if (m == null) { Debug.LogError("Coroutine '" + name + "' couldn't be started!"); return null; }
			try { return StartCo(b, (IEnumerator)m.Invoke(b, m.GetParameters().Length == 1 ? new[] { arg } : null)); }
			catch (Exception e) { Fail(e); return null; }
		}
		internal static void StopCo(MonoBehaviour b) {
			foreach (var c in routines.ToArray()) if (ReferenceEquals(c.owner, b)) { c.done = true; routines.Remove(c); }
		}
		static bool Ready(Coroutine c) => c.wait is WaitForSeconds ? time >= c.until : c.wait is Coroutine k ? k.done : !(c.wait is WWW w) || w.isDone;
		static void Step(Coroutine c) {
			while (true) {
				bool more;
				try { more = c.routine.MoveNext(); } catch (Exception e) { Fail(e); more = false; }
				if (!more) { Finish(c); return; }
				c.wait = c.routine.Current;
				c.frame = frame;
				if (c.wait is WaitForSeconds w) c.until = time + w.seconds;
				if (!(c.wait is Coroutine k && k.done)) return;
			}
		}
		// The coroutines waiting on c go on at once.
		static void Finish(Coroutine c) {
			c.done = true;
			routines.Remove(c);
			foreach (var r in routines.ToArray()) if (ReferenceEquals(r.wait, c) && !r.done) Step(r);
		}

		// --- lookups ---
		internal static Type FindType(string name) {
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) { var t = a.GetType(name); if (t != null) return t; }
			return null;
		}
		internal static GameObject Find(string path) {
			foreach (var go in all) if (Live(go) && (path.Contains("/") ? PathMatches(go, path) : go.name == path)) return go;
			return null;
		}
		static bool PathMatches(GameObject go, string path) {
			var p = go.name;
			for (var t = go.transform.up; (object)t != null; t = t.up) p = t.name + "/" + p;
			return path[0] == '/' ? "/" + p == path : p == path || p.EndsWith("/" + path);
		}
		internal static Object[] FindAll(Type type) {
			var l = new List<Object>();
			foreach (var go in all)
				if (Live(go)) {
					if (type.IsInstanceOfType(go)) l.Add(go);
					foreach (var c in go.comps) if (type.IsInstanceOfType(c)) l.Add(c);
				}
			return l.ToArray();
		}

		// --- destroy ---
		internal static void MarkDestroy(Object o) { if (!Object.Dead(o) && !doomed.Contains(o)) doomed.Add(o); }
		static void DestroyPending() {
			while (doomed.Count > 0) {
				var d = doomed.ToArray();
				doomed.Clear();
				foreach (var o in d) {
					if (o is GameObject g) DestroyNow(g);
					else if (o is Component c && !(c is Transform)) DestroyComp(c, true);
					else o.destroyed = true;
				}
			}
		}
		static void DestroyNow(GameObject go) {
			if (go.destroyed) return;
			foreach (var t in go.transform.children.ToArray()) DestroyNow(t.go);
			foreach (var c in go.comps.ToArray()) DestroyComp(c, false);
			all.Remove(go);
			go.transform.up?.children.Remove(go.transform);
			go.destroyed = true;
		}
		static void DestroyComp(Component c, bool detach) {
			if (c.destroyed) return;
			if (c is MonoBehaviour b) {
				if (b.on) { b.on = false; Call(b, "OnDisable"); }
				if (b.awoken) Call(b, "OnDestroy");
				StopCo(b);
			}
			if (detach) c.go.comps.Remove(c);
			c.destroyed = true;
		}

		// --- Instantiate and Unity's serialization ---
		internal static Object Instantiate(Object original) {
			var src = (GameObject)original;
			var map = new Dictionary<Object, Object>();
			var originals = new List<Component>();
			Build(() => {
				var root = CopyTree(src, map, originals);
				root.name = src.name + "(Clone)";
				root.transform.localPosition = src.transform.position;
				foreach (var c in originals) CopyFields(c, map[c], map, 0);
				foreach (var c in originals) Defaults(map[c], 0);
			});
			return map[original];
		}
		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<Component> originals) {
			var go = new GameObject(src.name) { layer = src.layer, self = src.self };
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.eulerAngles = src.transform.eulerAngles;
			foreach (var c in src.comps.ToArray())
				if (!(c is Transform)) { map[c] = Add(go, c.GetType(), false); originals.Add(c); }
			foreach (var ch in src.transform.children) {
				var t = CopyTree(ch.go, map, originals).transform;
				t.up = go.transform;
				go.transform.children.Add(t);
			}
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
		// Serialized fields: public or [SerializeField], not [NonSerialized] / readonly, of a type Unity serializes.
		static FieldInfo[] Fields(Type type) {
			if (fields.TryGetValue(type, out var r)) return r;
			var l = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(Members))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Ser(f.FieldType)) l.Add(f);
			return fields[type] = l.ToArray();
		}
		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		static bool SerClass(Type t) => t.IsClass && t.IsSerializable && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t)
			&& !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System")
			&& t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		static bool Ser(Type t) => t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t) || SerClass(t)
			|| (t.IsArray && t.GetArrayRank() == 1 && Ser(t.GetElementType())) || (IsList(t) && Ser(t.GetGenericArguments()[0]));

		// Null strings, arrays, lists and [Serializable] classes become "", empty, new (recursively), as Unity's inspector leaves them.
		static void Defaults(object o, int depth) {
			if (depth > 7) return;
			foreach (var f in Fields(o.GetType())) {
				var v = f.GetValue(o);
				var t = f.FieldType;
				if (v == null) {
					if (t == typeof(string)) v = "";
					else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
					else if (IsList(t)) v = Activator.CreateInstance(t);
					else if (SerClass(t)) v = Activator.CreateInstance(t, true);
					else continue;
					f.SetValue(o, v);
				}
				if (SerClass(v.GetType())) Defaults(v, depth + 1);
			}
		}
		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth) {
			foreach (var f in Fields(from.GetType())) f.SetValue(to, Clone(f.GetValue(from), map, depth));
		}
		// Objects inside the copied tree are remapped to their copies, other Objects kept; containers and [Serializable] classes cloned.
		static object Clone(object v, Dictionary<Object, Object> map, int depth) {
			switch (v) {
				case null: return null;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case string _: return v;
				case Array a: {
					var r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) r.SetValue(Clone(a.GetValue(i), map, depth), i);
					return r;
				}
				case IList l when IsList(v.GetType()): {
					var r = (IList)Activator.CreateInstance(v.GetType());
					foreach (var x in l) r.Add(Clone(x, map, depth));
					return r;
				}
			}
			var t = v.GetType();
			if (t.IsValueType) return v;
			if (!SerClass(t) || depth > 7) return null;
			var c = Activator.CreateInstance(t, true);
			CopyFields(v, c, map, depth + 1);
			return c;
		}
	}
}
