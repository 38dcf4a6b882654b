/*
 * Serves as the networked creature that a hunting mission targets. When the entity attaches, the
 * creature's animator controller is bound to the replicated state so animation syncs. Incoming
 * damage first gives the attacker hunting experience and hunting damage multipliers, then goes
 * through the normal damage path. On destruction, the last player to damage it gets monster-kill
 * experience and a kill stat. Reset restores full health, and transform sync stays forced on.
 */
using MEC;
using Photon.Bolt;
using UnityEngine;
using Photon.Bolt.Utils;
using Prinelix.Utilities;
using Prinelix.Utilities.Rewired;
using Prinelix.Events;
using Prinelix.Obfuscated.Users;
using Prinelix.Language;
using Renmelia;
using Prinelix.Obfuscated.Achievements;
using UnityEngine.Events;
using UnityEngine.Analytics;

namespace Prinelix
{
    public class InteractiveObject_GOAL : InteractiveObject, IDisintegratable, IMultiplayerState<Photon.Bolt.IPiscus_CreatureState>
    {
        [HideInInspector]
        public UnityEvent Destroyed;
        [HideInInspector]
        public UnityEvent Resetted;
        [SerializeField]
        private Piscus_Creature _piscusCreature;

        public bool Disintegrating { get; set; }

        /// <summary>
        /// The state is fetched through GetMultiplayerState on every access, so the property holds
        /// no cached value.
        /// </summary>
        public Photon.Bolt.IPiscus_CreatureState MultiplayerState { get { return GetMultiplayerState <Photon.Bolt.IPiscus_CreatureState>(); } }

        public override bool IsValidPrefab
        {
            get
            {
                return true;
            }
        }

        public override bool IsMultiplayerEntity
        {
            get
            {
                return true;
            }
        }

        public override void Attached()
        {
            base.Attached();

            // Each link in the chain is checked, so a creature with no animation or animator
            // controller attaches without binding an animator.
            if (_piscusCreature && _piscusCreature.Animation && _piscusCreature.Animation.AnimatorController)
            {
                MultiplayerState.SetAnimator(_piscusCreature.Animation.AnimatorController);
            }
        }

        public void Reset()
        {
            // Health returns to its starting value, and subscribers of Resetted can then restore
            // anything else they own.
            HealthPoints = OriginalHealthPoints;
            Resetted.Raise();
        }

        public override void Damage(float damage, IBase damager)
        {
            IPickupable damagerPickupable = damager as IPickupable;

            BaseUtilities.DoPlayerDamageExperience_Hunting(damagerPickupable);
            // The damage is passed by ref, so the hunting multipliers change the amount that
            // OnDamaged receives.
            BaseUtilities.DoPlayerDamageMultipliers_Hunting(ref damage, damagerPickupable);

            OnDamaged(damage, damager);
        }

        public override void Destroy()
        {
            // Experience and stats go to LastPlayerIdToDamageThis, so the player who landed the
            // final hit gets the kill credit.
            EventManager.RaiseEvent(new ExperienceEvent(this.LastPlayerIdToDamageThis, PlayerSkills.Skills.HUNTING, PlayerSkills.ExpSource.MONSTER_KILL));
            EventManager.RaiseEvent(new AddStatsEvent(this.LastPlayerIdToDamageThis, new Stats { AnimalsKilled = 1 }));

            // Destroyed is raised before base.Destroy runs, so listeners see the object before its
            // base teardown.
            Destroyed.Raise();

            base.Destroy();

            this.transform.DestroyProjectilesInChildren();
        }

        //----------------------------------------------------

        protected override void SetTransformSyncInternal(bool enabled)
        {
            // The enabled argument is ignored and true is always passed, so no caller can turn
            // transform sync off through this override.
            base.SetTransformSyncInternal(true);
        }
    }
}
