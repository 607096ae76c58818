/*
 * Asset that maps a theme id to that theme's floor materials: plain floor, tunnel transition,
 * cross center and cross side. It also holds one tunnel floor material shared by all themes. Each
 * lookup uses the theme's own slot when one is set. When the id is out of range or that slot is
 * unset, it falls back to the matching slot of defaultFloor.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "FloorMaterialSelector", menuName = "PatternSystem/FloorMaterialSelector", order = 1)]
[System.Serializable]
public class FloorMaterialSelector : ScriptableObject
{
	[System.Serializable]
	public class ThemeFloorMaterials
	{
		public Material defaultMaterial;
		public Material transitionWithTunnelMaterial;
		public Material crossCenterMaterial;
		public Material crossSideMaterial;
	}

	[SerializeField]
	private Material tunnelFloorMaterial;
	[SerializeField]
	private ThemeFloorMaterials defaultFloor;
	[SerializeField]
	private ThemeFloorMaterials[] floorMaterialsByTheme;

	public Material GetMaterialForTheme(int themeId)
	{
		// The fallback is decided per slot. Theme 2 with only defaultMaterial set gets its own
		// floor here, but the default transition and cross materials from the other getters. Ids
		// such as -1 or Length fall back without indexing the array.
		if (themeId < 0 || themeId >= floorMaterialsByTheme.Length || floorMaterialsByTheme[themeId].defaultMaterial == null)
		{
			return defaultFloor.defaultMaterial;
		}
		return floorMaterialsByTheme[themeId].defaultMaterial;
	}

	/// <summary>
	/// The same material for every theme, with no fallback.
	/// </summary>
	public Material TunnelFloorMaterial
	{
		get { return tunnelFloorMaterial; }
	}

	public Material GetTransitionMaterialBetweenTunnelAndTheme(int themeId)
	{
		if (themeId < 0 || themeId >= floorMaterialsByTheme.Length || floorMaterialsByTheme[themeId].transitionWithTunnelMaterial == null)
		{
			return defaultFloor.transitionWithTunnelMaterial;
		}
		return floorMaterialsByTheme[themeId].transitionWithTunnelMaterial;
	}

	public Material GetCrossCenterMaterialForTheme(int themeId)
	{
		if (themeId < 0 || themeId >= floorMaterialsByTheme.Length || floorMaterialsByTheme[themeId].crossCenterMaterial == null)
		{
			return defaultFloor.crossCenterMaterial;
		}
		return floorMaterialsByTheme[themeId].crossCenterMaterial;
	}

	public Material GetCrossSideMaterialForTheme(int themeId)
	{
		if (themeId < 0 || themeId >= floorMaterialsByTheme.Length || floorMaterialsByTheme[themeId].crossSideMaterial == null)
		{
			return defaultFloor.crossSideMaterial;
		}
		return floorMaterialsByTheme[themeId].crossSideMaterial;
	}
}
