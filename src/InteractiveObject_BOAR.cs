/*
 * Boar interactive object. Damage from pickupable items grants hunting experience and applies
 * hunting multipliers, then the boar reacts and base damage runs. Destroy runs once: it awards
 * experience and a kill stat, kills the boar, has the master spawn a ragdoll, and schedules the
 * networked destroy.
 */
using Prinelix;
using Prinelix.Obfuscated.Users;
using static Prinelix.PlayerSkills;
using Skills = Prinelix.PlayerSkills.Skills;
using Prinelix.Events;
using Prinelix.Utilities;
using Renmelia;
using UnityEngine;

public class InteractiveObject_BOAR : InteractiveObject_ANIMAL
{
    [PREFAB_PROCESSOR_GetComponent]
    [SerializeField]
    private Boar _boar;

    [SerializeField]
    private InteractiveObject _ragdoll;

    private bool _destroyed;

    public override void Damage(float damage, IBase damager)
    {
        // Damagers that are not pickupable leave this null and skip the hunting adjustments.
        // Damage is passed by ref, so any multiplier changes the amount handed to the base.
        IPickupable pickupable = damager as IPickupable;
        if (!pickupable.IsNullOrDestroyed())
        {
            BaseUtilities.DoPlayerDamageExperience_Hunting(pickupable);
            BaseUtilities.DoPlayerDamageMultipliers_Hunting(ref damage, pickupable);
        }

        _boar.TakeDamage();
        base.Damage(damage, damager);
    }

    public override void Destroy()
    {
        // The flag turns repeat calls into no-ops, so rewards and the ragdoll happen once.
        if (_destroyed)
        {
            return;
        }
        _destroyed = true;

        EventManager.RaiseEvent(new ExperienceEvent(LastPlayerIdToDamageThis, Skills.HUNTING, ExpSource.SMALL_KILL));
        EventManager.RaiseEvent<AddStatsEvent>(new AddStatsEvent(LastPlayerIdToDamageThis, new Stats { AnimalsKilled = 1 }));
        _boar.Kill();

        // Only the master spawns the ragdoll, so a single networked copy is created.
        if (Game.Mode.IsMaster())
        {
            CreateRagdoll();
        }

        MultiplayerMng.Destroy(this, DestroyDelay.LATE);
    }

    public void CreateRagdoll()
    {
        // The new instance gets a fresh id. Its position is set before the transform and
        // projectile state are copied over from this object.
        InteractiveObject_RAGDOLL ragdoll = MultiplayerMng.Instantiate<InteractiveObject_RAGDOLL>(_ragdoll.PrefabId, MiniGuid.New(), null);
        ragdoll.transform.position = transform.position;
        this.ReplicatedCopyTransformsTo(ragdoll, false);
        this.ReplicatedCopyProjectilesTo(ragdoll);
    }
}
