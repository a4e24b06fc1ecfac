/*
 * Pressing the GUI button gives the target's texture baker new atlas results and a new Diffuse
 * material, times only the atlas build, then clears the mesh baker and refills it with the texture
 * baker's objects using those results.
 */
using UnityEngine;
using DigitalOpus.MB.Core;

public class BakeTexturesAtRuntime : MonoBehaviour {
	public GameObject target;
	private float elapsedTime;
	
	void OnGUI()
	{
		GUILayout.Label("Time to bake textures: " + elapsedTime);
		if (GUILayout.Button("Combine textures & build combined mesh"))
		{
			// The target must carry both bakers; otherwise GetComponent returns null and the calls
			// below throw.
			MB2_MeshBaker mb = target.GetComponent<MB2_MeshBaker>();
			MB2_TextureBaker tb = target.GetComponent<MB2_TextureBaker>();
			tb.textureBakeResults = ScriptableObject.CreateInstance<MB2_TextureBakeResults>();
			tb.resultMaterial = new Material(Shader.Find("Diffuse"));
			float startTime = Time.realtimeSinceStartup;
			tb.CreateAtlases();
			// The time covers only CreateAtlases, not the mesh rebuild, and shows on the next
			// OnGUI pass.
			elapsedTime = Time.realtimeSinceStartup - startTime;
			mb.ClearMesh();
			mb.textureBakeResults = tb.textureBakeResults;
			mb.AddDeleteGameObjects(tb.GetObjectsToCombine().ToArray(),null,true,false);
			mb.Apply();
		}
	}
}
