/*
 * Drains a fuel reserve, measured in game hours, while a burn loop runs, and saves that reserve to
 * JSON. StartBurning launches a coroutine that calls Burn once per frame until StopBurning clears
 * the flag. Awake registers this component on its InteractiveObject so other code can reach it
 * from there.
 */
using System.Collections;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix
{
    public class Burning : MonoBehaviour
    {
        [SerializeField]
        private float _fuelHours;
        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField]
        private InteractiveObject _interactiveObject;
        
        private bool _burning;
        
        //--------------------
        public float FuelHours { get { return _fuelHours; } }
        public InteractiveObject InteractiveObject { get { return _interactiveObject; } }


        public virtual void Awake()
        {
            _interactiveObject.Burning = this;
        }
        
        
        public void StartBurning( float heat )
        {
            StartCoroutine( Burning_Sequence( heat ) );
        }


        public void StopBurning()
        {
            _burning = false;
        }


        protected virtual IEnumerator Burning_Sequence( float heat )
        {
            _burning = true;

            while( _burning )
            {
                Burn( heat );

                yield return null;
            }
        }


        public virtual void Burn( float heat )
        {
            if( _fuelHours > 0 )
            {
                // Fuel drops by heat times the elapsed game hours, so heat 2 over 0.5 game hours
                // removes 1. The check only guards entry, so one step can take the value below
                // zero.
                _fuelHours -= heat * GameTime.DeltaTimeHour;
            }
        }


        public JObject Save()
        {
            JObject obj = new JObject();

            // Stored under the key fuelPoints, which Load reads back.
            obj.AddField( "fuelPoints", JSerializer.Serialize( _fuelHours ) );

            return obj;
        }


        public void Load( JObject data )
        {
            _fuelHours = data.GetField( "fuelPoints" ).GetValue<float>();
        }
    }
}
