using UnityEngine;

/// <summary>
/// One look of the road, switched inside a tunnel. tilePrefabs holds a mesh per
/// RoadCell.cellType (by its number); a missing one gives a blank placeholder.
/// </summary>
[System.Serializable]
public class RoadTheme {
	public int themeIndex;
	public string themeName = string.Empty;
	public bool needShowFloor;
	public GameObject[] tilePrefabs = new GameObject[0];

	public GameObject getTilePrefab(RoadCell.cellType type) {
		int i = (int)type;
		return i < tilePrefabs.Length ? tilePrefabs[i] : null;
	}
}
