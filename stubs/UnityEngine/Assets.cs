// Stand-in for the Unity engine (UnityEngine): built-in components (Camera, Renderer, Animator, ParticleSystem, colliders) and blank assets (Texture, Material, Shader, Font).
// Camera.ScreenPointToRay, orthographic, the camera looking along +x: screen (sx, sy) gives the ray from
// (cam.x - 1000, cam.y + (sy - Screen.height/2)/100, cam.z + (sx - Screen.width/2)/100) in direction (1, 0, 0);
// so the screen centre looks down the camera's own line, 100 pixels = 1 unit, screen x is world z and screen y is world y.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Camera : Behaviour {
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
		public Ray ScreenPointToRay(Vector3 position) {
			var c = transform.position;
			return new Ray(new Vector3(c.x - 1000f, c.y + (position.y - Screen.height / 2f) / 100f, c.z + (position.x - Screen.width / 2f) / 100f), new Vector3(1, 0, 0));
		}
	}

	public class Renderer : Component {
		public bool enabled = true;
		[SerializeField] Material[] mats = new Material[0];
		bool own;
		// As Unity: the first read gives this renderer its own copies of the materials, so a prefab's stay untouched.
		public Material[] materials {
			get {
				if (!own) { own = true; mats = Array.ConvertAll(mats, m => (object)m == null ? null : new Material(m)); }
				return mats;
			}
			set { mats = value; own = true; }
		}
	}

	public class Material : Object {
		public Color color = Color.white;
		public Material(Shader shader) { }
		public Material(Material source) { color = source.color; name = source.name; }
	}

	public class Shader : Object {
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Texture : Object { public int width, height; }
	public class Texture2D : Texture {
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
	public class Font : Object {}

	public class Animator : Behaviour {
		// Stand-in record: every SetTrigger in order.
		public List<string> triggers = new List<string>();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public void SetTrigger(string name) => triggers.Add(name);
		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
	}

	public class ParticleSystem : Component {
		public Color startColor = Color.white;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
	}

	public class Collider : Component { public bool enabled = true; }
	public class BoxCollider : Collider { public Vector3 size = Vector3.one; }
}
