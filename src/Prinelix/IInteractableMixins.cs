/*
 * Starts an interaction through a coroutine, but only when the interactable is alive. With a live
 * interactee it calls InteractWithObject, otherwise Interact. The enumerator has no wait before
 * yield break, so all of its work happens in its first step.
 */
using System.Collections;

namespace Prinelix
{
    public static class IInteractableMixins
    {
        public static void Interact_(this IInteractable interactable, IPlayer player, IBase interactee = null)
        {
            if (interactable.IsNullOrDestroyed())
            {
                return;
            }

            CoroutineHelper.StartCoroutine(Interact_Sequence(interactable, player, interactee));
        }

        private static IEnumerator Interact_Sequence(IInteractable interactable, IPlayer player, IBase interactee = null)
        {
            bool performedAction;

            if (interactee.IsNullOrDestroyed())
            {
                performedAction = interactable.Interact(player);
            }
            else
            {
                performedAction = interactable.InteractWithObject(player, interactee);
            }

            yield break;
        }
    }
}
