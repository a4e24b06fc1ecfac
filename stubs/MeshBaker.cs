// Stand-in for the Mesh Baker plug-in (DigitalOpus.MB.Core): texture and mesh bakers as BakeTexturesAtRuntime uses them.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalOpus.MB.Core {
	public class MB2_TextureBakeResults : ScriptableObject {
		public List<Material> materials = new List<Material>();
	}

	public class MB2_TextureBaker : MonoBehaviour {
		public List<GameObject> objsToMesh = new List<GameObject>();
		public MB2_TextureBakeResults textureBakeResults;
		public Material resultMaterial;

		public List<GameObject> GetObjectsToCombine() { return objsToMesh; }

		// Puts the distinct materials of the objects to combine into the results (an error without results).
		public void CreateAtlases() {
			if (textureBakeResults == null) { Debug.LogError("MB2_TextureBaker: no texture bake results to fill on " + name); return; }
			textureBakeResults.materials.Clear();
			foreach (GameObject go in objsToMesh)
				if (go != null && go.renderer != null)
					foreach (Material m in go.renderer.materials)
						if (!textureBakeResults.materials.Contains(m)) textureBakeResults.materials.Add(m);
		}
	}

	public class MB2_MeshBaker : MonoBehaviour {
		public MB2_TextureBakeResults textureBakeResults;
		public List<GameObject> objectsInCombinedMesh = new List<GameObject>();
		// Apply's result: one object standing for the combined mesh.
		public GameObject resultSceneObject;

		public void ClearMesh() { objectsInCombinedMesh.Clear(); }

		public bool AddDeleteGameObjects(GameObject[] add, GameObject[] delete, bool disableSourceRenderers, bool fixUVs) {
			if (add != null)
				foreach (GameObject go in add) {
					if (go == null || objectsInCombinedMesh.Contains(go)) continue;
					objectsInCombinedMesh.Add(go);
					if (disableSourceRenderers && go.renderer != null) go.renderer.enabled = false;
				}
			return true;
		}

		public void Apply() {
			if (resultSceneObject == null) resultSceneObject = new GameObject(name + "-mesh");
		}
	}
}
