/*
 * Awards hunting and harvesting skill experience by raising an ExperienceEvent, and scales damage
 * by the skill multiplier of the player stored as the damager's PreviousOwnerId. The IPickupable
 * overloads return early when the damager is null or destroyed, then pass its PreviousOwnerId to
 * the id-based versions. Both multiplier entry points share one helper, which looks the player up
 * and applies a callback.
 */
using Prinelix.Events;
using System;
using UnityEngine;

namespace Prinelix
{
    public static class BaseUtilities
    {
        public static void DoPlayerDamageExperience_Hunting(int playerId)
        {
            // Experience is fixed by the source kind, not by the damage dealt.
            EventManager.RaiseEvent(new ExperienceEvent(playerId, PlayerSkills.Skills.HUNTING, PlayerSkills.ExpSource.ANIMAL_HIT));
        }

        /// <summary>
        /// Extension form, so a null or destroyed damager raises no hunting event at all.
        /// </summary>
        public static void DoPlayerDamageExperience_Hunting(this IPickupable damager)
        {
            if (damager.IsNullOrDestroyed())
            {
                return;
            }

            DoPlayerDamageExperience_Hunting(damager.PreviousOwnerId);
        }

        public static void DoPlayerDamageExperience_Harvesting(float exp, int playerId)
        {
            // Only half of the given value is awarded. For example, 10 gives 5.
            EventManager.RaiseEvent(new ExperienceEvent(playerId, PlayerSkills.Skills.HARVESTING, exp * 0.5f));
        }

        public static void DoPlayerDamageExperience_Harvesting(float exp, IPickupable damager)
        {
            if (damager.IsNullOrDestroyed())
            {
                return;
            }

            DoPlayerDamageExperience_Harvesting(exp, damager.PreviousOwnerId);
        }

        /// <summary>
        /// Damage is scaled by the skill multiplier of the player who last owned the damager. It
        /// stays unchanged when no such player is found.
        /// </summary>
        public static void DoPlayerDamageMultipliers_Hunting(ref float damage, IPickupable damager)
        {
            DoPlayerDamageMultipliers(ref damage, damager, DoHuntingMultiplier);
        }

        public static void DoPlayerDamageMultipliers_Harvesting(ref float damage, IPickupable damager)
        {
            DoPlayerDamageMultipliers(ref damage, damager, DoHarvestingMultiplier);
        }

        /// <summary>
        /// The callback's return value replaces damage through the ref parameter. A null callback
        /// also leaves damage untouched.
        /// </summary>
        private static void DoPlayerDamageMultipliers(ref float damage, IPickupable damager, Func<float, IPlayer, float> callback)
        {
            if (damager.IsNullOrDestroyed() || callback == null)
            {
                return;
            }

            // The lookup runs on every call, so the multiplier follows whichever player id is
            // stored at the moment of the hit.
            IPlayer player = PlayerUtilities.GetPlayerFromId(damager.PreviousOwnerId);

            if (!player.IsNullOrDestroyed())
            {
                damage = callback(damage, player);
            }
        }

        private static float DoHuntingMultiplier(float damage, IPlayer player)
        {
            // Example: 20 damage with a HuntingMultiplier of 1.5 becomes 30.
            return (damage * player.PlayerSkills.HuntingMultiplier);
        }

        private static float DoHarvestingMultiplier(float damage, IPlayer player)
        {
            return (damage * player.PlayerSkills.HarvestingMultiplier);
        }
    }
}
