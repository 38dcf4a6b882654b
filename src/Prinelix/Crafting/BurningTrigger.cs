/*
 * Feeds a campfire's cooking list from trigger contacts. Objects with a Cooking component that
 * enter the trigger are offered to the fire with their food's previous owner id, and objects that
 * leave are removed. While a level is loading, contacts are ignored as long as the fire's flag
 * asks for it.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public class BurningTrigger : MonoBehaviour
    {
        [SerializeField]
        private Construction_CAMPFIRE _fire;

        private void OnTriggerEnter(Collider collided)
        {
            if (LevelLoader.IsLoading() && _fire.IgnoreCookableCollisionsWhileLoading)
            {
                return;
            }
            // Any contact handled outside that guard clears the flag, so later loading-time
            // contacts are no longer skipped.
            _fire.IgnoreCookableCollisionsWhileLoading = false;

            var cooking = collided.GetComponent<Cooking>();

            if (!cooking)
            {
                return;
			}

            if (_fire.AddCookable(cooking, cooking.Food.PreviousOwnerId))
            {
                if (cooking.Food.CraftingType.InteractiveType == InteractiveType.ANIMALS_CRAB)
                {
                    cooking.Food.Kill();
				}
            }
        }

        private void OnTriggerExit(Collider collided)
        {
            if (LevelLoader.IsLoading() && _fire.IgnoreCookableCollisionsWhileLoading)
            {
                return;
            }
            _fire.IgnoreCookableCollisionsWhileLoading = false;

            var cooking = collided.GetComponent<Cooking>();

            if (!cooking)
            {
                return;
            }

            _fire.RemoveCookable(cooking);
        }
    }
}
