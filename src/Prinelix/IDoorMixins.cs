/*
 * Finishes a door movement. Only while IsOpening is set does it flip IsOpened, clear IsOpening and
 * copy the door object's layer onto each part in Doors; otherwise it does nothing.
 */
using UnityEngine;

namespace Prinelix
{
    public static partial class IDoorMixins
    {
        public static void SetDoorState(this IDoor door)
        {
            if (door.IsOpening)
            {
                door.IsOpened = !door.IsOpened;
                door.IsOpening = false;

                for (int i = 0; i < door.Doors.Length; i++)
                {
                    door.Doors[i].gameObject.layer = door.gameObject.layer;
                }
            }
        }
    }
}
