/*
 * After loading, sets the land animal's starting position to the restored position, when a
 * LandAnimal component is present.
 */
using Prinelix.Serialization.Json;

namespace Prinelix
{
    public class InteractiveObject_ANIMAL : InteractiveObject
    {
        //-------------------------
        public override void Load( JObject data )
        {
            base.Load( data );
            
            if( TryGetComponent( out LandAnimal animal ) )
            {
                animal.StartingPosition = transform.position;
            }
        }
    }
}
