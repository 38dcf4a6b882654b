/*
 * Handles damage and death for a giant crab that is hunted like other animals. When a pickupable
 * item deals damage, it first grants hunting experience and applies hunting damage multipliers. On
 * the master, the GiantCrab component is then told it was hit, and only after that does the base
 * class apply the damage. Destroy runs once: it credits the last player who dealt damage, kills
 * the crab, spawns a networked ragdoll on the master and a local gib wherever it runs, then
 * schedules network destruction.
 */
using Prinelix;
using Prinelix.BIOMES;
using Prinelix.Events;
using Prinelix.Obfuscated.Users;
using Prinelix.Simulation;
using Prinelix.Terrain;
using Prinelix.Utilities;
using Renmelia;
using UnityEngine;

public class InteractiveObject_GIANTCRAB : InteractiveObject_ANIMAL
{
    [PREFAB_PROCESSOR_GetComponent]
    [SerializeField]
    private GiantCrab _giantCrab;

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
            // Damage is passed by ref, so base.Damage receives the multiplied value.
            BaseUtilities.DoPlayerDamageMultipliers_Hunting(ref damage, pickupable);
        }

        if (Game.Mode.IsMaster())
        {
            _giantCrab.TakeDamage();
        }

        base.Damage(damage, damager);
    }

    public override void Destroy()
    {
        // Guards against repeated calls, so the events, ragdoll and gib happen at most once per
        // object.
        if (_destroyed)
        {
            return;
        }

        _destroyed = true;
        EventManager.RaiseEvent(new ExperienceEvent(LastPlayerIdToDamageThis, PlayerSkills.Skills.HUNTING, PlayerSkills.ExpSource.SHARK_KILL));
        EventManager.RaiseEvent(new AddStatsEvent(LastPlayerIdToDamageThis, new Stats
        {
            AnimalsKilled = 1
        }));
        
        _giantCrab.Kill();

        if (Game.Mode.IsMaster())
        {
            CreateRagdoll();
        }

        CreateGibs();

        MultiplayerMng.Destroy(this, DestroyDelay.SAFE);
    }

    private void CreateRagdoll()
    {
        // The ragdoll is placed 0.5 units above the crab's position and keeps its rotation, under
        // a fresh MiniGuid.
        MultiplayerMng.Instantiate<InteractiveObject_RAGDOLL>(_ragdollPrefab.PrefabId, transform.position + Vector3.up * 0.5f, transform.rotation, MiniGuid.New(), null);
    }

    private void CreateGibs()
    {
        // Unity's Instantiate is used here rather than MultiplayerMng, so the gib exists only on
        // the peer that runs Destroy.
        Instantiate(_gib, transform.position, transform.rotation);
    }
}
