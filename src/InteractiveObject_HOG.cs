/*
 * Handles damage and death for a hog, following the same pattern as the other hunted animals.
 * Damage from a pickupable item grants hunting experience and applies multipliers, the master
 * notifies the Hog component, and then the base class applies the damage. Destroy runs once: it
 * raises experience and kill-stat events, kills the hog, and on the master spawns a ragdoll before
 * a LATE network destroy. No gib is created.
 */
using Prinelix;
using Prinelix.Events;
using Prinelix.Fish;
using Prinelix.Obfuscated.Users;
using Prinelix.Utilities;
using Renmelia;
using UnityEngine;

public class InteractiveObject_HOG : InteractiveObject_ANIMAL
{
    [PREFAB_PROCESSOR_GetComponent]
    [SerializeField]
    private Hog _hog;

    [SerializeField]
    private InteractiveObject_RAGDOLL _ragdollPrefab;

    [SerializeField]
    private GameObject _gib;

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
            _hog.TakeDamage();
        }

        base.Damage(damage, damager);
    }

    public override void Destroy()
    {
        if (_destroyed)
        {
            return;
        }

        // Set before anything else, so a reentrant call during the steps below returns
        // immediately.
        _destroyed = true;
        EventManager.RaiseEvent(new ExperienceEvent(LastPlayerIdToDamageThis, PlayerSkills.Skills.HUNTING, PlayerSkills.ExpSource.SHARK_KILL));
        EventManager.RaiseEvent(new AddStatsEvent(LastPlayerIdToDamageThis, new Stats
        {
            AnimalsKilled = 1
        }));

        _hog.Kill();

        if (Game.Mode.IsMaster())
        {
            CreateRagdoll();
        }

        MultiplayerMng.Destroy(this, DestroyDelay.LATE);
    }
    
    /// <summary>
    /// The ragdoll is spawned without a position, so it is first moved onto the hog; then this
    /// hog's pose and any projectiles stuck in it are replicated onto it.
    /// </summary>
    public void CreateRagdoll()
    {
        InteractiveObject_RAGDOLL ragdoll = MultiplayerMng.Instantiate<InteractiveObject_RAGDOLL>(_ragdollPrefab.PrefabId, MiniGuid.New(), null);    
        ragdoll.transform.position = transform.position;
        this.ReplicatedCopyTransformsTo(ragdoll, false);
        this.ReplicatedCopyProjectilesTo(ragdoll);
    }
}
