/*
 * Hoe construction object: while it is held, its owner's crafter is put into the hoe-holding
 * state, and it goes back to the default state when released.
 */
using Prinelix.DataStructures;
using UnityEngine;
using Prinelix.Crafting;
using Crafting = Prinelix.Crafting;

public class Constructable_HOE : ConstructionObject
{
  public override void Hold(bool holding)
  {
    Owner.Crafter.State = (holding) ? Crafting.CrafterState.HOLD_HOE : Crafting.CrafterState.DEFAULT;
    base.Hold(holding);
  }
}
