using UnityEngine;

///Root for Elixir's prefab that stores and manages non-world data.
public class LWorldData : MonoBehaviour {
	public string[] sfx;
	public float[] floats;

	public string save_path = "Assets/Prefabs/Elixir/WorldData.prefab";
}
