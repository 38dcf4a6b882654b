/*
 * An air tank item. While the owner is underwater and not floating, each use refills oxygen and
 * costs one durability point; at zero durability the tank is marked empty and can no longer be
 * used.
 */
using Prinelix.UI;
using Prinelix;

public class InteractiveObject_AIRTANK : InteractiveObject
{
    public override bool ValidatePrimary(IBase obj)
    {
        return DurabilityPoints > 0f
               && Owner.Statistics.Oxygen < Owner.Statistics.MaxOxygen
               && Owner.Movement.InWater
               && !Owner.Movement.isFloating;
    }
    
    public override void Use()
    {
        DurabilityPoints--;
        
        if (DurabilityPoints <= 0f)
        {
            DurabilityPoints = 0f;
            CanUse = false;
            DisplayNamePrefixes.AddOrIgnore("ITEM_DISPLAY_NAME_PREFIX_EMPTY", -1);
        }
        
        // The full maximum is passed as the amount, whatever the current oxygen level.
        Owner.Statistics.AddOxygen(Owner.Statistics.MaxOxygen);
        
        base.Use();
    }
}
