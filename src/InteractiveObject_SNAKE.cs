/*
 * Handles damage, death and load for a snake. Damage works as for the other hunted animals:
 * experience and multipliers for pickupable damagers, then a TakeDamage notice on the master, then
 * the base damage. Destroy runs once and awards SMALL_KILL hunting experience, not the kill source
 * used by the larger animals. Unlike those animals, it does not call a Kill method on its
 * component before the master spawns the ragdoll and the object is destroyed with LATE delay. Load
 * caps loaded health at 40.
 */
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Events;
using Prinelix.Obfuscated.Users;
using Prinelix.Simulation;
using Prinelix.Utilities;
using Renmelia;
using UnityEngine;

public class InteractiveObject_SNAKE : InteractiveObject_ANIMAL
{
    [PREFAB_PROCESSOR_GetComponent]
    [SerializeField]
    private Snake _snake;

    [SerializeField]
    private InteractiveObject_RAGDOLL _ragdollPrefab;
    
    private bool _destroyed;

    public override void Damage(float damage, IBase damager)
    {
        IPickupable pickupable = damager as IPickupable;
        if (!pickupable.IsNullOrDestroyed())
        {
            pickupable.DoPlayerDamageExperience_Hunting();
            BaseUtilities.DoPlayerDamageMultipliers_Hunting(ref damage, pickupable);
        }

        if (Game.Mode.IsMaster())
        {
            _snake.TakeDamage();
        }

        base.Damage(damage, damager);
    }

    public override void Destroy()
    {
        if (_destroyed)
        {
            return;
        }

        _destroyed = true;
        EventManager.RaiseEvent(new ExperienceEvent(LastPlayerIdToDamageThis, PlayerSkills.Skills.HUNTING, PlayerSkills.ExpSource.SMALL_KILL));
        EventManager.RaiseEvent(new AddStatsEvent(LastPlayerIdToDamageThis, new Stats {
            AnimalsKilled = 1
        }));

        if (Game.Mode.IsMaster())
        {
            CreateRagdoll();
        }

        MultiplayerMng.Destroy(this, DestroyDelay.LATE);
    }

    private void CreateRagdoll()
    {
        InteractiveObject_RAGDOLL ragdoll = MultiplayerMng.Instantiate<InteractiveObject_RAGDOLL>(_ragdollPrefab.PrefabId, MiniGuid.New(), null);    
        ragdoll.transform.position = transform.position;
        // Passes true here, where the hog passes false.
        this.ReplicatedCopyTransformsTo(ragdoll, true);
        this.ReplicatedCopyProjectilesTo(ragdoll);
    }

    /// <summary>
    /// Sets the destination's world position and rotation from the source. Then, for each direct
    /// child of the destination, it looks up a transform with the same name under this object's own
    /// transform and recurses on that pair. Children with no match are skipped, along with their
    /// whole subtree.
    /// </summary>
    private void CopyTransformsRecurse(Transform source, Transform destination)
    {
        destination.position = source.position;
        destination.rotation = source.rotation;
        foreach (Transform t in destination)
        {
            Transform child = transform.FindInChildren(t.name);
            if (child)
            {
                CopyTransformsRecurse(child, t);
            }
        }
    }
    
    /// <summary>
    /// Takes every ProjectileObject under this object, inactive ones included, and looks in the
    /// destination for a transform named like the projectile's current parent. On a match, the
    /// projectile is detached, given that transform as its TransformParent, re-parented through
    /// Parent(), and its movement is attached to owner. Unmatched projectiles stay where they are.
    /// </summary>
    public void CopyProjectiles(Transform source, Transform destination, BaseObject owner)
    {
        foreach (ProjectileObject projectile in transform.GetComponentsInChildren<ProjectileObject>(true))
        {
            Transform to = destination.FindInChildren(projectile.transform.parent.name);
            if (to != null)
            {
                projectile.transform.parent = null;
                projectile.TransformParent = to;
                projectile.Parent();
                projectile.ProjectileMovement.AttachedBase = owner;
            }
        }
    }

    public override void Load(Prinelix.Serialization.Json.JObject data)
    {
        base.Load(data);

        // Health loaded above 40 is clamped. For example, a saved 55 becomes 40 for both current
        // and original health. Values of 40 or less keep whatever OriginalHealthPoints was loaded.
        if (HealthPoints > 40)
        {
            HealthPoints = 40;
            OriginalHealthPoints = 40;
        }
    }
}
