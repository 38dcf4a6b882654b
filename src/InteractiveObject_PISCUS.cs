/*
 * Wraps a creature as a damageable interactive object that mirrors its transform and animator into
 * multiplayer state. Hunting damage is scaled and forwarded to the creature. On destruction it
 * raises experience and kill-stat events for the last player to damage it, then, off the client,
 * replaces itself with a carcass ragdoll that inherits its pose and embedded projectiles.
 */
using System;
using Photon.Bolt;
using UnityEngine;
using Prinelix;
using Prinelix.Serialization.Json;
using Prinelix.Obfuscated.Users;
using Prinelix.Events;
using Prinelix.Utilities;
using Renmelia;
using Object = UnityEngine.Object;

public class InteractiveObject_PISCUS : InteractiveObject, IMultiplayerState<IPiscus_CreatureState>
{
    [Prinelix.PREFAB_PROCESSOR_GetComponent]
    [SerializeField]
    private Piscus_Creature _piscusCreature;

    [SerializeField]
    private InteractiveObject_RAGDOLL _piscusCarcass;

    private bool _destroyed;
    
    public IPiscus_CreatureState MultiplayerState => GetMultiplayerState<IPiscus_CreatureState>();

    public override void Attached()
    {
        base.Attached();
        MultiplayerState.SetTransforms(MultiplayerState.Transform, transform);
        // The animator is bound only when the creature, its animation and its controller all
        // exist.
        if (_piscusCreature && _piscusCreature.Animation && _piscusCreature.Animation.AnimatorController)
        {
            MultiplayerState.SetAnimator(_piscusCreature.Animation.AnimatorController);
        }
    }
    
    public override void Damage(float damage, IBase damager)
    {
        IPickupable pickupableDamager = damager as IPickupable;
        if (!pickupableDamager.IsNullOrDestroyed())
        {
            BaseUtilities.DoPlayerDamageExperience_Hunting(pickupableDamager);
            // Damage is passed by ref, so the multiplied value is what both base.Damage and the
            // creature receive.
            BaseUtilities.DoPlayerDamageMultipliers_Hunting(ref damage, pickupableDamager);
        }

        base.Damage(damage, damager);
        _piscusCreature.ApplyDamage(damage);
    }

    public override void OnCustomMapLoaded()
    {
        base.OnCustomMapLoaded();
        _piscusCreature.Setup_Position();
    }

    public override void Load(JObject data)
    {
        base.Load(data);

        // The creature position is set up again after loading, just as it is after a custom map
        // loads.
        _piscusCreature.Setup_Position();
    }

    public override void Destroy()
    {
        // This guard makes Destroy run once; later calls return before raising the events a second
        // time.
        if (_destroyed)
        {
            return;
        }

        _destroyed = true;

        EventManager.RaiseEvent(new ExperienceEvent(LastPlayerIdToDamageThis, Prinelix.PlayerSkills.Skills.HUNTING, Prinelix.PlayerSkills.ExpSource.SHARK_KILL));
        EventManager.RaiseEvent(new AddStatsEvent(LastPlayerIdToDamageThis, new Stats { AnimalsKilled = 1 }));

        // The events are raised on clients too; only the non-client side spawns the carcass and
        // removes this object.
        if (Game.Mode.IsClient())
        {
            return;
        }

        CreateRagdoll();

        MultiplayerMng.Destroy(this, DestroyDelay.LATE);
    }

    private void CreateRagdoll()
    {
        // The carcass is spawned from the prefab id of the serialized carcass reference under a
        // new id, then placed at this object's position.
        InteractiveObject_RAGDOLL carcass = MultiplayerMng.Instantiate<InteractiveObject_RAGDOLL>(_piscusCarcass.GetComponent<SaveablePrefab>().PrefabId, MiniGuid.New(), null);
        carcass.transform.position = this.transform.position;
        this.ReplicatedCopyTransformsTo(carcass);
        this.ReplicatedCopyProjectilesTo(carcass);
    }
}
