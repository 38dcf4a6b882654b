/*
 * Implements a consumable medical item whose durability counts its remaining doses.
 * ValidatePrimary picks one treatment by crafting type and reports success only when the owner's
 * status effect call succeeds. Use then spends one dose and, at zero, either marks the item empty
 * or destroys it. Destroy can spawn a refund prefab on the non-client side and hand it to the
 * former owner, locally and, in multiplayer, on receiving peers through a replicated message.
 */
using UnityEngine;

using Prinelix;
using Prinelix.Crafting;
using Prinelix.Utilities;
using Renmelia;

public class InteractiveObject_MEDICAL : ConstructionObject
{
    [SerializeField]
    [PrefabIdPicker]
    private uint _refundPrefabId;

    public override float GetHealthRange()
    {
        // The health display range is the starting dose count, so a full item shows
        // OriginalDurabilityPoints out of that same number.
        return OriginalDurabilityPoints;
    }
    public override string GetHealthTerm()
    {
        // The plural label is used only above one dose; one or zero doses use the singular label.
        return DurabilityPoints > 1 ? "ITEM_DISPLAY_HEALTH_DOSES_LABEL" : 
                                      "ITEM_DISPLAY_HEALTH_DOSE_LABEL";
    }

    public override bool ValidatePrimary(IBase obj)
    {
        // Stays false for any crafting type not handled below, so such items never count as a
        // successful use.
        var result = false;
        if (CraftingType.InteractiveType == InteractiveType.MEDICAL_BANDAGE ||
            CraftingType.InteractiveType == InteractiveType.MEDICAL_GAUZE)
        {
            // The 200 health is granted only if a bleeding effect was actually removed.
            result = Owner.Statistics.RemoveStatusEffect(StatusEffect.BLEEDING);
            if (result)
            {
                Owner.Statistics.AddHealth(200);
            }
        }
        else if (CraftingType.InteractiveType == InteractiveType.MEDICAL_ANTIDOTE)
        {
            result = Owner.Statistics.RemoveStatusEffect(StatusEffect.POISON);
        }
        else if (CraftingType.InteractiveType == InteractiveType.MEDICAL_ALOE_SALVE ||
                 CraftingType.InteractiveType == InteractiveType.MEDICAL_SUNSCREEN)
        {
            // The sunburn exposure reset and sunstroke removal happen only when sunblock was
            // applied.
            result = Owner.Statistics.ApplyStatusEffect(StatusEffect.SUNBLOCK);
            if (result)
            {
                var sunburn = Owner.Statistics.GetPlayerEffect<Sunburn>();
                if (sunburn != null)
                {
                    sunburn.ResetExposure();
                }
                Owner.Statistics.RemoveStatusEffect(StatusEffect.SUNSTROKE);
            } 
        }
        else if (CraftingType.InteractiveType == InteractiveType.MEDICAL_SPLINT)
        {
            result = Owner.Statistics.ApplyStatusEffect(StatusEffect.SPLINT);
            if (result)
            {
                Owner.Statistics.RemoveStatusEffect(StatusEffect.BROKEN_BONES);
            }
            
        }
        else if(CraftingType.InteractiveType == InteractiveType.MEDICAL_BREATH_BOOST)
        {
            result = Owner.Statistics.ApplyStatusEffect(StatusEffect.BOOST_BREATH);
        }
        else if (CraftingType.InteractiveType == InteractiveType.MEDICAL_REPELLENT)
        {
            result = Owner.Statistics.ApplyStatusEffect(StatusEffect.SHARK_REPELLENT);
            if (result)
            {
                Owner.Statistics.RemoveStatusEffect(StatusEffect.POISON);
            }
        }

        return result;
    }

    public override void Use()
    {
        base.Use();
        // Example: with 3 doses, the third use reaches 0 and triggers the empty handling below.
        DurabilityPoints--;

        if (DurabilityPoints <= 0)
        {
            if (!DestroyOnEmpty)
            {
                // Clamped to 0 so the dose count never shows negative; AddOrIgnore keeps the empty
                // prefix from being added twice.
                DurabilityPoints = 0;
                CanUse = false;
                CanUseOnObjects = false;
                DisplayNamePrefixes.AddOrIgnore("ITEM_DISPLAY_NAME_PREFIX_EMPTY");
            } else
            {
                Destroy();
            }
        }
    }

    public override void Destroy()
    {
        // Owner is read before base.Destroy runs, and this captured value is the one that receives
        // the refund.
        IPlayer owner = Owner;
        base.Destroy();
        // No refund is made when no prefab id is set or on a client, so only the non-client side
        // spawns it.
        if (_refundPrefabId == 0 || Game.Mode.IsClient())
        {
            return;
        }
        IPickupable refund = (IPickupable) MultiplayerMng.Instantiate<SaveablePrefab>(_refundPrefabId, MiniGuid.New(), null);
        ReplicatedPickupEmptyRefund(owner, refund);
    }

    private static void PickupEmptyRefund(IPlayer player, IPickupable refund)
    {
        var food = refund as InteractiveObject_FOOD;
        if (food != null)
        {
            // Food refunds are handed over with zero servings, so a food refund arrives with
            // nothing left to eat.
            food.Servings = 0;
        }
        player.Holder.Pickup(refund, false);
    }

    /// <summary>
    /// A network message that repeats the refund pickup on receiving peers with the replicated
    /// player and item.
    /// </summary>
    private class ReplicatePickupEmptyRefund : I_MultiplayerMessage
    {
        [I_Replicate]
        public IPickupable Refund;

        [Replicate]
        public IPlayer Player;

        public override void OnPeer()
        {
            PickupEmptyRefund(Player, Refund);
        }
    }

    private static void ReplicatedPickupEmptyRefund(IPlayer player, IPickupable refund)
    {
        // The pickup runs locally first; the message is posted only in multiplayer, so single
        // player sends nothing.
        PickupEmptyRefund(player, refund);
        if (Game.Mode.IsMultiplayer())
        {
            new ReplicatePickupEmptyRefund { Player = player, Refund = refund }.Post();
        }
    }
}
