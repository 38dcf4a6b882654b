/*
 * Using the label maker on an object opens the player's labelmaker UI for that object. In
 * multiplayer it posts a notification instead and nothing opens.
 */
using Prinelix.UI;
using Renmelia;
using Prinelix;

public class InteractiveObject_LABELMAKER : InteractiveObject
{
    public override void UseOnObject(IBase obj)
    {
        if (Game.Mode.IsMultiplayer())
        {
            LocalizedNotification.Post(Owner, NotificationPriority.Immediate, 4, "LABELMAKER_NTF_BROKEN_DESC");
            return;
        }
        
        Owner.PlayerUI?.GetController<LabelmakerController>()?.Show(obj);
    }
}
