// Stand-in for the Unity engine (UnityEngine): values, Time, Input, Screen, Application, Resources, Debug, Random, Mathf, Physics, coroutine yields.
using System;
using System.Collections;

namespace UnityEngine {
	/// <summary>
	/// An index other than 0 or 1 gives z in this stub, unlike Unity, which throws for any index
	/// outside 0 to 2.
	/// </summary>
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public float this[int i] => i == 0 ? x : i == 1 ? y : z;
		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		// Approximate, as Unity's.
		public static bool operator ==(Vector3 a, Vector3 b) { var d = a - b; return d.x * d.x + d.y * d.y + d.z * d.z < 9.99999944E-11f; }
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
		public override bool Equals(object o) => o is Vector3 v && x == v.x && y == v.y && z == v.z;
		public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2;
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
			var d = target - current;
			var m = d.magnitude;
			return m <= maxDistanceDelta || m == 0 ? target : current + d / m * maxDistanceDelta;
		}
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white => new Color(1, 1, 1);
		public static Color red => new Color(1, 0, 0);
		public static Color yellow => new Color(1, 0.92f, 0.016f);
		public static Color green => new Color(0, 1, 0);
		public static Color blue => new Color(0, 0, 1);
		public static Color Lerp(Color a, Color b, float t) {
			t = t < 0 ? 0 : t > 1 ? 1 : t;
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
	}

	public struct Rect {
		/// <summary>
		/// The arguments are dropped and the struct keeps no fields in this stub, unlike Unity's
		/// Rect, which stores its position and size.
		/// </summary>
		public Rect(float x, float y, float width, float height) { }
	}

	public static class Mathf {
		public const float Infinity = float.PositiveInfinity;
	}

	public static class Random {
		internal static System.Random rng = new System.Random();
		public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
		// max exclusive
		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
		public static float time => (float)EngineHost.time;
		// Unscaled: the frames' dt plus the real seconds passed, so a measure within one call is real time.
		public static float realtimeSinceStartup => (float)(EngineHost.realFrames + EngineHost.clock.Elapsed.TotalSeconds);
		public static float timeScale { get; set; } = 1;
	}

	public static class Screen {
		/// <summary>
		/// Fixed at 1920 by 1080 in this stub, unlike Unity, where these report the real screen or
		/// window size.
		/// </summary>
		public static int width { get; } = 1920;
		public static int height { get; } = 1080;
	}

	public struct Touch { public Vector2 position; public TouchPhase phase; }
	public enum TouchPhase { Began, Ended }

	// What the host set in EngineHost (mouse button 0 only).
	public static class Input {
		public static Vector3 mousePosition => EngineHost.MousePosition;
		public static bool GetMouseButton(int button) => button == 0 && EngineHost.MouseHeld;
		public static bool GetMouseButtonUp(int button) => button == 0 && EngineHost.MouseUp;
		// Held in this frame, not in the frame before.
		public static bool GetMouseButtonDown(int button) => button == 0 && EngineHost.MouseHeld && !EngineHost.heldBefore;
		public static int touchCount => EngineHost.Touches.Count;
		public static Touch GetTouch(int index) => EngineHost.Touches[index];
	}

	public enum SystemLanguage { English, Italian }

	public static class Application {
		public static string loadedLevelName { get; internal set; } = "";
		public static string persistentDataPath => EngineHost.PersistentDataPath;
		public static SystemLanguage systemLanguage => EngineHost.SystemLanguage;
		// Performed at the end of the frame.
		public static void LoadLevel(string name) => EngineHost.pendingLevel = name;
		public static void OpenURL(string url) => EngineHost.OpenedUrls.Add(url);
	}

	public static class Resources {
		public static Object Load(string path) => EngineHost.resources.TryGetValue(path, out var o) ? o : null;
	}

	public static class Debug {
		public static void Log(object message) => EngineHost.Write(Text(message));
		public static void LogWarning(object message) => EngineHost.Write("Warning: " + Text(message));
		public static void LogError(object message) => EngineHost.Write("Error: " + Text(message));
		public static void LogException(Exception exception) => EngineHost.Write("Exception: " + exception.GetType().Name + ": " + exception.Message);
		static string Text(object m) => m == null ? "Null" : m.ToString();
	}

	public struct Ray {
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public struct RaycastHit {
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform => (object)collider == null ? null : collider.transform;
	}

	public static class Physics {
		// The nearest enabled BoxCollider of an active object whose layer is in layerMask; box = world position, size.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) {
			hitInfo = default(RaycastHit);
			bool found = false;
			foreach (var go in EngineHost.all) {
				if (((1 << go.layer) & layerMask) == 0 || !EngineHost.Live(go)) continue;
				foreach (var c in go.comps) {
					if (!(c is BoxCollider b) || !b.enabled) continue;
					// The box is axis-aligned at the object's position, ignoring rotation and
					// scale, and a ray starting inside it hits at distance 0, unlike Unity, which
					// turns and scales box colliders with their transform and reports no hit for a
					// collider that contains the ray's origin.
					var min = go.transform.position - b.size * 0.5f;
					var max = min + b.size;
					float near = 0, far = distance;
					for (int i = 0; i < 3 && near <= far; i++) {
						float o = ray.origin[i], d = ray.direction[i];
						if (Math.Abs(d) < 1e-9f) { if (o < min[i] || o > max[i]) far = -1; continue; }
						float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
						near = Math.Max(near, Math.Min(t1, t2));
						far = Math.Min(far, Math.Max(t1, t2));
					}
					if (near > far || (found && near >= hitInfo.distance)) continue;
					hitInfo = new RaycastHit { point = ray.origin + ray.direction * near, distance = near, collider = b };
					found = true;
				}
			}
			return found;
		}
	}

	// Scaled time.
	public sealed class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class Coroutine {
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal bool done;
		internal object wait;
		internal double until;
		internal int frame;
	}
}
