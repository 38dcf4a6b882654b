// The game's door action: swings a door's hinged parts open or shut; SetDoorState (beside it) ends the action.
using UnityEngine;

namespace Prinelix
{
    public static partial class IDoorMixins
    {
        /// <summary>
        /// Starts opening a closed door or closing an open one. Each hinged part turns over its own
        /// duration and ease (opening: 0 to its range of motion; closing: back to 0) and, while it
        /// moves, lies on the ignore-raycast layer so the player cannot interact with it; when the
        /// last part stops, SetDoorState flips the open state. A call while the door moves does
        /// nothing.
        /// </summary>
        public static void Open(this IDoor door)
        {
            if (door.IsOpening)
                return;

            door.IsOpening = true;
            bool opening = !door.IsOpened;
            Door[] parts = door.Doors;
            if (parts == null || parts.Length == 0)
            {
                door.SetDoorState();
                return;
            }

            int moving = parts.Length;
            for (int i = 0; i < parts.Length; i++)
            {
                Door part = parts[i];
                part.gameObject.layer = Layers.IGNORE_RAYCAST;
                float from = opening ? 0f : part.RangeOfMotion;
                float to = opening ? part.RangeOfMotion : 0f;
                LeanTween.value(part.gameObject, from, to, opening ? part.OpeningDuration : part.ClosingDuration)
                    .setEase(opening ? part.OpeningEaseType : part.ClosingEaseType)
                    .setOnUpdate(part.RotateDoor)
                    .setOnComplete(() =>
                    {
                        moving--;
                        if (moving == 0)
                            door.SetDoorState();
                    });
            }
        }
    }
}
