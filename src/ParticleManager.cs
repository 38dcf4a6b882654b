/*
 * Spawns and recycles pooled particle effects. CreateDamageParticle places an effect at the
 * player's last raycast hit, facing the player, picked from the hit collider's physics material.
 * The CreateParticle overloads take a prefab from the pool, re-enable its renderer, reset it and
 * play it. DestroyParticle undoes that and returns the object to the pool. Awake publishes the
 * trail container through a static field.
 */
using UnityEngine;

using Prinelix;

public class ParticleManager : Singleton<ParticleManager>
{
    public static Transform TRAIL_CONTAINER;

    [SerializeField]
    private Transform _trailContainer;

    public GameObject PARTICLE_COOKING_SMOKE;
    public GameObject PARTICLE_FOOD_SPOIL;

    private void Awake()
    {
        // The static field stays null until this instance's Awake runs.
        TRAIL_CONTAINER = _trailContainer;
    }

    public static void CreateDamageParticle(IPlayer player)
    {
        RaycastHit cast = player.GameInput.Raycaster.LastHitInfo;
        Vector3 pos = cast.point;
        // Looking from the hit point toward the player turns the effect back toward the viewer.
        Quaternion rotation = Quaternion.LookRotation(player.transform.position - pos);

        // A collider with no shared material passes a null name, and an unmatched material gives
        // no effect.
        GameObject particlePrefab = ParticleUtiliity.GetParticleFromMaterial(cast.collider.sharedMaterial?.name);
        if (particlePrefab != null)
        {
            ParticleSystem sys = ObjectPoolManager.CreatePooled(particlePrefab, pos, rotation).GetComponent<ParticleSystem>();
            if (sys)
            {
                // Pooled objects may come back hidden and holding old particles from
                // DestroyParticle. Re-enabling, rewinding and clearing (children included) before
                // Play gives a fresh burst.
                sys.GetComponent<Renderer>().enabled = true;
                sys.time = 0f;
                sys.Clear(true);
                sys.Play(true);
            }
        }
    }

    /// <summary>
    /// rotation is in Euler degrees and defaults to none.
    /// </summary>
    public static GameObject CreateParticle(GameObject particle, Vector3 position, Vector3 rotation = default(Vector3))
    {
        if (!particle)
        {
            return null;
        }

        GameObject go = ObjectPoolManager.CreatePooled(particle, position, Quaternion.Euler(rotation));
        ParticleSystem sys = go.GetComponent<ParticleSystem>();
        if (sys)
        {
            sys.GetComponent<Renderer>().enabled = true;
            sys.time = 0f;
            sys.Clear(true);
            sys.Play(true);
        }

        return go;
    }

    public static GameObject CreateParticle(GameObject particle, Transform parent)
    {
        if (!particle)
        {
            return null;
        }

        // Spawned with identity rotation and then parented. Assigning parent keeps the world pose,
        // so the effect does not inherit the parent's rotation.
        GameObject go = ObjectPoolManager.CreatePooled(particle, parent.position, Quaternion.identity);
        go.transform.parent = parent;

        ParticleSystem sys = go.GetComponent<ParticleSystem>();
        if (sys)
        {
            sys.GetComponent<Renderer>().enabled = true;
            sys.time = 0f;
            sys.Clear(true);
            sys.Play(true);
        }

        return go;
    }

    public static void DestroyParticle(GameObject particle)
    {
        if (!particle)
        {
            return;
        }

        ParticleSystem sys = particle.GetComponent<ParticleSystem>();
        if (sys)
        {
            // Stopping, clearing and hiding here is the reverse of the CreateParticle setup, so
            // the pooled object rests idle.
            sys.Stop();
            sys.time = 0f;
            sys.Clear(true);
            sys.GetComponent<Renderer>().enabled = false;
        }

        ObjectPoolManager.DestroyPooled(particle);
    }
}
