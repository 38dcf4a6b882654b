/*
 * Holds the inspector settings for how a zone spawns its objects: the generation mode, the
 * weighted object list, spawn limits and chance, soilmap strength, height and slope ranges, and
 * placement options such as rotation, terrain snapping and position offsets. The two private
 * checks test whether generationType is Procedural or Position.
 */
using Prinelix.Editor;
using UnityEngine;

using Sirenix.OdinInspector;


public class ZoneObjects : SerializedMonoBehaviour
{

	#region Tools
	private bool CheckGenerationIsProcedural()
	{
		return generationType == ZoneGenerationType.Procedural;
	}

	private bool CheckGenerationIsManual()
	{
		return generationType == ZoneGenerationType.Position;
	}
	#endregion Tools
	#region General
	[Space, Header("GENERATION TYPE")]
	public ZoneGenerationType generationType;
	[Space, Header("OBJECTS")]
	[SerializeField] private ZoneObject[] _objects;
	public ZoneObject[] Objects
	{
		get
		{
			return _objects;
		}
	}
	#endregion General
	[Space, Header("TOOLS")]
	public bool occupyPoint = false;
	public int maxObjectCount;
	/// <summary>
	/// A percentage that the inspector limits to 0–100.
	/// </summary>
	[Range(0, 100)]
	public int spawnChance;
	[Name("Density"), Range(0, 64)]
	public int detailAmountFactor = 0;
	public bool spawnOnStartingIsland = true;


	[Space, Header("SOILMAP / ELEVATION")]
	[Name("Soilmap Min Strength")]
	public float minStrength = 0f;
	[Name("Soilmap Max Strength")]
	public float maxStrength = 1f;

	[Space, Header("HEIGHTS")]
	[Name("World Min Height")]
	[Range(-200.0f, 15.0f)]
	public float minHeight;
	[Name("World Max Height")]
	[Range(-200.0f, 15.0f)]
	public float maxHeight;

	[Space, Header("SLOPE")]
	[Range(1.0f, 90.0f)]
	public float maxSteepness;
	[Range(0.0f, 90.0f)]
	public float minSteepness;

	[Space, Header("PLACEMENT")]
	[Name("Random Rotation")]
	public bool randomFullRotation;
	[Name("Random Y Rotation")]
	public bool randomRotation;
	/// <summary>
	/// The inspector limits this to 0–1, and it defaults to the full value of 1.
	/// </summary>
	[Range(0.0f, 1.0f)]
	public float TerrainSnapBias = 1;
	[Name("Snap to Terrain")]
	public bool terrainSnap;
	public Vector3 manualPosition;
	public Vector3 offsetPosition;
	public Vector3 minPositionOffset;
	public Vector3 maxPositionOffset;
}
