using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds the parallax layers from the ParallaxConfiguration beside it, one for each prefab list,
/// and starts their colour cycle. NumSplits, Scale and BackScrollSpeedIncrList are not used.
/// </summary>
public class ParallaxManager : MonoBehaviour
{
	[System.Serializable]
	public class LayerPrefabs
	{
		public List<GameObject> PrefabList = new List<GameObject>();
	}

	public static ParallaxManager Instance;

	public List<Color> ColorList = new List<Color>();
	public bool IsBeachOn;
	public List<LayerPrefabs> LayerPrefabList = new List<LayerPrefabs>();
	public List<ParallaxLayer> Layers = new List<ParallaxLayer>();

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		ParallaxConfiguration config = GetComponent<ParallaxConfiguration>();
		for (int i = 0; i < LayerPrefabList.Count; ++i)
		{
			GameObject layerObj = new GameObject("ParallaxLayer" + i);
			layerObj.transform.parent = transform;
			ParallaxLayer layer = layerObj.AddComponent<ParallaxLayer>();
			layer.CreateSegments(LayerPrefabList[i].PrefabList, config.NumSegments, config.Org.x, config.ScrollSpeed + config.ScrollSpeedIncr * i, config.BreakProbability[i]);
			// Moves the built layer, and its segments with it, to its height and depth.
			layerObj.transform.position = new Vector3(0.0f, config.Org.y + config.YIncr * i, config.Org.z + config.ZIncr * i);
			layer.StartCoroutine(layer.ChangeColor());
			Layers.Add(layer);
		}
	}
}
