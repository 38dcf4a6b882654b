/*
 * Poisons any collider tagged Player that enters this trigger. The server wildlife mode is read
 * once at Start, and Passive or Removed disables the effect for the rest of this object's life.
 */
using Prinelix;
using Prinelix.Serialization.Json;
using UnityEngine;

public class SeaUrchins : MonoBehaviour
{
    private bool _canAttack = true;

    void Start()
    {
        if(PlayerUtilities.GetServerWildlifeMode() == EGameWildlifeMode.Passive || PlayerUtilities.GetServerWildlifeMode() == EGameWildlifeMode.Removed)
        {
            _canAttack = false;
        }
    }

    private void OnTriggerEnter(Collider collided)
    {
        if (!_canAttack)
        {
            return;
        }

        if (collided.gameObject.CompareTag("Player")){
            // Passes false to ApplyStatusEffect and assumes the tagged object has an IPlayer
            // component.
            collided.GetComponent<IPlayer>().Statistics.ApplyStatusEffect(StatusEffect.POISON, false);
        }
    }
}
