/*
 * Maps a physics material name to one of six particle prefabs assigned on a scene instance, which
 * is found lazily.
 */
using UnityEngine;

public class ParticleUtiliity : MonoBehaviour
{
    private static ParticleUtiliity _Instance;
    public static ParticleUtiliity Instance
    {
        get
        {
            // The search runs on first use, or again if the cached instance was destroyed. It
            // yields null if the scene has none.
            if (!_Instance)
            {
                _Instance = FindObjectOfType<ParticleUtiliity>();
            }

            return _Instance;
        }
    }

    public GameObject LeafParticles;
    public GameObject WoodParticles;
    public GameObject RockParticles;
    public GameObject MetalParticles;
    public GameObject FleshParticles;
    public GameObject FeatherParticles;

    public static GameObject GetParticleFromMaterial(string name)
    {
        // The name is turned into a material category; any category not listed below returns null,
        // which CreateDamageParticle treats as no effect.
        PhysicMaterial mat = PhysicMaterialUtility.GetPhysicMaterialType(name);
        switch (mat)
        {
            case PhysicMaterial.LEAVES:
            {
                return Instance.LeafParticles;
            }
            case PhysicMaterial.WOOD:
            {
                return Instance.WoodParticles;
            }
            case PhysicMaterial.ROCK:
            {
                return Instance.RockParticles;
            }
            case PhysicMaterial.METAL:
            {
                return Instance.MetalParticles;
            }
            case PhysicMaterial.FLESH:
            {
                return Instance.FleshParticles;
            }
            case PhysicMaterial.FEATHERS:
            {
                return Instance.FeatherParticles;
            }
            default:
            {
                return null;
            }
        }
    }
}
