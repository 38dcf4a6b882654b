/// <summary>
/// Maps material name strings to PhysicMaterial values, and those values to
/// PhysicMaterialPenetration outcomes. Matching is exact and case-sensitive, so any other string,
/// null included, gives NONE. NONE falls through to STICK, the same result as wood, flesh and
/// feathers. Rock and metal give BREAK, leaves give THROUGH, and Flesh_Break gives BREAK_DAMAGE.
/// The string constants hold the very names the switch matches, and the string overload chains both
/// lookups.
/// </summary>
public static class PhysicMaterialUtility
{
	public const string WOOD = "Wood";

	public const string ROCK = "Rock";

	public const string METAL = "Metal";

	public const string FLESH = "Flesh";

	public const string FLESH_BREAK = "Flesh_Break";

	public const string LEAVES = "Leaves";

	public const string FEATHERS = "Feathers";

	public static PhysicMaterial GetPhysicMaterialType(string name)
	{
		return name switch
		{
			"Wood" => PhysicMaterial.WOOD, 
			"Rock" => PhysicMaterial.ROCK, 
			"Metal" => PhysicMaterial.METAL, 
			"Flesh" => PhysicMaterial.FLESH, 
			"Flesh_Break" => PhysicMaterial.FLESH_BREAK, 
			"Leaves" => PhysicMaterial.LEAVES, 
			"Feathers" => PhysicMaterial.FEATHERS, 
			_ => PhysicMaterial.NONE, 
		};
	}

	public static PhysicMaterialPenetration GetPenetration(string name)
	{
		return GetPenetration(GetPhysicMaterialType(name));
	}

	public static PhysicMaterialPenetration GetPenetration(PhysicMaterial material)
	{
		switch (material)
		{
		case PhysicMaterial.WOOD:
			return PhysicMaterialPenetration.STICK;
		case PhysicMaterial.ROCK:
			return PhysicMaterialPenetration.BREAK;
		case PhysicMaterial.METAL:
			return PhysicMaterialPenetration.BREAK;
		case PhysicMaterial.FLESH:
			return PhysicMaterialPenetration.STICK;
		case PhysicMaterial.LEAVES:
			return PhysicMaterialPenetration.THROUGH;
		case PhysicMaterial.FEATHERS:
			return PhysicMaterialPenetration.STICK;
		case PhysicMaterial.FLESH_BREAK:
			return PhysicMaterialPenetration.BREAK_DAMAGE;
		default:
			return PhysicMaterialPenetration.STICK;
		}
	}
}
